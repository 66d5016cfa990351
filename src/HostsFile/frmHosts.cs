/*
 * Edits host-remapping rules in a multiline text box that, like the import link, stays disabled
 * until the enable checkbox is ticked. Import appends the trimmed Windows hosts file to whatever
 * rules are already typed. Save runs the line validator and sets DialogResult.OK only when no line
 * fails; otherwise it reports the first failing line number and keeps the dialog open. The help
 * link and the title-bar help button both open the same help page.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Fiddler;

namespace HostsFile
{
    public class frmHosts : System.Windows.Forms.Form
	{
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        /// <summary>
        /// Internal, so other code in the assembly can fill in or read back the rules and the
        /// enabled state around showing the dialog.
        /// </summary>
        internal System.Windows.Forms.TextBox txtHostList;
        internal System.Windows.Forms.CheckBox cbEnable;
        private System.Windows.Forms.LinkLabel lnkImport;
        private System.Windows.Forms.LinkLabel lnkHelp;
        private Label lblHelpText;

        public frmHosts(float fontSize)
        {
            InitializeComponent();
            // Keeps the designer's font family but applies the caller's size, so only the rule
            // text scales.
            txtHostList.Font = new System.Drawing.Font(txtHostList.Font.FontFamily, fontSize);
        }

        private void lnkImport_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string sHostsContents = string.Empty;
            // Built from Environment.SystemDirectory, e.g. C:\Windows\system32 gives
            // C:\Windows\system32\drivers\etc\hosts.
            string sWinHosts = Environment.SystemDirectory + @"\drivers\etc\hosts";
            if (File.Exists(sWinHosts))
            {
                sHostsContents = File.ReadAllText(sWinHosts).Trim();
                // Appends after a newline instead of replacing, so existing rules survive; with an
                // empty box the result starts with a blank line, which the validator skips.
                txtHostList.Text = txtHostList.Text + Environment.NewLine + sHostsContents;
            }
            else
            {
                // A missing file changes nothing in the box; the user is only told the path that
                // was tried.
                MessageBox.Show("File not found: "+sWinHosts, "Nothing to do", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void lnkHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowFeatureHelp();
        }

        private static void ShowFeatureHelp()
        {
            Utilities.LaunchHyperlink(CONFIG.GetUrl("REDIR")+"HOSTS");
        }

        private void cbEnable_CheckedChanged(object sender, EventArgs e)
        {
            // One chained assignment keeps the text box and import link enabled exactly when the
            // checkbox is checked.
            lnkImport.Enabled = txtHostList.Enabled = cbEnable.Checked;
        }

        private void frmHosts_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowFeatureHelp();
        }

        /// <summary>
        /// Returns the 1-based index of the first line with a violation, or -1 if none
        /// </summary>
        /// <returns>Index of the first bad line or -1</returns>
        private int _FindFirstBadLine()
        {
            for(int i=0;i<txtHostList.Lines.Length;i++)
            {
                string sThisLine = txtHostList.Lines[i].Trim();
                // Lines that are blank after trimming, or start with #, are treated as comments
                // and never fail.
                if ((sThisLine.Length >= 1) && (!sThisLine.StartsWith("#")))
                {
                    //1.1.1.1 [portnum] hostname1 hostname2 hostname3
                    if (sThisLine.IndexOfAny(new char[]{' ', '\t'}) < 0)
                        return i + 1;
                    // Reject paths and queries unless they appear only inside a trailing comment
                    int iSlash = sThisLine.IndexOfAny(new char[]{'/', '\\', '?'});
                    if (0 <= iSlash)
                    {
                        int iComment = sThisLine.IndexOf("#");
                        if ((iComment < 0) || (iComment > iSlash))
                            return i + 1;
                    }
                }
            }//for
            // Returning -1 rather than 0 keeps it distinct from the 1-based line numbers above.
            return -1;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            int idx = _FindFirstBadLine();
            if (-1 == idx)
            {
                this.DialogResult = DialogResult.OK;
                return;
            }
            MessageBox.Show(string.Format("The rule on line #{0} is invalid.\n\nRules MUST contain " +
                       "two (or three) tokens separated by whitespace.\n\nRules may " +
                       "specify IPs or Hostnames (and optionally port) but MUST NOT " +
                       "specify a protocol (e.g. HTTP://) or path.", idx), "Invalid Rule");
            // Resetting to None cancels the close, so a modal dialog stays open for the user to
            // correct the rule.
            this.DialogResult = DialogResult.None;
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
        /// Designer layout; the text box and import link start disabled and are only enabled
        /// through cbEnable's CheckedChanged handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmHosts));
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lnkImport = new System.Windows.Forms.LinkLabel();
            this.txtHostList = new System.Windows.Forms.TextBox();
            this.lnkHelp = new System.Windows.Forms.LinkLabel();
            this.cbEnable = new System.Windows.Forms.CheckBox();
            this.lblHelpText = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(424, 236);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "&Save";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(505, 236);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // lnkImport
            // 
            this.lnkImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkImport.AutoSize = true;
            this.lnkImport.Enabled = false;
            this.lnkImport.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lnkImport.Location = new System.Drawing.Point(273, 241);
            this.lnkImport.Name = "lnkImport";
            this.lnkImport.Size = new System.Drawing.Size(134, 13);
            this.lnkImport.TabIndex = 4;
            this.lnkImport.TabStop = true;
            this.lnkImport.Text = "Import Windows Hosts File";
            this.lnkImport.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkImport_LinkClicked);
            // 
            // txtHostList
            // 
            this.txtHostList.AcceptsReturn = true;
            this.txtHostList.AcceptsTab = true;
            this.txtHostList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtHostList.Enabled = false;
            this.txtHostList.Font = new System.Drawing.Font("Lucida Console", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtHostList.Location = new System.Drawing.Point(8, 29);
            this.txtHostList.MaxLength = 1000000;
            this.txtHostList.Multiline = true;
            this.txtHostList.Name = "txtHostList";
            this.txtHostList.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtHostList.Size = new System.Drawing.Size(572, 201);
            this.txtHostList.TabIndex = 1;
            this.txtHostList.WordWrap = false;
            // 
            // lnkHelp
            // 
            this.lnkHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkHelp.AutoSize = true;
            this.lnkHelp.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lnkHelp.Location = new System.Drawing.Point(552, 7);
            this.lnkHelp.Name = "lnkHelp";
            this.lnkHelp.Size = new System.Drawing.Size(28, 13);
            this.lnkHelp.TabIndex = 5;
            this.lnkHelp.TabStop = true;
            this.lnkHelp.Text = "Help";
            this.lnkHelp.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lnkHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkHelp_LinkClicked);
            // 
            // cbEnable
            // 
            this.cbEnable.AutoSize = true;
            this.cbEnable.Location = new System.Drawing.Point(8, 6);
            this.cbEnable.Name = "cbEnable";
            this.cbEnable.Size = new System.Drawing.Size(430, 17);
            this.cbEnable.TabIndex = 0;
            this.cbEnable.Text = "Enable remapping of requests for one host to a different host or IP, overriding DNS.";
            this.cbEnable.UseVisualStyleBackColor = true;
            this.cbEnable.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
            // 
            // lblHelpText
            // 
            this.lblHelpText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblHelpText.Font = new System.Drawing.Font("Lucida Console", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHelpText.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblHelpText.Location = new System.Drawing.Point(8, 233);
            this.lblHelpText.Name = "lblHelpText";
            this.lblHelpText.Size = new System.Drawing.Size(239, 26);
            this.lblHelpText.TabIndex = 6;
            this.lblHelpText.Text = "#Example mapping:\r\nNewIP/Host   OriginalURLHost";
            // 
            // frmHosts
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(592, 266);
            this.ControlBox = false;
            this.Controls.Add(this.lnkImport);
            this.Controls.Add(this.lblHelpText);
            this.Controls.Add(this.cbEnable);
            this.Controls.Add(this.txtHostList);
            this.Controls.Add(this.lnkHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(550, 200);
            this.Name = "frmHosts";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Host Remapping";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.frmHosts_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
	}
}
