/*
 * Holds Fiddler sessions in a list view, one row per session with the Session object kept in the
 * row's Tag. Sessions come in by dragging a Session[] from Fiddler or another clipboard window, by
 * dropping archive files, or through Load SAZ. Rows can be dragged back out, opened with
 * double-click or Enter, cloned into the composer, reissued, deleted, or all cleared, and Save SAZ
 * writes every row to an archive. GetAllSessions and GetSelectedSessions rebuild arrays from the
 * Tags for these actions. Pin toggles TopMost.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Fiddler;
using System.Windows.Forms;
using System.IO;

namespace SAZClipboard
{
	public class SAZClipboardForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
        private DoubleBufferedListView lvSessionClip;
        private ColumnHeader colMethod;
        private ColumnHeader colProtocol;
        private ColumnHeader colHost;
        private ColumnHeader colPath;
        private ColumnHeader colPost;
        private System.Windows.Forms.OpenFileDialog dlgOpenSAZ;
        private System.Windows.Forms.SaveFileDialog dlgSaveZip;
        private ColumnHeader colComments;
        private ToolStrip tsCommandBar;
        private ToolStripButton tsbLoadSAZ;
        private ToolStripButton tsbSaveSAZ;
        private ToolStripButton tsbPin;

        public SAZClipboardForm()
        {
            InitializeComponent();
        }

        private void lvSessionClip_DragEnter(object sender, DragEventArgs e)
        {
            // Only Fiddler session arrays and file drops get the Copy effect; anything else gets
            // None, so the drop is refused.
            e.Effect = (e.Data.GetDataPresent("Fiddler.Session[]") || e.Data.GetDataPresent(DataFormats.FileDrop))
                ? DragDropEffects.Copy
                : DragDropEffects.None;
        }

        private void lvSessionClip_DragDrop(object sender, DragEventArgs e)
        {
            // GetData yields null when no session array is on the drag, which routes file drops to
            // the branch below.
            Session[] arrSessions = (Session[]) e.Data.GetData("Fiddler.Session[]");
            if ((null == arrSessions) && e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                foreach (string sFilename in (string[]) e.Data.GetData(DataFormats.FileDrop))
                {
                    // Each dropped file is read as a session archive; a null result becomes an
                    // empty array so that file adds no rows.
                    AddSessionsToUI(Utilities.ReadSessionArchive(sFilename, true) ?? new Session[0]);
                }
                // Returning here keeps the file-drop path from falling into the session-array
                // path.
                return;
            }
            if ((null == arrSessions) || (arrSessions.Length < 1))
                return;
            AddSessionsToUI(arrSessions);
        }

        private void AddSessionsToUI(Session[] oSessions)
        {
            foreach(Session s in oSessions)
            {
				// The sub-item order must match the column order (Method, Protocol, Host, Path,
				// Body, Comments), and the body is shown as text.
				ListViewItem lvItem = new ListViewItem(new string[]{
                                                    s.RequestMethod,
                                                    s.oRequest.headers.UriScheme,
                                                    s.host, 
                                                    s.oRequest.headers.RequestPath,
                                                    s.GetRequestBodyAsString(), 
                                                    s.oFlags["ui-comments"]});
                // The Tag is the only link back to the Session; every action that reads sessions
                // from the list casts it back from here.
                lvItem.Tag = s;
                lvSessionClip.Items.Add(lvItem);
            }
        }

        private void lvSessionClip_ItemDrag(object sender, ItemDragEventArgs e)
        {
            Session[] arrSessions = GetSelectedSessions();
            if (arrSessions.Length < 1)  return;
            // Drags a Session[] object whose type name matches the "Fiddler.Session[]" format
            // tested in DragEnter and DragDrop, so rows can be copied into another clipboard
            // window.
            lvSessionClip.DoDragDrop(arrSessions, DragDropEffects.Copy);
        }

        private void lvSessionClip_DoubleClick(object sender, EventArgs e)
        {
            Session[] arrSessions = GetSelectedSessions();
            if (arrSessions.Length < 1)  return;
            // With several rows selected, only the first one is opened.
            arrSessions[0].actInspectInNewWindow();
        }

        private void lvSessionClip_KeyDown(object sender, KeyEventArgs e)
        {
            switch(e.KeyCode)
            {
                case Keys.Return:
                    Session[] arrSelSess = GetSelectedSessions();
                    if (arrSelSess.Length > 0) arrSelSess[0].actInspectInNewWindow();
                    // Marking the key handled and suppressed stops the list view from also acting
                    // on Enter.
                    e.SuppressKeyPress = e.Handled = true;
                    break;

                case Keys.Delete:
                    // With nothing selected the key is left unhandled.
                    if (lvSessionClip.SelectedItems.Count<1) return;
                    lvSessionClip.BeginUpdate();
                    foreach(ListViewItem oLVI in lvSessionClip.SelectedItems) oLVI.Remove();
                    lvSessionClip.EndUpdate();
                    // Reselects the focused row after removal so keyboard selection can continue.
                    if (lvSessionClip.FocusedItem != null) lvSessionClip.FocusedItem.Selected = true;
                    e.SuppressKeyPress = e.Handled = true;
                    break;

                // C and R do not check modifier keys, so Ctrl+C also clones the first selected
                // session into the composer.
                case Keys.C:
                    Session[] arrCloningSess = GetSelectedSessions();
                    // Breaking without setting Handled lets the list view see the key as usual.
                    if (arrCloningSess.Length < 1) break;
                    FiddlerApplication.DoComposeByCloning(arrCloningSess[0]);
                    e.SuppressKeyPress = e.Handled = true;
                    break;

                case Keys.R:
                    FiddlerApplication.UI.actReissueSessions(GetSelectedSessions(), false);
                    e.SuppressKeyPress = e.Handled = true;
                    break;

                // Only Ctrl+X clears; a plain X falls through unhandled.
                case Keys.X:
                    if(e.Control)
                    {
                        lvSessionClip.Items.Clear();
                        // Resetting the title drops the archive names that Load SAZ appended.
                        this.Text = "Session Clipboard";
                        e.SuppressKeyPress = e.Handled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns a Session[] array containing all sessions. Note: returns an empty non-null array if no sessions selected
        /// </summary>
        [CodeDescription("Returns a Session[] array containing all sessions. Note: returns an empty non-null array if no sessions selected")]
        public Session[] GetAllSessions()
        {
            // Sized from the row count and filled in display order; a row whose Tag is not a
            // Session leaves a null entry.
            Session[] arrSessions = new Session[lvSessionClip.Items.Count];

            for(int i=0; i<arrSessions.Length; i++)
                arrSessions[i] = lvSessionClip.Items[i].Tag as Session;

            return arrSessions;
        }

        /// <summary>
        /// Returns an array of selected sessions.
        /// Note: the array may be empty, but is always non-null
        /// </summary>
        public Session[] GetSelectedSessions()
        {
            var oSelected = lvSessionClip.SelectedItems;

            // Filled in the order SelectedItems enumerates, with the counter tracking the next
            // free slot.
            Session[] arrSessions = new Session[oSelected.Count];
            int i = 0;
            foreach(ListViewItem  lvi in oSelected)
            {
                arrSessions[i] = lvi.Tag as Session;
                i++;
            }

            return arrSessions;
        }

        private void tsbSaveSAZ_Click(object sender, EventArgs e)
        {
            // An empty list is rejected here, so the save action never receives an empty array.
            if (lvSessionClip.Items.Count < 1)
            {
                System.Windows.Forms.MessageBox.Show("The Clipboard is empty. There is nothing to save.", "Nothing to do...");
                return;
            }

            try
            {
                UseWaitCursor = true;
                // DoEvents lets the wait cursor paint before the save blocks the UI thread; the
                // finally block restores it even if saving throws.
                Application.DoEvents();
                FiddlerApplication.UI.actSaveSessionArchive(this, GetAllSessions(), null);
            }
            finally
            {
                UseWaitCursor = false;
            }
        }

        private void tsbLoadSAZ_Click(object sender, EventArgs e)
        {
            if (dlgOpenSAZ.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    UseWaitCursor = true;
                    Application.DoEvents();
                    Session[] arrSAZ = Utilities.ReadSessionArchive(dlgOpenSAZ.FileName, true); 
                    // A null archive adds nothing and leaves the title alone, while the finally
                    // block still clears the wait cursor.
                    if (arrSAZ == null) return;
                    // Each load adds another bracket, e.g. loading a.saz then b.saz gives "Session
                    // Clipboard [a] [b]".
                    this.Text = string.Format("{0} [{1}]", this.Text, Path.GetFileNameWithoutExtension(dlgOpenSAZ.FileName));
                    AddSessionsToUI(arrSAZ);
                }
                finally
                {
                    UseWaitCursor = false;
                }
            }
        }

        private void tsbPin_CheckedChanged(object sender, EventArgs e)
        {
            // A checked Pin keeps this window above other windows.
            this.TopMost = tsbPin.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; it sets AllowDrop on the list and wires every drag, key and toolbar
        /// handler used above.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SAZClipboardForm));
            this.lvSessionClip = new Fiddler.DoubleBufferedListView();
            this.colMethod = new System.Windows.Forms.ColumnHeader();
            this.colProtocol = new System.Windows.Forms.ColumnHeader();
            this.colHost = new System.Windows.Forms.ColumnHeader();
            this.colPath = new System.Windows.Forms.ColumnHeader();
            this.colPost = new System.Windows.Forms.ColumnHeader();
            this.colComments = new System.Windows.Forms.ColumnHeader();
            this.dlgOpenSAZ = new System.Windows.Forms.OpenFileDialog();
            this.dlgSaveZip = new System.Windows.Forms.SaveFileDialog();
            this.tsCommandBar = new System.Windows.Forms.ToolStrip();
            this.tsbPin = new System.Windows.Forms.ToolStripButton();
            this.tsbLoadSAZ = new System.Windows.Forms.ToolStripButton();
            this.tsbSaveSAZ = new System.Windows.Forms.ToolStripButton();
            this.tsCommandBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvSessionClip
            // 
            this.lvSessionClip.AllowDrop = true;
            this.lvSessionClip.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colMethod,
            this.colProtocol,
            this.colHost,
            this.colPath,
            this.colPost,
            this.colComments});
            this.lvSessionClip.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvSessionClip.EmptyText = "No Sessions.\nDrag Sessions from Fiddler\'s main window, or click Load SAZ below";
            this.lvSessionClip.FullRowSelect = true;
            this.lvSessionClip.Location = new System.Drawing.Point(0, 0);
            this.lvSessionClip.Name = "lvSessionClip";
            this.lvSessionClip.Size = new System.Drawing.Size(717, 409);
            this.lvSessionClip.TabIndex = 1;
            this.lvSessionClip.UseCompatibleStateImageBehavior = false;
            this.lvSessionClip.View = System.Windows.Forms.View.Details;
            this.lvSessionClip.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lvSessionClip_ItemDrag);
            this.lvSessionClip.DragDrop += new System.Windows.Forms.DragEventHandler(this.lvSessionClip_DragDrop);
            this.lvSessionClip.DragEnter += new System.Windows.Forms.DragEventHandler(this.lvSessionClip_DragEnter);
            this.lvSessionClip.DoubleClick += new System.EventHandler(this.lvSessionClip_DoubleClick);
            this.lvSessionClip.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvSessionClip_KeyDown);
            // 
            // colMethod
            // 
            this.colMethod.Text = "Method";
            // 
            // colProtocol
            // 
            this.colProtocol.Text = "Protocol";
            // 
            // colHost
            // 
            this.colHost.Text = "Host";
            this.colHost.Width = 140;
            // 
            // colPath
            // 
            this.colPath.Text = "Path";
            this.colPath.Width = 200;
            // 
            // colPost
            // 
            this.colPost.Text = "Body";
            this.colPost.Width = 160;
            // 
            // colComments
            // 
            this.colComments.Text = "Comments";
            this.colComments.Width = 80;
            // 
            // dlgOpenSAZ
            // 
            this.dlgOpenSAZ.DefaultExt = "zip";
            this.dlgOpenSAZ.Filter = "Session Archive (*.saz;*.zip)|*.saz;*.zip|All files|*.*";
            this.dlgOpenSAZ.Title = "Load Session Archive";
            // 
            // dlgSaveZip
            // 
            this.dlgSaveZip.DefaultExt = "zip";
            this.dlgSaveZip.Filter = "Session Archive (*.saz)|*.saz|Password-Protected SAZ (*.saz)|*.saz|Legacy Archive (*.zip)|*.zip";
            this.dlgSaveZip.Title = "Save Session Archive to...";
            // 
            // tsCommandBar
            // 
            this.tsCommandBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tsCommandBar.Font = new System.Drawing.Font("Tahoma", 9F);
            this.tsCommandBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsCommandBar.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.tsCommandBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbPin,
            this.tsbLoadSAZ,
            this.tsbSaveSAZ});
            this.tsCommandBar.Location = new System.Drawing.Point(0, 409);
            this.tsCommandBar.Name = "tsCommandBar";
            this.tsCommandBar.Padding = new System.Windows.Forms.Padding(4, 0, 1, 0);
            this.tsCommandBar.Size = new System.Drawing.Size(717, 31);
            this.tsCommandBar.TabIndex = 3;
            // 
            // tsbPin
            // 
            this.tsbPin.CheckOnClick = true;
            this.tsbPin.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbPin.Image = ((System.Drawing.Image)(resources.GetObject("tsbPin.Image")));
            this.tsbPin.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbPin.Name = "tsbPin";
            this.tsbPin.Size = new System.Drawing.Size(28, 28);
            this.tsbPin.Text = "Pin";
            this.tsbPin.CheckedChanged += new System.EventHandler(this.tsbPin_CheckedChanged);
            // 
            // tsbLoadSAZ
            // 
            this.tsbLoadSAZ.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbLoadSAZ.Image = ((System.Drawing.Image)(resources.GetObject("tsbLoadSAZ.Image")));
            this.tsbLoadSAZ.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbLoadSAZ.Name = "tsbLoadSAZ";
            this.tsbLoadSAZ.Size = new System.Drawing.Size(63, 28);
            this.tsbLoadSAZ.Text = "&Load SAZ";
            this.tsbLoadSAZ.Click += new System.EventHandler(this.tsbLoadSAZ_Click);
            // 
            // tsbSaveSAZ
            // 
            this.tsbSaveSAZ.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbSaveSAZ.Image = ((System.Drawing.Image)(resources.GetObject("tsbSaveSAZ.Image")));
            this.tsbSaveSAZ.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSaveSAZ.Name = "tsbSaveSAZ";
            this.tsbSaveSAZ.Size = new System.Drawing.Size(63, 28);
            this.tsbSaveSAZ.Text = "&Save SAZ";
            this.tsbSaveSAZ.Click += new System.EventHandler(this.tsbSaveSAZ_Click);
            // 
            // SAZClipboardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(717, 440);
            this.Controls.Add(this.lvSessionClip);
            this.Controls.Add(this.tsCommandBar);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SAZClipboardForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Session Clipboard";
            this.tsCommandBar.ResumeLayout(false);
            this.tsCommandBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
