/*
 * Adds a "New Session Clipboard" item to Fiddler's Tools menu when the extension loads. Each click
 * records a telemetry event, opens a new clipboard window 50 pixels right of and below the main
 * window, and adds it to a list. Before unload every listed window is closed and the list is
 * released.
 */
using System;
using Fiddler;
using System.Windows.Forms;

namespace SAZClipboard
{
    public class SAZClipboardFactory : IFiddlerExtension
    {
        public void OnLoad()
        {
            System.Windows.Forms.MenuItem miClip = new System.Windows.Forms.MenuItem("New Session Clip&board...");
            miClip.Click += new EventHandler(oMI_Click);
            
            FiddlerApplication.UI.mnuTools.MenuItems.Add(miClip);
        }

        private System.Collections.Generic.List<SAZClipboardForm> oSAZClipboards = new System.Collections.Generic.List<SAZClipboardForm>();

        void oMI_Click(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("Menu.Tools", "OpenSessionClipboard", null);
            SAZClipboardForm oCBForm = new SAZClipboardForm();
            oCBForm.Left = FiddlerApplication.UI.Left + 50;
            oCBForm.Top = FiddlerApplication.UI.Top + 50;
            oSAZClipboards.Add(oCBForm);
            // Show rather than ShowDialog, so several clipboard windows can stay open beside the
            // main window.
            oCBForm.Show();
        }

        public void OnBeforeUnload()
        {
            foreach (SAZClipboardForm oForm in oSAZClipboards)
                oForm.Close();
            oSAZClipboards = null;
        }        
    }
}
