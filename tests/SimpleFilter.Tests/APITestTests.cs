/*
 * These xUnit tests drive the API-test tab through the host's UI. The private helpers open the tab
 * and empty its list, raise key events, find and click context-menu items, drop Session arrays
 * onto the list, build baseline sessions with a validator flag, run the list and read back its
 * columns. Each helper hops onto the UI thread through Host.Ui, or through Host.UiAsync where the
 * action opens a prompt or file dialog that the test then answers with Host.AnswerPrompt or
 * Host.AnswerFileDialog. Handlers' static fields are state shared with the host's calls:
 * bCancelRun steers BeforeTestList, and tlrLast keeps the results of the last run. Tests that make
 * real requests use a TestServer and then drop its captured sessions with RemoveSessions.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Fiddler;
using Xunit;

namespace SimpleFilter.Tests
{
    /// <summary>The user's FiddlerScript for API tests: the host calls these by name.</summary>
    public static class Handlers
    {
        /// <summary>
        /// Static, so every test sees it; the run test sets it just before pressing Run and clears
        /// it right after, so later runs go ahead.
        /// </summary>
        internal static bool bCancelRun;
        /// <summary>
        /// AfterTestList overwrites it at the end of each completed run; tests null it or read it
        /// after Run to check each result's bPassed and its baseline's fail reason.
        /// </summary>
        internal static TestListResults tlrLast;

        public static bool BeforeTestList(Session[] arrTests)
        {
            // A false return stops the run before any request, and the status then reads
            // "BeforeTestList() cancelled the test run.", as the run test checks.
            return !bCancelRun;
        }

        public static void AfterTestList(TestListResults tlrResults)
        {
            tlrLast = tlrResults;
        }

        /// <summary>
        /// Named by the validator "script:SameBody": with the server's "Hello World", a baseline
        /// body of "Hello World" passes and "Other" fails with "Script returned false".
        /// </summary>
        public static bool SameBody(Session oNew, Session oBaseline)
        {
            return oNew.GetResponseBodyAsString() == oBaseline.GetResponseBodyAsString();
        }
    }

    public class APITestTests
    {
        /// <summary>Opens View > Tabs > API&Test and empties the list.</summary>
        private static ListView Open()
        {
            // The menu item selects the APITest tab, and re-adds the same page if it was removed,
            // as the first test checks; lvTests is then looked up inside tabsViews.
            Host.Ui(() => Host.MenuItem(Host.UI.Menu, "APITest").PerformClick());
            ListView lv = Host.Ui(() => Host.Find<ListView>(Host.UI.tabsViews, "lvTests"));
            // Ctrl+A then Delete clears tests left from an earlier test, so each test starts from
            // an empty list.
            Key(lv, Keys.Control | Keys.A);
            Key(lv, Keys.Delete);
            return lv;
        }

        /// <summary>
        /// Raises OnKeyDown then OnKeyUp on the list, like a real key press; bAsync goes through
        /// Host.UiAsync for keys such as M, V or G whose prompt the caller answers next.
        /// </summary>
        private static void Key(ListView lv, Keys oKey, bool bAsync = false)
        {
            (bAsync ? (Action<Action>)Host.UiAsync : Host.Ui)(() => { Host.Raise(lv, "OnKeyDown", new KeyEventArgs(oKey)); Host.Raise(lv, "OnKeyUp", new KeyEventArgs(oKey)); });
        }

        /// <summary>Opens the context menu, as a right click does.</summary>
        private static ToolStripMenuItem Menu(ListView lv, string sName)
        {
            return Host.Ui(() =>
            {
                // Showing the menu first lets the items take the Enabled state they get for the
                // current selection; it is closed again before the item is returned.
                lv.ContextMenuStrip.Show(lv, new Point(5, 5));
                // Looks at each top-level item and its direct drop-down children, one level deep
                // only; First throws when no item has the name, which fails the test.
                ToolStripMenuItem oItem = lv.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().SelectMany(oI => oI.DropDownItems.OfType<ToolStripMenuItem>().Concat(new[] { oI })).First(oI => oI.Name == sName);
                lv.ContextMenuStrip.Close();
                return oItem;
            });
        }

        private static void Click(ListView lv, string sName, bool bAsync = false)
        {
            ToolStripMenuItem oItem = Menu(lv, sName);
            // A disabled item ignores PerformClick, so this assert turns a silent no-op into a
            // clear failure.
            Assert.True(oItem.Enabled, sName + " is disabled");
            (bAsync ? (Action<Action>)Host.UiAsync : Host.Ui)(oItem.PerformClick);
        }

        private static void Drop(ListView lv, int iOnItem, params Session[] arrSessions)
        {
            Host.Ui(() =>
            {
                // A negative index drops on the blank area 10 px above the list's bottom edge;
                // otherwise the drop lands 5 px into the item at its vertical middle. The point is
                // then turned into the screen coordinates that DragEventArgs carries.
                Rectangle rcItem = (iOnItem < 0) ? new Rectangle(0, lv.Height - 10, 5, 5) : lv.Items[iOnItem].Bounds;
                Point pt = lv.PointToScreen(new Point(rcItem.X + 5, rcItem.Y + rcItem.Height / 2));
                Host.Raise(lv, "OnDragDrop", new DragEventArgs(new DataObject("Fiddler.Session[]", arrSessions), 0, pt.X, pt.Y, DragDropEffects.Copy, DragDropEffects.Copy));
            });
        }

        private static Session Baseline(int iPort, string sPath, string sValidator, int iStatus = 200, string sBody = "hello")
        {
            // Only a request line with no body; a null sValidator leaves the flag unset, which the
            // list shows as "{body}", as the drop test expects.
            Session oS = new Session(HTTPRequestHeaders.Parse("GET http://127.0.0.1:" + iPort + sPath + " HTTP/1.1"), null);
            oS.oResponse.headers = HTTPResponseHeaders.Parse("HTTP/1.1 " + iStatus + " Answer\r\nContent-Type: text/plain");
            oS.responseBodyBytes = Encoding.UTF8.GetBytes(sBody);
            oS["api-validator"] = sValidator;
            return oS;
        }

        private static string[] Run(ListView lv, Action oStart = null)
        {
            // Presses btnRun unless oStart supplies another trigger (a menu item or the R key),
            // then waits for the status "Finished" and returns column 0, each test's PASS, FAIL or
            // empty result.
            Host.Ui(() => (oStart ?? Host.Find<Button>(lv.Parent, "btnRun").PerformClick)());
            Host.WaitFor(() => Host.Find<Label>(lv.Parent, "lblStatus").Text == "Finished", "the test run");
            return Column(lv, 0);
        }

        /// <summary>A column's texts; -1 gives the URL's path, -2 the group.</summary>
        private static string[] Column(ListView lv, int iColumn)
        {
            return Host.Ui(() => lv.Items.Cast<ListViewItem>().Select(oLVI => (iColumn == -2) ? oLVI.Group?.Name
                : (iColumn == -1) ? oLVI.SubItems[2].Text.Substring(18) : oLVI.SubItems[iColumn].Text).ToArray());
        }

        private static void RemoveSessions(TestServer oServer)
        {
            // Removes from the host's session list every session on the server's port, which the
            // runs added while they tested.
            Host.UI.actRemoveRange(Host.UI.GetAllSessions().Where(oS => oS.port == oServer.iPort).ToArray());
        }

        [Fact]
        public void ViewTabsAPITestOpensTheTabOnceAndBringsItBack()
        {
            Open();
            Host.Ui(() =>
            {
                TabControl tabsViews = Host.UI.tabsViews;
                TabPage tpAPITest = tabsViews.SelectedTab;
                Assert.Equal("APITest", tpAPITest.Text);
                // Switches to tab 0 and clicks again to check that the same page is reselected,
                // not a second one; removing the page then checks that the menu brings back that
                // same object, once.
                tabsViews.SelectedIndex = 0;
                Host.MenuItem(Host.UI.Menu, "APITest").PerformClick();
                Assert.Same(tpAPITest, tabsViews.SelectedTab);
                tabsViews.TabPages.Remove(tpAPITest);
                Host.MenuItem(Host.UI.Menu, "APITest").PerformClick();
                Assert.Same(tpAPITest, tabsViews.SelectedTab);
                Assert.Single(tabsViews.TabPages.Cast<TabPage>(), oPage => oPage.Text == "APITest");
            });
        }

        [Fact]
        public void DroppedSessionsBecomeTestsInTheGroupDroppedOn()
        {
            ListView lv = Open();
            Session oGrouped = Baseline(1, "/g", "{CODE}");
            oGrouped["ui-group"] = "Smoke";
            Drop(lv, -1, Baseline(1, "/a", null), oGrouped);
            // Dropping on item 1 (/g) gives /b the group Smoke, while lv.Items still keeps drop
            // order: /a, /g, /b, /c.
            Drop(lv, 1, Baseline(1, "/b", null));
            Drop(lv, -1, Baseline(1, "/c", null));

            Assert.Equal(new[] { "/a", "/g", "/b", "/c" }, Column(lv, -1));
            Assert.Equal(new[] { "{body}", "{CODE}", "{body}", "{body}" }, Column(lv, 4));
            Assert.Equal(new[] { null, "Smoke", "Smoke", null }, Column(lv, -2));
            // Run becomes enabled once the list holds tests.
            Assert.True(Host.Ui(() => Host.Find<Button>(lv.Parent, "btnRun").Enabled));
        }

        [Fact]
        public void SaveTestListWritesASazThatLoadsBackWithValidatorCommentAndGroup()
        {
            ListView lv = Open();
            string sFolder = Directory.CreateDirectory(Host.sRoot + "Captures/TestLists").FullName + "/";
            Session oS = Baseline(1, "/a", "EXACT:hello");
            oS["ui-comments"] = "first";
            oS["ui-group"] = "Smoke";
            Drop(lv, -1, oS, Baseline(1, "/b", null));
            // Dropping on item 0 puts /c in Smoke; Items stays /a, /b, /c, so index 1 selected
            // below is /b.
            Drop(lv, 0, Baseline(1, "/c", "NOT:x"));

            Click(lv, "miSaveAll", true);
            Host.AnswerFileDialog("Save TestList", sFolder + "all.saz");
            Host.Select(lv, 1);
            Click(lv, "miSaveSelected", true);
            Host.AnswerFileDialog("Save TestList", sFolder + "selected.saz");
            Session[] arrSaved = null;
            Host.WaitFor(() => (arrSaved = Utilities.ReadSessionArchive(sFolder + "selected.saz", false)) != null, "the saved test list", false);    // whole, not half written
            // Only /b was selected, so the second archive holds that one test.
            Assert.Equal(new[] { "GET http://127.0.0.1:1/b" }, arrSaved.Select(oT => oT.RequestMethod + " " + oT.fullUrl));

            Open();
            Click(lv, "miLoadTestList", true);
            Host.AnswerFileDialog("Load TestList", sFolder + "all.saz");
            Host.WaitFor(() => lv.Items.Count == 3, "the loaded tests");
            // Loading all.saz brings back the validators, the comment on /a and the Smoke group on
            // /a and /c, with /b's missing validator shown again as "{body}".
            Assert.Equal(new[] { "EXACT:hello", "{body}", "NOT:x" }, Column(lv, 4));
            Assert.Equal(new[] { "first", "", "" }, Column(lv, 5));
            Assert.Equal(new[] { "Smoke", null, "Smoke" }, Column(lv, -2));
        }

        [Fact]
        public void RunsJudgeEachTestThroughTheHostAndShowPassOrFail()
        {
            ListView lv = Open();
            using (TestServer oServer = new TestServer())
            {
                Drop(lv, -1, Baseline(oServer.iPort, "/ok", "{CODE}"), Baseline(oServer.iPort, "/missing", "{CODE}", 404));
                Handlers.tlrLast = null;
                // The server answers 200, so /ok with baseline 200 passes and /missing with
                // baseline 404 fails on its code.
                Assert.Equal(new[] { "PASS", "FAIL" }, Run(lv));
                Assert.Equal(new[] { Color.DarkGreen, Color.Red }, Host.Ui(() => lv.Items.Cast<ListViewItem>().Select(oLVI => oLVI.ForeColor).ToArray()));
                Assert.Equal(new[] { true, false }, Handlers.tlrLast.Select(oR => oR.bPassed));
                // Each run request is a session in the host flagged api-testitem, one per test
                // here.
                Assert.Equal(2, Host.UI.GetAllSessions().Count(oS => oS.port == oServer.iPort && oS["api-testitem"] != null));

                oServer.iStatus = 404;
                // With the server now at 404, only the failed /missing is rerun and passes, while
                // /ok keeps its PASS; the server log shows /ok, /missing, /missing.
                Assert.Equal(new[] { "PASS", "PASS" }, Run(lv, () => Menu(lv, "miRunFailedTests").PerformClick()));
                Assert.Equal(new[] { "/ok", "/missing", "/missing" }, oServer.queRequests.Select(oR => oR.RawUrl));

                Host.Select(lv, 0);
                // R reruns only the selected /ok, which now gets 404 and fails; the next run,
                // through miRunThisTest and again at 200, makes it pass.
                Assert.Equal(new[] { "FAIL", "PASS" }, Run(lv, () => Key(lv, Keys.R)));
                oServer.iStatus = 200;
                Assert.Equal(new[] { "PASS", "PASS" }, Run(lv, () => Menu(lv, "miRunThisTest").PerformClick()));

                Handlers.bCancelRun = true;
                Host.Ui(() => Host.Find<Button>(lv.Parent, "btnRun").PerformClick());
                Handlers.bCancelRun = false;
                Assert.Equal("BeforeTestList() cancelled the test run.", Host.Ui(() => Host.Find<Label>(lv.Parent, "lblStatus").Text));
                // The cancelled run sent nothing: the five requests are /ok, /missing, /missing
                // and two more of /ok.
                Assert.Equal(5, oServer.queRequests.Count);
                RemoveSessions(oServer);
            }
        }

        [Fact]
        public void EachValidatorPassesAndFailsWithItsReason()
        {
            ListView lv = Open();
            using (TestServer oServer = new TestServer { sBody = "Hello World" })
            {
                oServer.oExtraHeaders["X-Api"] = "v2";
                // Passes only if the host decodes the gzipped baseline body before comparing it
                // with the server's "Hello World".
                Session oGzipped = Baseline(oServer.iPort, "/gz", "{BODY}");
                oGzipped.oResponse.headers["Content-Encoding"] = "gzip";
                MemoryStream oZipped = new MemoryStream();
                using (GZipStream oZip = new GZipStream(oZipped, CompressionMode.Compress)) oZip.Write(Encoding.UTF8.GetBytes("Hello World"), 0, 11);
                oGzipped.responseBodyBytes = oZipped.ToArray();
                // Each case is validator|baseline status|baseline body|expected outcome, where the
                // outcome is PASS or the fail reason. The server answers 200 with "Hello World"
                // and X-Api: v2, so "{CODE}|500" fails on the code, and "{BODY}|200|Other" fails
                // with no reason stored.
                string[][] arrCases = new string[]
                {
                    "{CODE}|200|x|PASS", "{CODE}|500|x|Mismatched response code", "{BODY}|200|Other|", "{BODY}|404|Hello World|Mismatched response code",
                    "HEADER:X-Api|200|x|PASS", "HEADER:X-None|200|x|Named header not found", "HEADER:X-Api=v2|200|x|PASS", "HEADER:X-Api=v3|200|x|Header name=value not found",
                    @"REGEX:^Hello\s\w+$|200|x|PASS", "REGEX:^World|200|x|Regular Expression Unmatched", "EXACT:Hello|200|x|PASS", "EXACT:hello|200|x|Case-Sensitive String Unmatched",
                    "NOT:error|200|x|PASS", "NOT:world|200|x|Unexpected (NOT:) String Found", "hello WORLD|200|x|PASS", "goodbye|200|x|Case-insensitive String Unmatched",
                    "script:SameBody|200|Hello World|PASS", "script:SameBody|200|Other|Script returned false"
                }.Select(sCase => sCase.Split('|')).ToArray();
                Drop(lv, -1, new[] { oGzipped }.Concat(arrCases.Select(arrCase => Baseline(oServer.iPort, "/", arrCase[0], int.Parse(arrCase[1]), arrCase[2]))).ToArray());

                string[] arrResults = Run(lv);
                Assert.Equal(new[] { "PASS" }.Concat(arrCases.Select(arrCase => arrCase[3] == "PASS" ? "PASS" : "FAIL")), arrResults);
                // Skip(1) drops the gzip case; a failed test's reason is read from its baseline's
                // api-lastfailreason flag, with a missing flag compared as "".
                Assert.Equal(arrCases.Select(arrCase => arrCase[3]), Handlers.tlrLast.Skip(1).Select(oR => oR.bPassed ? "PASS" : oR.oBaseline["api-lastfailreason"] ?? ""));
                RemoveSessions(oServer);
            }
        }

        [Fact]
        public void DisabledTestsAreSkipped()
        {
            ListView lv = Open();
            using (TestServer oServer = new TestServer())
            {
                Drop(lv, -1, Baseline(oServer.iPort, "/on", "{CODE}"), Baseline(oServer.iPort, "/off", "{CODE}"));
                Host.Select(lv, 1);
                // Space disables the selected /off test, so it shows no result and the server sees
                // only /on.
                Key(lv, Keys.Space);
                Assert.Equal(new[] { "PASS", "" }, Run(lv));
                Assert.Equal(new[] { "/on" }, oServer.queRequests.Select(oR => oR.RawUrl));
                RemoveSessions(oServer);
            }
        }

        [Fact]
        public void EditingSetsCommentValidatorGroupAndEnablesTheMenuBySelection()
        {
            ListView lv = Open();
            Drop(lv, -1, Baseline(1, "/a", null), Baseline(1, "/b", null));
            Func<string, bool> IsEnabled = sName => Menu(lv, sName).Enabled;
            // With nothing selected, Set Comment is off but Save and Load stay on; with both tests
            // selected, Run and Clone are on while Examine and Promote are off.
            Host.Select(lv);
            Assert.Equal(new[] { false, true, true }, new[] { "miSetComment", "miSaveTestList", "miLoadTestList" }.Select(IsEnabled));
            Key(lv, Keys.Control | Keys.A);
            Assert.Equal(new[] { true, true, false, false }, new[] { "miRunThisTest", "miClone", "miExamineTest", "miPromote" }.Select(IsEnabled));

            // M, V and G act on every selected test: both get the comment, the empty validator
            // clears item 0's, and item 0 joins Smoke; an empty group name then ungroups item 1.
            Key(lv, Keys.M, true);
            Host.AnswerPrompt("Set Comment", "both");
            Host.WaitFor(() => lv.Items[1].SubItems[5].Text == "both", "the comment");
            Key(lv, Keys.V, true);
            Host.AnswerPrompt("Set Validator", "");
            Host.WaitFor(() => lv.Items[0].SubItems[4].Text == "", "the validator removed");
            Key(lv, Keys.G, true);
            Host.AnswerPrompt("Name Test Group", "Smoke");
            Host.WaitFor(() => lv.Items[0].Group?.Name == "Smoke", "the group");
            Host.Select(lv, 1);
            Click(lv, "miSetGroup", true);
            Host.AnswerPrompt("Name Test Group", "");
            Host.WaitFor(() => lv.Items[1].Group == null, "the group removed");

            Key(lv, Keys.Space);
            // Space toggles strikeout on the selection only, which is now item 1, and a second
            // press clears it again.
            Assert.Equal(new[] { false, true }, Host.Ui(() => lv.Items.Cast<ListViewItem>().Select(oLVI => oLVI.Font.Strikeout).ToArray()));
            Key(lv, Keys.Space);
            Assert.False(Host.Ui(() => lv.Items[1].Font.Strikeout));
            Key(lv, Keys.D);
            Click(lv, "miClone");
            // D and miClone each copy the selected /b, giving four tests.
            Assert.Equal(new[] { "/a", "/b", "/b", "/b" }, Column(lv, -1));
            Host.Select(lv, 0, 2);
            Key(lv, Keys.Delete);
            // Removing items 0 and 2 leaves two /b tests, and both still carry the comment "both",
            // so the copies kept it.
            Assert.Equal(new[] { "both", "both" }, Column(lv, 5));
            Host.Select(lv, 0);
            Click(lv, "miExamineTest");
            Form frmInspect = Host.WaitForForm("Session #");
            Assert.Contains("GET http://127.0.0.1:1/b", Host.Ui(() => Host.Find<TextBox>(frmInspect, "txtRaw").Text));
            Host.Ui(frmInspect.Close);
        }

        [Fact]
        public void DeleteWhileGroupsShowRemovesTheSelectedTestsAndTheHostLives()
        {
            ListView lv = Open();
            Drop(lv, -1, Baseline(1, "/a", null), Baseline(1, "/b", null), Baseline(1, "/c", null));
            Host.Select(lv, 0);
            Key(lv, Keys.G, true);
            Host.AnswerPrompt("Name Test Group", "grp");
            Host.WaitFor(() => lv.Items[0].Group?.Name == "grp", "the group");
            Host.Ui(() => Host.Select(lv, 1, 2).FocusedItem = lv.Items[2]);    // click /b, Ctrl+click /c
            Key(lv, Keys.Delete);
            Host.Ui(() => { lv.Refresh(); Application.DoEvents(); });    // the paint that follows the key
            // If this BeginInvoke does not complete within 5 s, the host's UI thread has stopped
            // pumping messages after the delete and its repaint.
            Assert.True(Host.UI.BeginInvoke((Action)lv.Refresh).AsyncWaitHandle.WaitOne(5000), "the host's UI thread is gone");
            // Only the grouped /a is left, and it keeps its group grp.
            Assert.Equal(new[] { "/a" }, Column(lv, -1));
            Assert.Equal(new[] { "grp" }, Column(lv, -2));
        }

        [Fact]
        public void PlusAndMinusMoveATestWithinItsGroupOrTheUngroupedList()
        {
            ListView lv = Open();
            Session[] arrTests = new[] { "/u1", "/g1", "/u2", "/g2", "/g3" }.Select(sPath => Baseline(1, sPath, null)).ToArray();
            foreach (Session oS in arrTests.Where(oS => oS.PathAndQuery.StartsWith("/g"))) oS["ui-group"] = "G";
            Drop(lv, -1, arrTests);
            Func<bool, string> Order = bGrouped => Host.Ui(() => String.Join(" ", (bGrouped ? lv.Groups["G"].Items : lv.Items).Cast<ListViewItem>()
                .Where(oLVI => bGrouped || oLVI.Group == null).Select(oLVI => oLVI.SubItems[2].Text.Substring(19))));

            Host.Select(lv, 4);
            // Plus moves g3 up one place within group G: g1 g2 g3 becomes g1 g3 g2; a further
            // press at the top changes nothing, and minus moves it back down. The ungrouped u1 u2
            // stay in place.
            Key(lv, Keys.Oemplus);
            Assert.Equal("g1 g3 g2", Order(true));
            Key(lv, Keys.Add);
            Assert.Equal("g3 g1 g2", Order(true));
            Key(lv, Keys.Add);
            Assert.Equal("g3 g1 g2", Order(true));
            Key(lv, Keys.OemMinus);
            Assert.Equal("g1 g3 g2", Order(true));
            Assert.Equal("u1 u2", Order(false));

            Host.Select(lv, 0);
            Key(lv, Keys.Subtract);
            Assert.Equal("u2 u1", Order(false));
            // Subtract moves u1 below u2, and miPromote moves it back up, leaving group G
            // untouched.
            Click(lv, "miPromote");
            Assert.Equal("u1 u2", Order(false));
            Assert.Equal("g1 g3 g2", Order(true));
        }
    }
}
