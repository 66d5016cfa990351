/*
 * Offers an "API&Test" tab to Fiddler when the extension loads, and builds the page only when the
 * user picks that offer. The first pick creates the "APITest" page, adds it to Fiddler's main tab
 * control, fills it with a docked APITestUI in Fiddler's configured font size, and selects it.
 * Later picks reuse the same page, re-adding it if it was taken out of the tab control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Fiddler;

namespace APITesting
{
    public class APITesting : IFiddlerExtension
    {
        TabPage myTabPage;
        APITestUI oEditor;

        private void EnsureReady()
        {
            // The editor is created once and then reused.
            if (null != oEditor) return;

            oEditor = new APITestUI();
            if (CONFIG.flFontSize != oEditor.Font.Size)
            {
                oEditor.Font = new Font(oEditor.Font.FontFamily, CONFIG.flFontSize);
            }

            myTabPage.Controls.Add(oEditor);
            oEditor.Dock = DockStyle.Fill;
        }

        public void OnLoad()
        {
            FiddlerApplication.UI.UNSTABLE_OfferTab("API&Test",
            delegate(object o, System.EventArgs s)
            {
                _PrepareTab();
            });
        }
        private void _PrepareTab()
        {
            // A page that already exists is kept, so a closed tab can return with its editor
            // state.
            if (null != myTabPage)
            {
                if (!FiddlerApplication.UI.tabsViews.Contains(myTabPage))
                {
                    FiddlerApplication.UI.tabsViews.Controls.Add(myTabPage);
                }
                FiddlerApplication.UI.tabsViews.SelectedTab = myTabPage;
                return;
            }

            myTabPage = new TabPage("APITest");
            myTabPage.ImageIndex = 36;
            FiddlerApplication.UI.tabsViews.TabPages.Add(myTabPage);

            EnsureReady();

            FiddlerApplication.UI.tabsViews.SelectedTab = myTabPage;
        }
        public void OnBeforeUnload()
        {
        }
    }
}
