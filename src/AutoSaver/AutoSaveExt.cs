/*
 * Adds an AutoSave tab to the Fiddler UI, building its page, its two icons and its AutoSaveUI view
 * once and reusing them afterwards. Unless Fiddler is in viewer mode, the AlwaysOn pref builds the
 * UI at load and starts capture at once. On unload the view gets DoBeforeExit, then the view and
 * page are disposed.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using Fiddler;

namespace AutoSaver
{
    public class AutoSaveExt : IFiddlerExtension
    {
        private TabPage oPage;
        private AutoSaveUI oView;

        public void OnBeforeUnload()
        {
            if (oView != null)
            {
                // DoBeforeExit runs before Dispose, while the view still exists.
                oView.DoBeforeExit();
                oView.Dispose();
            }
            if (oPage != null)
            {
                oPage.Dispose();
            }
        }

        public void OnLoad()
        {
            // The UI is otherwise built only when the offered tab is picked.
            FiddlerApplication.UI.UNSTABLE_OfferTab("Auto&Save", this.oMI_Click);
            if (!FiddlerApplication.IsViewerMode)
            {
                if (FiddlerApplication.Prefs.GetBoolPref("fiddler.extensions.AutoSave.AlwaysOn", false))
                {
                    this.EnsureUI();
                    if (oView != null)
                    {
                        oView.EnableCapture();
                    }
                }
            }
        }

        private void oMI_Click(object sender, EventArgs e)
        {
            this.EnsureUI();
            this.ActivateTab();
        }

        private void ActivateTab()
        {
            // The page is re-added first if it is missing from the tab strip, then selected.
            if (!FiddlerApplication.UI.tabsViews.Contains(oPage))
            {
                FiddlerApplication.UI.tabsViews.Controls.Add(oPage);
            }
            FiddlerApplication.UI.tabsViews.SelectedTab = oPage;
        }

        private void EnsureUI()
        {
            // oPage also marks whether the UI exists, so both icons are added to the shared image
            // list only on the first call.
            if (null == oPage)
            {
                oPage = new TabPage("AutoSave");

                // Add Off state image
                var img = System.Drawing.Image.FromStream(
                    Assembly.GetExecutingAssembly().GetManifestResourceStream("SimpleFilter.16x16Off.png"));
                FiddlerApplication.UI.imglSessionIcons.Images.Add("AutoSave.Off", img);
                FiddlerApplication.UI.tabsViews.TabPages.Add(oPage);
                oPage.ImageKey = "AutoSave.Off";

                // Add On state image
                img = System.Drawing.Image.FromStream(
                    Assembly.GetExecutingAssembly().GetManifestResourceStream("SimpleFilter.16x16On.png"));
                FiddlerApplication.UI.imglSessionIcons.Images.Add("AutoSave.On", img);

                oView = new AutoSaveUI(oPage);
                oPage.Controls.Add(oView);
                oView.Dock = DockStyle.Fill;
            }
            else
            {
                this.ActivateTab();
            }
        }
    }
}
