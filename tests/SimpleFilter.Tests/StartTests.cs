/*
 * Checks through Host that a Filters tab and four menu items, two on the main menu and two under
 * Tools, are present.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SimpleFilter.Tests
{
    public class StartTests
    {
        [Fact]
        public void HostLoadsTheExtensionsAndOffersTheirTabsAndMenus()
        {
            Host.Ui(() =>
            {
                // Matches on tab captions, so the Filters tab passes wherever it sits among the
                // tab pages.
                Assert.Contains("Filters", Host.UI.tabsViews.TabPages.Cast<TabPage>().Select(oPage => oPage.Text));
                Assert.NotNull(Host.MenuItem(Host.UI.Menu, "AutoSave"));
                Assert.NotNull(Host.MenuItem(Host.UI.Menu, "APITest"));
                Assert.NotNull(Host.MenuItem(Host.UI.mnuTools, "HOSTS..."));
                Assert.NotNull(Host.MenuItem(Host.UI.mnuTools, "New Session Clipboard..."));
            });
        }
    }
}
