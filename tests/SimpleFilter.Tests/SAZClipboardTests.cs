/*
 * Exercises the Session Clipboard window inside the shared host. WithClipboard opens one from the
 * Tools menu and closes it after each test, and the helpers feed it as a user would: they raise
 * the list's protected drag, key and double-click handlers on the UI thread, answer its file
 * dialogs and message boxes, and load archives written with Utilities.WriteSessionArchive. Rows
 * flattens the list into pipe-joined cells so whole contents compare in one assertion. Sessions
 * added to the host's own list are removed in finally blocks, so later tests start from the same
 * host state.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Fiddler;
using SAZClipboard;
using Xunit;

namespace SimpleFilter.Tests
{
    public class SAZClipboardTests
    {
        /// <summary>
        /// Covers static and instance members alike, since the reflection into Mono's X11 driver
        /// reads both kinds.
        /// </summary>
        private const BindingFlags NonPublic = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        [Fact]
        public void ToolsMenuOpensANewClipboardBesideTheMainWindowAtEachClickAndUnloadClosesThemAll()
        {
            // A separate factory is loaded so its own Tools item and windows can be checked and
            // unloaded; its item is the last one in Tools.
            SAZClipboardFactory oFactory = new SAZClipboardFactory();
            MenuItem miClip = Host.Ui(() =>
            {
                oFactory.OnLoad();
                return Host.UI.mnuTools.MenuItems[Host.UI.mnuTools.MenuItems.Count - 1];
            });
            try
            {
                Assert.Equal("New Session Clip&board...", miClip.Text);
                Form[] arrForms = Host.Ui(() =>
                {
                    // Each click opens a new window and returns at once, so two clicks leave two
                    // clipboards open.
                    miClip.PerformClick();
                    miClip.PerformClick();
                    return Application.OpenForms.OfType<SAZClipboardForm>().ToArray();
                });
                Assert.Equal(2, arrForms.Length);
                foreach (Form oForm in arrForms)
                {
                    Assert.Equal("Session Clipboard", oForm.Text);
                    // Each window is placed 50 pixels right of and below the main window's corner,
                    // so both land on the same spot.
                    Assert.Equal(Host.UI.Left + 50, oForm.Left);
                    Assert.Equal(Host.UI.Top + 50, oForm.Top);
                    Assert.True(oForm.Visible);
                }
                // Unload must dispose every window this factory opened, not only the last.
                Host.Ui(() => oFactory.OnBeforeUnload());
                Assert.All(arrForms, oForm => Assert.True(oForm.IsDisposed));
            }
            finally
            {
                // Removed even on failure, so later lookups by text find only the host's own
                // clipboard item.
                Host.Ui(() => Host.UI.mnuTools.MenuItems.Remove(miClip));
            }
        }

        [Fact]
        public void SessionsDraggedFromWebSessionsAndALoadedArchiveDropInAndLoadNamesTheTitle()
        {
            Session[] arrListed = NewSessions("POST http://example.test/form?a=1", "GET http://example.test/");
            // The comment shows in the dropped row's last column; the archived session has none,
            // so its last cell is empty.
            arrListed[0]["ui-comments"] = "my note";
            ListView lvSessions = Host.Find<ListView>(Host.UI, "lvSessions");
            Host.UI.AddSessions(arrListed);
            try
            {
                WithClipboard((oForm, lvClip) =>
                {
                    // Only the POST row is selected in the main list, so only it travels with the
                    // drag.
                    Host.Ui(() => lvSessions.Items.Cast<ListViewItem>().ToList().ForEach(oLVI => oLVI.Selected = oLVI.Tag == arrListed[0]));
                    // DragOut captures what a real drag from the main list carries, and Drop
                    // replays it onto the clipboard.
                    Assert.Equal(DragDropEffects.Copy, Drop(lvClip, (IDataObject)DragOut(lvSessions)));
                    LoadSaz(oForm, "archive", NewSessions("PUT http://other.test:8080/x"));
                    // Columns are method, scheme, host, path, request body and comment; the
                    // archive's session is added after the dropped one rather than replacing it.
                    Assert.Equal(new[] { "POST|http|example.test|/form?a=1|name=value|my note", "PUT|http|other.test:8080|/x|name=value|" }, Rows(lvClip));
                    Assert.Equal("Session Clipboard [archive]", Host.Ui(() => oForm.Text));
                });
            }
            finally
            {
                Host.UI.actRemoveRange(arrListed);
            }
        }

        [Fact]
        public void SaveSAZWritesAllTheSessionsOrSaysTheClipboardIsEmpty()
        {
            WithClipboard((oForm, lvClip) =>
            {
                // With an empty list Save shows a message instead of a file dialog.
                Host.UiAsync(() => Item(oForm, "tsbSaveSAZ").PerformClick());
                Assert.Equal("The Clipboard is empty. There is nothing to save.", Host.DismissMessageBox("Nothing to do..."));
                Session[] arrSessions = NewSessions("GET http://example.test/a", "POST http://example.test/b");
                // Sessions are dropped directly in the Session[] format that a drag from the host
                // carries.
                Drop(lvClip, new DataObject("Fiddler.Session[]", arrSessions));
                string sSaz = Path.Combine(EmptyFolder(), "saved.saz");
                Host.UiAsync(() => Item(oForm, "tsbSaveSAZ").PerformClick());
                Host.AnswerFileDialog("Save Session Archive", sSaz);
                Host.WaitFor(() => File.Exists(sSaz), "the archive");
                Func<Session, string> oDescribe = oS => oS.RequestMethod + " " + oS.fullUrl + " " + oS.GetRequestBodyAsString();
                // Method, URL and body of each session are compared in order with what the written
                // archive reads back.
                Assert.Equal(arrSessions.Select(oDescribe), Utilities.ReadSessionArchive(sSaz, false).Select(oDescribe));
            });
        }

        [Fact]
        public void DeleteRemovesTheSelectedAndCtrlXClearsAllAndResetsTheTitle()
        {
            WithClipboard((oForm, lvClip) =>
            {
                // Deleting rows 0 and 2 of three leaves only /2; Ctrl+X then empties the list and
                // drops the [three] suffix from the title.
                LoadSaz(oForm, "three", NewSessions("GET http://example.test/1", "GET http://example.test/2", "GET http://example.test/3"));
                Press(Host.Select(lvClip, 0, 2), Keys.Delete);
                Assert.Equal(new[] { "GET|http|example.test|/2|name=value|" }, Rows(lvClip));
                Press(lvClip, Keys.Control | Keys.X);
                Assert.Empty(Rows(lvClip));
                Assert.Equal("Session Clipboard", Host.Ui(() => oForm.Text));
            });
        }

        [Fact]
        public void EnterAndDoubleClickInspectTheFirstSelectedAndCClonesItToTheComposer()
        {
            Session[] arrSessions = NewSessions("GET http://example.test/1", "DELETE http://example.test/2", "GET http://example.test/3");
            WithClipboard((oForm, lvClip) =>
            {
                Drop(lvClip, new DataObject("Fiddler.Session[]", arrSessions));
                // Rows 1 and 2 are selected; Enter and double-click must each inspect only the
                // first of them, /2, whose inspector title holds its id and URL.
                Host.Select(lvClip, 1, 2);
                foreach (Action oOpen in new Action[] { () => Press(lvClip, Keys.Return), () => Host.Ui(() => Host.Raise(lvClip, "OnDoubleClick", EventArgs.Empty)) })
                {
                    oOpen();
                    Form oInspector = Host.WaitForForm("Session #" + arrSessions[1].id + " - http://example.test/2");
                    Host.Ui(() => oInspector.Close());
                }
                // C clones that same first selected session into the composer, which the host
                // reports in its log.
                Press(lvClip, Keys.C);
                Host.WaitFor(() => Host.Find<TextBox>(Host.UI, "txtLog").Text.Contains("Composer: cloned DELETE http://example.test/2"), "the clone");
            });
        }

        [Fact]
        public void RReissuesTheSelectedThroughTheHostIntoTheWebSessionsList()
        {
            using (TestServer oServer = new TestServer())
            {
                string sUrl = "http://127.0.0.1:" + oServer.iPort + "/";
                // Starts empty so the finally block can run even if the wait never assigns it.
                Session[] arrNew = new Session[0];
                try
                {
                    WithClipboard((oForm, lvClip) =>
                    {
                        // All three point at the test server, but only the POST and the second GET
                        // are selected for R, so the first must never be sent.
                        Drop(lvClip, new DataObject("Fiddler.Session[]", NewSessions("GET " + sUrl + "skip", "POST " + sUrl + "one", "GET " + sUrl + "two")));
                        Press(Host.Select(lvClip, 1, 2), Keys.R);
                        // Reissued requests pass through the host and appear in its session list;
                        // the wait ends at two finished ones.
                        Host.WaitFor(() => (arrNew = Host.UI.GetAllSessions().Where(oS => oS.fullUrl.StartsWith(sUrl) && oS.state == SessionStates.Done).ToArray()).Length == 2, "the re-issued sessions");
                        // Arrival order is not fixed, so the recorded requests are sorted before
                        // comparing.
                        Assert.Equal(new[] { "GET /two", "POST /one" }, oServer.queRequests.Select(oReq => oReq.HttpMethod + " " + oReq.Url.PathAndQuery).OrderBy(s => s));
                        Assert.All(arrNew, oS => Assert.Equal(200, oS.responseCode));
                    });
                }
                finally
                {
                    Host.UI.actRemoveRange(arrNew);
                }
            }
        }

        [Fact]
        public void PinKeepsTheWindowOnTopAndRowsDraggedOutCarryTheSelectedSessions()
        {
            Session[] arrSessions = NewSessions("GET http://example.test/1", "GET http://example.test/2");
            WithClipboard((oForm, lvClip) =>
            {
                ToolStripItem tsbPin = Item(oForm, "tsbPin");
                // Each click toggles TopMost, so two clicks return it to off.
                Host.Ui(() => tsbPin.PerformClick());
                Assert.True(Host.Ui(() => oForm.TopMost));
                Host.Ui(() => tsbPin.PerformClick());
                Assert.False(Host.Ui(() => oForm.TopMost));
                Drop(lvClip, new DataObject("Fiddler.Session[]", arrSessions));
                // Dragging row 1 out must carry just that session in the Session[] format.
                object oCarried = DragOut(Host.Select(lvClip, 1));
                Assert.Equal(new[] { arrSessions[1] }, new DataObject(oCarried).GetData("Fiddler.Session[]"));
            });
        }

        [Fact]
        public void EmptyOrMissingDropsAddNothing()
        {
            WithClipboard((oForm, lvClip) =>
            {
                // Plain text is refused with None; an empty FileDrop and an empty Session[] are
                // accepted as Copy yet add no rows.
                Assert.Equal(DragDropEffects.None, Drop(lvClip, new DataObject(DataFormats.Text, "GET http://example.test/")));
                Assert.Equal(DragDropEffects.Copy, Drop(lvClip, new DataObject(DataFormats.FileDrop, new string[0])));
                Assert.Equal(DragDropEffects.Copy, Drop(lvClip, new DataObject("Fiddler.Session[]", new Session[0])));
                Assert.Empty(Rows(lvClip));
            });
        }

        [Fact]
        public void AFailedArchiveReadLeavesTheListAndTitleAsTheyWere()
        {
            WithClipboard((oForm, lvClip) =>
            {
                string sBroken = Path.Combine(EmptyFolder(), "broken.saz");
                // A file that is not a zip makes the read fail; the message names the path and the
                // list and title stay as they were.
                File.WriteAllText(sBroken, "not a zip");
                Host.UiAsync(() => Item(oForm, "tsbLoadSAZ").PerformClick());
                Host.AnswerFileDialog("Load Session Archive", sBroken);
                Assert.StartsWith("The archive " + sBroken + " could not be read.", Host.DismissMessageBox("Load Failed"));
                Assert.Empty(Rows(lvClip));
                Assert.Equal("Session Clipboard", Host.Ui(() => oForm.Text));
            });
        }

        [Fact]
        public void DeleteWithNothingSelectedRemovesNothing()
        {
            WithClipboard((oForm, lvClip) =>
            {
                Drop(lvClip, new DataObject("Fiddler.Session[]", NewSessions("GET http://example.test/1")));
                // Select with no indexes clears the selection, so Delete has nothing to act on.
                Press(Host.Select(lvClip), Keys.Delete);
                Assert.Single(Rows(lvClip));
            });
        }

        private static Session[] NewSessions(params string[] arrRequests)
        {
            // Each string is a request line without the protocol; every session gets the same
            // name=value body, which is why that text appears in each row.
            return arrRequests.Select(sRequest => new Session(HTTPRequestHeaders.Parse(sRequest + " HTTP/1.1"), Encoding.UTF8.GetBytes("name=value"))).ToArray();
        }

        /// <summary>Opens a clipboard by the host's Tools menu item, runs the test on it and closes it.</summary>
        private static void WithClipboard(Action<Form, ListView> oTest)
        {
            // The click returns at once because the clipboard opens modelessly; the window is then
            // found by its title.
            Host.Ui(() => Host.MenuItem(Host.UI.mnuTools, "New Session Clipboard...").PerformClick());
            Form oForm = Host.WaitForForm("Session Clipboard");
            try
            {
                oTest(oForm, Host.Find<ListView>(oForm, "lvSessionClip"));
            }
            finally
            {
                // Closed even after a failed assertion so no window leaks into the next test.
                Host.Ui(() => oForm.Close());
            }
        }

        private static ToolStripItem Item(Form oForm, string sName)
        {
            return Host.Find<ToolStrip>(oForm, "tsCommandBar").Items[sName];
        }

        private static string EmptyFolder()
        {
            // A fresh folder per call under the test root keeps archive names from colliding.
            return Directory.CreateDirectory(Path.Combine(Host.sRoot, Guid.NewGuid().ToString("N"))).FullName;
        }

        private static void LoadSaz(Form oForm, string sName, Session[] arrSessions)
        {
            string sSaz = Path.Combine(EmptyFolder(), sName + ".saz");
            // The archive is written with the library's writer, then loaded through the Load
            // button's file dialog; the [name] title suffix shows the load finished.
            Utilities.WriteSessionArchive(sSaz, arrSessions, null, false);
            Host.UiAsync(() => Item(oForm, "tsbLoadSAZ").PerformClick());
            Host.AnswerFileDialog("Load Session Archive", sSaz);
            Host.WaitFor(() => oForm.Text.EndsWith("[" + sName + "]"), "the archive");
        }

        private static string[] Rows(ListView lvList)
        {
            return Host.Ui(() => lvList.Items.Cast<ListViewItem>().Select(oLVI => String.Join("|", oLVI.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(oSub => oSub.Text))).ToArray());
        }

        private static void Press(ListView lvList, Keys eKeys)
        {
            // Keys go straight to the protected OnKeyDown, so only the list's own KeyDown handler
            // sees them.
            Host.Ui(() => Host.Raise(lvList, "OnKeyDown", new KeyEventArgs(eKeys)));
        }

        /// <summary>Drags over the list and drops there; returns the effect the list offered on entering.</summary>
        private static DragDropEffects Drop(ListView lvList, IDataObject oData)
        {
            // Copy is the allowed effect and None the initial one, so the Effect read back is
            // whatever the list's DragEnter handler set.
            DragEventArgs oArgs = new DragEventArgs(oData, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
            Host.Ui(() =>
            {
                // DragDrop is raised whatever effect DragEnter chose, so the text case in
                // EmptyOrMissingDropsAddNothing also checks that the drop handler adds nothing
                // itself.
                Host.Raise(lvList, "OnDragEnter", oArgs);
                Host.Raise(lvList, "OnDragDrop", oArgs);
            });
            return oArgs.Effect;
        }

        /// <summary>
        /// Starts dragging the list's selected rows; while Mono's drag loop runs, reads what the drag
        /// carries, then ends it as the Escape key does.
        /// </summary>
        private static object DragOut(ListView lvList)
        {
            // Mono's X11 driver keeps drag state in its static Dnd object: tracking is true while
            // the drag loop runs, and drag_data holds what is carried.
            Type tDriver = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11");
            object oDnd = tDriver.GetField("Dnd", NonPublic).GetValue(null);
            Func<string, object> oField = sName => oDnd.GetType().GetField(sName, NonPublic).GetValue(oDnd);
            bool bEnded = false;
            // OnItemDrag runs a drag loop that does not return until the drag ends, so it starts
            // from a timer tick and bEnded marks its return.
            Host.UiAsync(() =>
            {
                lvList.GetType().GetMethod("OnItemDrag", NonPublic).Invoke(lvList, new object[] { new ItemDragEventArgs(MouseButtons.Left, lvList.SelectedItems[0]) });
                bEnded = true;
            });
            Host.WaitFor(() => (bool)oField("tracking"), "the drag");
            // Read on the UI thread while the loop is still running, before the drag is cancelled.
            object oData = Host.Ui(() => { object oDrag = oField("drag_data"); return oDrag.GetType().GetField("Data").GetValue(oDrag); });
            Type tMsg = typeof(Form).Assembly.GetType("System.Windows.Forms.Msg");
            MethodInfo oPost = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage", NonPublic, null, new[] { typeof(IntPtr), tMsg, typeof(IntPtr), typeof(IntPtr) }, null);
            // An Escape key-down posted to the list cancels the drag as the user's key would,
            // letting OnItemDrag return.
            Host.Ui(() => oPost.Invoke(null, new object[] { lvList.Handle, Enum.Parse(tMsg, "WM_KEYDOWN"), (IntPtr)Keys.Escape, IntPtr.Zero }));
            Host.WaitFor(() => bEnded, "the end of the drag");
            return oData;
        }
    }
}
