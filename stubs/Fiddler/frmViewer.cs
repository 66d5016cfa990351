// A stand-in for Fiddler, the host program that loads the extensions in src/: its main window,
// with the Web Sessions list, the tabs, the Tools and View > Tabs menus, a log and a status bar.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Fiddler
{
    public class DoubleBufferedListView : ListView
    {
        public string EmptyText;

        public DoubleBufferedListView()
        {
            DoubleBuffered = true;
        }
    }

    public class frmPrompt : Form
    {
        /// <summary>Asks for a line of text; when cancelled, null (or the default when bReturnNullIfCancelled is false).</summary>
        public static string GetUserString(string sTitle, string sPrompt, string sDefault, bool bReturnNullIfCancelled)
        {
            using (frmPrompt oPrompt = new frmPrompt { Text = sTitle, Width = 420, Height = 220, FormBorderStyle = FormBorderStyle.FixedDialog })
            {
                TextBox txtUserResponse = new TextBox { Name = "txtUserResponse", Text = sDefault, Dock = DockStyle.Top };
                Button btnOK = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                Button btnCancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
                oPrompt.Controls.Add(new Label { Text = sPrompt, Dock = DockStyle.Fill, UseMnemonic = false });
                oPrompt.Controls.Add(txtUserResponse);
                oPrompt.Controls.Add(btnOK);
                oPrompt.Controls.Add(btnCancel);
                oPrompt.AcceptButton = btnOK;
                oPrompt.CancelButton = btnCancel;
                if (oPrompt.ShowDialog(FiddlerApplication.UI) == DialogResult.OK) return txtUserResponse.Text;
                return bReturnNullIfCancelled ? null : sDefault;
            }
        }
    }

    public class frmViewer : Form
    {
        public TabControl tabsViews = new TabControl { Dock = DockStyle.Fill, Name = "tabsViews" };
        public ImageList imglSessionIcons = new ImageList();
        public MenuItem mnuTools = new MenuItem("&Tools");
        internal MenuItem mnuViewTabs = new MenuItem("&Tabs");
        internal DoubleBufferedListView lvSessions = new DoubleBufferedListView { Dock = DockStyle.Fill, Name = "lvSessions", View = View.Details, FullRowSelect = true };
        internal TextBox txtLog = new TextBox { Dock = DockStyle.Fill, Name = "txtLog", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        private StatusBar sbStatus = new StatusBar { Name = "sbStatus" };

        public frmViewer()
        {
            Text = "Fiddler (stand-in)";
            Width = 1200;
            Height = 800;
            // Both session icons here are blank 16x16 bitmaps, so the two keys look the same on a
            // tab, unlike Fiddler, whose session icon list holds drawn images.
            imglSessionIcons.Images.Add("unchecked", new Bitmap(16, 16));
            imglSessionIcons.Images.Add("checked", new Bitmap(16, 16));
            tabsViews.ImageList = imglSessionIcons;
            TabPage tpLog = new TabPage("Log");
            tpLog.Controls.Add(txtLog);
            tabsViews.TabPages.Add(tpLog);
            foreach (string sColumn in new string[] { "#", "Result", "Host", "URL" }) lvSessions.Columns.Add(sColumn, (sColumn == "URL") ? 250 : 60);
            lvSessions.ItemDrag += (o, e) => lvSessions.DoDragDrop(new DataObject("Fiddler.Session[]", GetSelectedSessions()), DragDropEffects.Copy);
            SplitContainer scMain = new SplitContainer { Dock = DockStyle.Fill };
            scMain.Panel1.Controls.Add(lvSessions);
            scMain.Panel2.Controls.Add(tabsViews);
            Controls.Add(scMain);
            Load += (o, e) => { scMain.SplitterDistance = Width / 3; };
            Controls.Add(sbStatus);
            MenuItem mnuView = new MenuItem("&View");
            mnuView.MenuItems.Add(mnuViewTabs);
            Menu = new MainMenu(new MenuItem[] { new MenuItem("&File", new MenuItem[] { new MenuItem("E&xit", (o, e) => Close()) }), mnuView, mnuTools });
        }

        /// <summary>Offers a tab in View > Tabs; choosing it calls the handler.</summary>
        public void UNSTABLE_OfferTab(string sTitle, EventHandler oHandler)
        {
            mnuViewTabs.MenuItems.Add(new MenuItem(sTitle, oHandler));
        }

        private T OnUIThread<T>(Func<T> oFunc)
        {
            return InvokeRequired ? (T)Invoke(oFunc) : oFunc();
        }

        private void OnUIThread(Action oAction)
        {
            if (InvokeRequired) BeginInvoke(oAction);
            else oAction();
        }

        /// <summary>The Sessions in the Web Sessions list.</summary>
        public Session[] GetAllSessions()
        {
            return OnUIThread(() => SessionsOf(lvSessions.Items));
        }

        public Session[] GetSelectedSessions()
        {
            return OnUIThread(() => SessionsOf(lvSessions.SelectedItems));
        }

        private static Session[] SessionsOf(System.Collections.IEnumerable oItems)
        {
            List<Session> lstSessions = new List<Session>();
            foreach (ListViewItem oLVI in oItems) lstSessions.Add((Session)oLVI.Tag);
            return lstSessions.ToArray();
        }

        /// <summary>Lists the Sessions, except those flagged ui-hide.</summary>
        public void AddSessions(Session[] arrSessions)
        {
            OnUIThread(() =>
            {
                foreach (Session oS in arrSessions)
                {
                    if (oS["ui-hide"] != null) continue;
                    ListViewItem oLVI = new ListViewItem(new string[] { oS.id.ToString(), oS.responseCode.ToString(), oS.host, oS.PathAndQuery }) { Tag = oS };
                    lvSessions.Items.Add(oLVI);
                    Redraw(oLVI);
                }
            });
        }

        /// <summary>
        /// Only the ui-backcolor, ui-bold and ui-italic flags change a row here, unlike Fiddler,
        /// which also honours flags such as ui-color and ui-strikeout.
        /// </summary>
        private void Redraw(ListViewItem oLVI)
        {
            Session oS = (Session)oLVI.Tag;
            oLVI.SubItems[1].Text = oS.responseCode.ToString();
            oLVI.BackColor = (oS["ui-backcolor"] == null) ? SystemColors.Window : ColorTranslator.FromHtml(oS["ui-backcolor"]);
            oLVI.Font = new Font(lvSessions.Font, (oS["ui-bold"] != null ? FontStyle.Bold : 0) | (oS["ui-italic"] != null ? FontStyle.Italic : 0));
        }

        /// <summary>Redraws the rows of the Sessions, dropping those now flagged ui-hide.</summary>
        public void RefreshRange(Session[] arrSessions)
        {
            ForEachRowOf(arrSessions, oLVI =>
            {
                if (((Session)oLVI.Tag)["ui-hide"] != null) oLVI.Remove();
                else Redraw(oLVI);
            });
        }

        public void actRemoveRange(Session[] arrSessions)
        {
            ForEachRowOf(arrSessions, oLVI => oLVI.Remove());
        }

        private void ForEachRowOf(Session[] arrSessions, Action<ListViewItem> oAction)
        {
            OnUIThread(() =>
            {
                HashSet<Session> setSessions = new HashSet<Session>(arrSessions);
                foreach (ListViewItem oLVI in new System.Collections.ArrayList(lvSessions.Items))
                {
                    if (setSessions.Contains((Session)oLVI.Tag)) oAction(oLVI);
                }
            });
        }

        /// <summary>Sends each Session's request again through the host. (The flag is not used by the stand-in.)</summary>
        public void actReissueSessions(Session[] arrSessions, bool bFlag)
        {
            foreach (Session oS in arrSessions)
            {
                FiddlerApplication.oProxy.SendRequest(oS.oRequest.headers, oS.requestBodyBytes, null);
            }
        }

        /// <summary>Writes the Sessions to an archive, asking for a file name when none is given.</summary>
        public bool actSaveSessionArchive(IWin32Window oOwner, Session[] arrSessions, string sFilename)
        {
            sFilename = sFilename ?? Utilities.ObtainSaveFilename("Save Session Archive", "Session Archive (*.saz)|*.saz");
            if (sFilename == null) return false;
            bool bSaved = Utilities.WriteSessionArchive(sFilename, arrSessions, null, true);
            if (bSaved) SetStatusText("Wrote " + arrSessions.Length + " Sessions to " + sFilename);
            return bSaved;
        }

        public void SetStatusText(string sText)
        {
            OnUIThread(() => { sbStatus.Text = sText; });
        }

        internal void AppendLog(string sMessage)
        {
            OnUIThread(() => { txtLog.AppendText(sMessage + Environment.NewLine); });
        }
    }
}
