/*
 * Drives the AutoSave extension through the host's own window: each test loads the extension or
 * opens its tab, sets controls as a user would, and checks the tab's image, labels, log, prefs and
 * the .saz archives written to folders under the test root. Every UI step runs on the UI thread
 * through Host.Ui, except where a modal dialog opens, which uses Host.UiAsync. The tests share the
 * host's Web Sessions list and the four "fiddler.extensions.AutoSave." prefs, so a test that
 * changes them puts them back in a finally block. Load must come before Unload.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using AutoSaver;
using Fiddler;
using Xunit;

namespace SimpleFilter.Tests
{
    public class AutoSaveTests
    {
        /// <summary>
        /// Pref name suffixes, in the order SetPrefs takes its values and the exit test reads them
        /// back.
        /// </summary>
        private static readonly string[] arrPrefs = { "AlwaysOn", "Minutes", "HeadersOnly", "Path" };

        [Fact]
        public void TabShowsThePrefsAndTargetFolderPicksAnother()
        {
            string sPrefsFolder = Folder("prefs");
            // Created here so that it exists as a real folder for PickFolder to reach in the
            // dialog's tree.
            string sPicked = Directory.CreateDirectory(Folder("picked")).FullName;
            string sDesktop = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "FiddlerAutoSave");
            // Each case is the Minutes, HeadersOnly and Path prefs to set, then the interval,
            // headers-only box and target folder expected on the tab; the first case sets nothing
            // and expects 5, False and a FiddlerAutoSave folder on the Desktop, and the second
            // expects its own values back.
            foreach (string[] arrCase in new[] { new[] { null, null, null, "5", "False", sDesktop }, new[] { "7", "True", sPrefsFolder, "7", "True", sPrefsFolder } })
            {
                // AlwaysOn stays unset, and the tab is expected to open with the Off image.
                SetPrefs(null, arrCase[0], arrCase[1], arrCase[2]);
                AutoSaveExt oExt = new AutoSaveExt();
                // Each pass loads a new extension, so the tab reads the prefs just set.
                MenuItem miTab = Load(oExt);
                try
                {
                    TabPage oPage = Host.Ui(() =>
                    {
                        miTab.PerformClick();
                        return Host.UI.tabsViews.SelectedTab;
                    });
                    Host.Ui(() =>
                    {
                        Assert.Equal("AutoSave.Off", oPage.ImageKey);
                        Assert.NotNull(Host.Find<PictureBox>(oPage, "pbPic").Image);
                        Assert.Equal(arrCase[3], Host.Find<NumericUpDown>(oPage, "txtInterval").Value.ToString());
                        Assert.Equal(arrCase[4], Host.Find<CheckBox>(oPage, "cbHeadersOnly").Checked.ToString());
                        Assert.Equal(arrCase[5], Host.Find<TextBox>(oPage, "txtTargetFolder").Text);
                    });
                    // UiAsync because the click opens a modal folder dialog that would block a
                    // synchronous call; OnLinkClicked is protected, so reflection raises
                    // LinkClicked for the first link.
                    Host.UiAsync(() =>
                    {
                        LinkLabel lnkTargetFolder = Host.Find<LinkLabel>(oPage, "lnkTargetFolder");
                        typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                            .Invoke(lnkTargetFolder, new object[] { new LinkLabelLinkClickedEventArgs(lnkTargetFolder.Links[0]) });
                    });
                    PickFolder(sPicked);
                    // The text box changes only after the dialog closes, so the test polls for it.
                    Host.WaitFor(() => Host.Find<TextBox>(oPage, "txtTargetFolder").Text == sPicked, "the picked folder");
                }
                finally
                {
                    // SetPrefs runs after Unload so that prefs written at unload are cleared as
                    // well.
                    Unload(oExt, miTab);
                    SetPrefs(null, null, null, null);
                }
            }
        }

        [Fact]
        public void SaveNowWritesTheCompletedSessionsToAnArchiveAndRemovesThem()
        {
            TabPage oPage = OpenTab();
            string sFolder = Folder("now");
            // Empties the list so the archive holds only the request sent below.
            ReplaceSessions();
            using (TestServer oServer = new TestServer())
            {
                Session oS = FiddlerApplication.oProxy.SendRequest(HTTPRequestHeaders.Parse("GET http://127.0.0.1:" + oServer.iPort + "/saved HTTP/1.1"), null, null);
                // Waits inside the using block so the server is still up when the session
                // finishes.
                Host.WaitFor(() => oS.state == SessionStates.Done, "the request");
            }
            // "1" with no "(of N)" part means every listed Session was written.
            Session oSaved = SaveNowAndReadBack(oPage, sFolder, false, "1");
            Assert.Equal("/saved", oSaved.PathAndQuery);
            Assert.Equal("hello", oSaved.GetResponseBodyAsString());
            // Sessions that were saved are taken out of the list.
            Assert.Empty(Host.UI.GetAllSessions());
        }

        [Fact]
        public void SaveNowSkipsAnEmptyListAndInFlightSessionsAndDropsBodiesWhenHeadersOnly()
        {
            TabPage oPage = OpenTab();
            string sFolder = Folder("branches");
            ReplaceSessions();
            // An empty list writes no file; the log line says the save was skipped.
            Assert.EndsWith(" - Skipping Save operation; no Sessions in list.", SaveNow(oPage, sFolder, false));
            Assert.Empty(Directory.GetFiles(sFolder));
            // A Session still reading its response is not written and stays listed, so the log
            // reads "1 (of 2)".
            Session oInFlight = MakeSession("/inflight", SessionStates.ReadingResponse);
            ReplaceSessions(MakeSession("/done", SessionStates.Done), oInFlight);
            try
            {
                Session oSaved = SaveNowAndReadBack(oPage, sFolder, true, "1 (of 2)");
                Assert.Equal("/done", oSaved.PathAndQuery);
                Assert.Empty(oSaved.requestBodyBytes);
                Assert.Empty(oSaved.responseBodyBytes);
                Assert.Equal(new[] { oInFlight }, Host.UI.GetAllSessions());
            }
            finally
            {
                // Removes the in-flight Session, which would otherwise stay in the shared list.
                ReplaceSessions();
            }
        }

        [Fact]
        public void EnableBoxStartsTheCountdownThatTheTimerRunsDown()
        {
            TabPage oPage = OpenTab();
            CheckBox cbEnable = Host.Find<CheckBox>(oPage, "cbEnable");
            NumericUpDown txtInterval = Host.Find<NumericUpDown>(oPage, "txtInterval");
            Label lblNextSave = Host.Find<Label>(oPage, "lblNextSave");
            try
            {
                // Each case is an interval in minutes and the label shown right after enabling;
                // one minute shows as "60 seconds", three as "3 minutes".
                foreach (string[] arrCase in new[] { new[] { "3", "3 minutes" }, new[] { "1", "60 seconds" } })
                {
                    Host.Ui(() =>
                    {
                        // The interval box is disabled while saving is enabled, so the box is
                        // cleared before the value is changed.
                        cbEnable.Checked = false;
                        txtInterval.Value = int.Parse(arrCase[0]);
                        cbEnable.Checked = true;
                        Assert.Equal(arrCase[1], lblNextSave.Text);
                        Assert.True(Host.Find<GroupBox>(oPage, "gbNextSave").Visible && !txtInterval.Enabled);
                        Assert.Equal("AutoSave.On", oPage.ImageKey);
                    });
                }
                // After the one-minute case the timer must tick the label down into the fifties
                // within the wait.
                Host.WaitFor(() => System.Text.RegularExpressions.Regex.IsMatch(lblNextSave.Text, "^5[0-9] seconds$"), "the timer's countdown");
            }
            finally
            {
                // Restores the default state: off, with a 5-minute interval.
                Host.Ui(() =>
                {
                    cbEnable.Checked = false;
                    txtInterval.Value = 5;
                });
            }
            Assert.Equal("AutoSave.Off", Host.Ui(() => oPage.ImageKey));
        }

        [Fact]
        public void AlwaysOnEnablesAtStartAndExitKeepsTheSettingsAndMakesALastSave()
        {
            string sFolder = Folder("exit");
            // AlwaysOn, a 3-minute interval, full bodies, and this test's folder as the target.
            SetPrefs("True", "3", "False", sFolder);
            ReplaceSessions(MakeSession("/exit", SessionStates.Done));
            AutoSaveExt oExt = new AutoSaveExt();
            MenuItem miTab = Load(oExt);
            try
            {
                Host.Ui(() =>
                {
                    // The page just added by Load is the last tab.
                    TabPage oPage = Host.UI.tabsViews.TabPages.Cast<TabPage>().Last();
                    Assert.True(Host.Find<CheckBox>(oPage, "cbEnable").Checked);
                    Assert.Equal("AutoSave.On", oPage.ImageKey);
                    // Changed on the page, so the prefs saved at exit must reflect the page rather
                    // than the loaded values.
                    Host.Find<CheckBox>(oPage, "cbHeadersOnly").Checked = true;
                });
                // The finally block's Unload then does nothing, since the item no longer has a
                // parent.
                Unload(oExt, miTab);
                Assert.Equal(new[] { "True", "3", "True", sFolder }, arrPrefs.Select(sPref => FiddlerApplication.Prefs.GetStringPref("fiddler.extensions.AutoSave." + sPref, null)));
                // The last save at exit uses the headers-only name, following the box checked
                // above.
                Session oSaved = Utilities.ReadSessionArchive(Directory.GetFiles(sFolder, "FiddlerHeaders_*.saz").Single(), false).Single();
                Assert.Equal("/exit", oSaved.PathAndQuery);
                Assert.Empty(Host.UI.GetAllSessions());
            }
            finally
            {
                Unload(oExt, miTab);
                SetPrefs(null, null, null, null);
                ReplaceSessions();
            }
        }

        private static string Folder(string sName)
        {
            return Path.Combine(Host.sRoot, "AutoSave-" + sName);
        }

        private static void SetPrefs(params string[] arrValues)
        {
            // Needs at least four values; the finally blocks pass four nulls after each test.
            for (int i = 0; i < arrPrefs.Length; i++)
            {
                FiddlerApplication.Prefs.SetStringPref("fiddler.extensions.AutoSave." + arrPrefs[i], arrValues[i]);
            }
        }

        /// <summary>Loads a new AutoSaveExt as the host does and returns the View > Tabs item it offers.</summary>
        private static MenuItem Load(AutoSaveExt oExt)
        {
            return Host.Ui(() =>
            {
                // OnLoad adds the extension's item as the last entry under View > Tabs.
                oExt.OnLoad();
                return Host.MenuItem(Host.UI.Menu, "Tabs").MenuItems.Cast<MenuItem>().Last();
            });
        }

        /// <summary>Unloads the extension as the host does at exit (once) and takes back its View > Tabs item.</summary>
        private static void Unload(AutoSaveExt oExt, MenuItem miTab)
        {
            Host.Ui(() =>
            {
                // A second call finds the item already removed and returns, so OnBeforeUnload runs
                // only once.
                if (miTab.Parent == null) return;
                oExt.OnBeforeUnload();
                miTab.Parent.MenuItems.Remove(miTab);
            });
        }

        private static TabPage OpenTab()
        {
            return Host.Ui(() =>
            {
                Host.MenuItem(Host.UI.Menu, "AutoSave").PerformClick();
                return Host.UI.tabsViews.SelectedTab;
            });
        }

        /// <summary>Clicks Save Now (it sits in the "Next save in..." box, shown while enabled) and returns the last line of the log.</summary>
        private static string SaveNow(TabPage oPage, string sFolder, bool bHeadersOnly)
        {
            return Host.Ui(() =>
            {
                Host.Find<TextBox>(oPage, "txtTargetFolder").Text = sFolder;
                Host.Find<CheckBox>(oPage, "cbHeadersOnly").Checked = bHeadersOnly;
                CheckBox cbEnable = Host.Find<CheckBox>(oPage, "cbEnable");
                cbEnable.Checked = true;
                try
                {
                    // Clicked while enabled, because the button sits in a box shown only then.
                    Host.Find<Button>(oPage, "btnDumpNow").PerformClick();
                }
                finally
                {
                    // Unchecked even if the click throws, so the timer is not left running for
                    // later tests.
                    cbEnable.Checked = false;
                }
                string sLog = Host.Find<TextBox>(oPage, "txtLog").Text.TrimEnd();
                // LastIndexOf gives -1 for a one-line log, so the whole text is returned; for
                // "a\nb" it returns "b".
                return sLog.Substring(sLog.LastIndexOf('\n') + 1);
            });
        }

        /// <summary>Clicks Save Now, checks the name of the one archive written and the log line, and returns the archive's one Session.</summary>
        private static Session SaveNowAndReadBack(TabPage oPage, string sFolder, bool bHeadersOnly, string sWrote)
        {
            string sLog = SaveNow(oPage, sFolder, bHeadersOnly);
            // Single fails unless exactly one archive was written.
            string sFile = Directory.GetFiles(sFolder).Single();
            // The slash ties the prefix to the file name, followed by eight digits, an underscore
            // and three dash-separated pairs of digits.
            Assert.Matches((bHeadersOnly ? "/FiddlerHeaders_" : "/Fiddler_") + @"\d{8}_\d\d-\d\d-\d\d\.saz$", sFile);
            Assert.EndsWith(" - Wrote " + sWrote + " Sessions to " + sFile, sLog);
            return Utilities.ReadSessionArchive(sFile, false).Single();
        }

        private static Session MakeSession(string sPath, SessionStates oState)
        {
            // A POST with a body, so that headers-only saving is seen to drop both bodies;
            // Content-Length 13 matches "response body".
            Session oS = new Session(HTTPRequestHeaders.Parse("POST http://autosave.example" + sPath + " HTTP/1.1"), Encoding.UTF8.GetBytes("request body"));
            oS.oResponse.headers = HTTPResponseHeaders.Parse("HTTP/1.1 200 OK\r\nContent-Length: 13");
            oS.responseBodyBytes = Encoding.UTF8.GetBytes("response body");
            // The state is set directly, with no network involved.
            oS.state = oState;
            return oS;
        }

        /// <summary>Empties the Web Sessions list, then lists the Sessions.</summary>
        private static void ReplaceSessions(params Session[] arrSessions)
        {
            Host.Ui(() =>
            {
                Host.UI.actRemoveRange(Host.UI.GetAllSessions());
                Host.UI.AddSessions(arrSessions);
            });
        }

        /// <summary>Picks the folder in Mono's "Browse For Folder" dialog, opening its tree from Desktop > My Computer down.</summary>
        private static void PickFolder(string sPath)
        {
            Form oDialog = Host.WaitForForm("Browse For Folder");
            // RealPath is read by reflection, and null becomes an empty string so the comparisons
            // below need no null check.
            Func<TreeNode, string> RealPath = oNode => (string)oNode.GetType().GetProperty("RealPath").GetValue(oNode) ?? String.Empty;
            Host.Ui(() =>
            {
                TreeView tvFolders = oDialog.Controls.OfType<TreeView>().Single();
                TreeNode oNode = tvFolders.Nodes[0];
                while (RealPath(oNode) != sPath)
                {
                    oNode.Expand();
                    oNode = oNode.Nodes.Cast<TreeNode>().First(oChild => RealPath(oChild) == "MyComputer://"
                        || (RealPath(oChild).Length > 0 && (sPath + "/").StartsWith(RealPath(oChild).TrimEnd('/') + "/")));
                }
                tvFolders.SelectedNode = oNode;
                // Choosing OK closes the dialog and lets the waiting link handler fill the text
                // box.
                oDialog.Controls.OfType<Button>().Single(oButton => oButton.Text == "OK").PerformClick();
            });
        }
    }
}
