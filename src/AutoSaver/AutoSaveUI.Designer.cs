namespace AutoSaver
{
    partial class AutoSaveUI
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtTargetFolder = new System.Windows.Forms.TextBox();
            this.btnChooseFolder = new System.Windows.Forms.Button();
            this.cbEnable = new System.Windows.Forms.CheckBox();
            this.txtInterval = new System.Windows.Forms.NumericUpDown();
            this.lblLog = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.cbHeadersOnly = new System.Windows.Forms.CheckBox();
            this.lnkTargetFolder = new System.Windows.Forms.LinkLabel();
            this.gbNextSave = new System.Windows.Forms.GroupBox();
            this.lblNextSave = new System.Windows.Forms.Label();
            this.btnDumpNow = new System.Windows.Forms.Button();
            this.pbPic = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.txtInterval)).BeginInit();
            this.gbNextSave.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbPic)).BeginInit();
            this.SuspendLayout();
            // 
            // txtTargetFolder
            // 
            this.txtTargetFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTargetFolder.Location = new System.Drawing.Point(14, 101);
            this.txtTargetFolder.Name = "txtTargetFolder";
            this.txtTargetFolder.Size = new System.Drawing.Size(488, 22);
            this.txtTargetFolder.TabIndex = 5;
            // 
            // btnChooseFolder
            // 
            this.btnChooseFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnChooseFolder.Location = new System.Drawing.Point(508, 101);
            this.btnChooseFolder.Name = "btnChooseFolder";
            this.btnChooseFolder.Size = new System.Drawing.Size(58, 23);
            this.btnChooseFolder.TabIndex = 6;
            this.btnChooseFolder.Text = "Open";
            this.btnChooseFolder.UseVisualStyleBackColor = true;
            this.btnChooseFolder.Click += new System.EventHandler(this.btnChooseFolder_Click);
            // 
            // cbEnable
            // 
            this.cbEnable.AutoSize = true;
            this.cbEnable.Location = new System.Drawing.Point(72, 12);
            this.cbEnable.Name = "cbEnable";
            this.cbEnable.Size = new System.Drawing.Size(215, 17);
            this.cbEnable.TabIndex = 0;
            this.cbEnable.Text = "Automatically save capture files every";
            this.cbEnable.UseVisualStyleBackColor = true;
            this.cbEnable.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
            // 
            // txtInterval
            // 
            this.txtInterval.Location = new System.Drawing.Point(293, 11);
            this.txtInterval.Maximum = new decimal(new int[] {
            720,
            0,
            0,
            0});
            this.txtInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.txtInterval.Name = "txtInterval";
            this.txtInterval.Size = new System.Drawing.Size(46, 22);
            this.txtInterval.TabIndex = 1;
            this.txtInterval.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtInterval.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // lblLog
            // 
            this.lblLog.AutoSize = true;
            this.lblLog.Location = new System.Drawing.Point(11, 135);
            this.lblLog.Name = "lblLog";
            this.lblLog.Size = new System.Drawing.Size(26, 13);
            this.lblLog.TabIndex = 8;
            this.lblLog.Text = "Log";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(345, 13);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "minutes";
            // 
            // txtLog
            // 
            this.txtLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLog.Location = new System.Drawing.Point(14, 151);
            this.txtLog.MaxLength = 1000000;
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.Size = new System.Drawing.Size(553, 205);
            this.txtLog.TabIndex = 9;
            // 
            // cbHeadersOnly
            // 
            this.cbHeadersOnly.AutoSize = true;
            this.cbHeadersOnly.Location = new System.Drawing.Point(72, 35);
            this.cbHeadersOnly.Name = "cbHeadersOnly";
            this.cbHeadersOnly.Size = new System.Drawing.Size(121, 17);
            this.cbHeadersOnly.TabIndex = 3;
            this.cbHeadersOnly.Text = "Save Headers Only";
            this.cbHeadersOnly.UseVisualStyleBackColor = true;
            // 
            // lnkTargetFolder
            // 
            this.lnkTargetFolder.AutoSize = true;
            this.lnkTargetFolder.Location = new System.Drawing.Point(11, 85);
            this.lnkTargetFolder.Name = "lnkTargetFolder";
            this.lnkTargetFolder.Size = new System.Drawing.Size(78, 13);
            this.lnkTargetFolder.TabIndex = 4;
            this.lnkTargetFolder.TabStop = true;
            this.lnkTargetFolder.Text = "Target Folder:";
            this.lnkTargetFolder.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkTargetFolder_LinkClicked);
            // 
            // gbNextSave
            // 
            this.gbNextSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.gbNextSave.Controls.Add(this.lblNextSave);
            this.gbNextSave.Controls.Add(this.btnDumpNow);
            this.gbNextSave.Location = new System.Drawing.Point(399, 3);
            this.gbNextSave.Name = "gbNextSave";
            this.gbNextSave.Size = new System.Drawing.Size(167, 92);
            this.gbNextSave.TabIndex = 7;
            this.gbNextSave.TabStop = false;
            this.gbNextSave.Text = "Next save in...";
            this.gbNextSave.Visible = false;
            // 
            // lblNextSave
            // 
            this.lblNextSave.AutoEllipsis = true;
            this.lblNextSave.Font = new System.Drawing.Font("Segoe UI", 16F);
            this.lblNextSave.Location = new System.Drawing.Point(17, 18);
            this.lblNextSave.Name = "lblNextSave";
            this.lblNextSave.Size = new System.Drawing.Size(138, 36);
            this.lblNextSave.TabIndex = 0;
            this.lblNextSave.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnDumpNow
            // 
            this.btnDumpNow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDumpNow.Location = new System.Drawing.Point(35, 57);
            this.btnDumpNow.Name = "btnDumpNow";
            this.btnDumpNow.Size = new System.Drawing.Size(101, 23);
            this.btnDumpNow.TabIndex = 1;
            this.btnDumpNow.Text = "Save Now";
            this.btnDumpNow.UseVisualStyleBackColor = true;
            this.btnDumpNow.Click += new System.EventHandler(this.btnDumpNow_Click);
            // 
            // pbPic
            // 
            this.pbPic.Location = new System.Drawing.Point(14, 9);
            this.pbPic.Name = "pbPic";
            this.pbPic.Size = new System.Drawing.Size(46, 46);
            this.pbPic.TabIndex = 10;
            this.pbPic.TabStop = false;
            // 
            // AutoSaveUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pbPic);
            this.Controls.Add(this.gbNextSave);
            this.Controls.Add(this.txtTargetFolder);
            this.Controls.Add(this.lnkTargetFolder);
            this.Controls.Add(this.cbHeadersOnly);
            this.Controls.Add(this.txtLog);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblLog);
            this.Controls.Add(this.txtInterval);
            this.Controls.Add(this.cbEnable);
            this.Controls.Add(this.btnChooseFolder);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.Name = "AutoSaveUI";
            this.Size = new System.Drawing.Size(581, 371);
            ((System.ComponentModel.ISupportInitialize)(this.txtInterval)).EndInit();
            this.gbNextSave.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbPic)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtTargetFolder;
        private System.Windows.Forms.Button btnChooseFolder;
        private System.Windows.Forms.CheckBox cbEnable;
        private System.Windows.Forms.NumericUpDown txtInterval;
        private System.Windows.Forms.Label lblLog;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtLog;
        private System.Windows.Forms.CheckBox cbHeadersOnly;
        private System.Windows.Forms.LinkLabel lnkTargetFolder;
        private System.Windows.Forms.GroupBox gbNextSave;
        private System.Windows.Forms.Label lblNextSave;
        private System.Windows.Forms.Button btnDumpNow;
        private System.Windows.Forms.PictureBox pbPic;
    }
}
