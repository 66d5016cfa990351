/*
 * Periodically writes the finished Sessions in Fiddler's session list to a timestamped .saz
 * archive in a target folder, then removes them from the list. The constructor loads the interval,
 * headers-only and folder preferences and creates a 5-second timer. Checking the enable box sets
 * dtNextDump and starts the timer; each tick saves once the deadline is close and refreshes the
 * countdown. SaveDumpNow runs from the tick, the Save Now button and DoBeforeExit, and always
 * moves dtNextDump forward first. DoBeforeExit stops the timer, saves one last time if enabled,
 * and writes the settings back to preferences.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Fiddler;

namespace AutoSaver
{
    /// <summary>
    /// This class uses Fiddler's APIs to automatically save traffic captures to a directory every 1+ minutes.
    /// </summary>
    public partial class AutoSaveUI : UserControl
    {
        /// <summary>
        /// The timer runs only while auto-save is enabled; dtNextDump is the deadline shared by the
        /// tick, the countdown and SaveDumpNow.
        /// </summary>
        private Timer oTimer;
        private DateTime dtNextDump;
        TabPage _tbpPage;

        public AutoSaveUI(TabPage oPage)
        {
            _tbpPage = oPage;

            InitializeComponent();

            pbPic.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("SimpleFilter.46x46.png"));

            try
            {
                // If a stored minutes value lies outside the 1–720 range, setting Value throws,
                // and the catch skips the headers-only read too, leaving the designer defaults.
                this.txtInterval.Value = FiddlerApplication.Prefs.GetInt32Pref("fiddler.extensions.AutoSave.Minutes", 5);
                this.cbHeadersOnly.Checked = FiddlerApplication.Prefs.GetBoolPref("fiddler.extensions.AutoSave.HeadersOnly", false);
            }
            catch { }
     
            string sPath = FiddlerApplication.Prefs.GetStringPref("fiddler.extensions.AutoSave.Path", String.Empty);
            if (string.IsNullOrEmpty(sPath))
            {
                // A missing or empty preference falls back to a folder name that the next step
                // resolves under the user's Desktop.
                sPath = @"FiddlerAutoSave";
            }
            // Ensure path is absolute
            sPath = Utilities.EnsurePathIsAbsolute(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + Path.DirectorySeparatorChar, sPath).Trim();
            this.txtTargetFolder.Text = sPath;

            oTimer = new Timer();
            // With 5-second ticks the countdown moves in 5-second steps, and a save can begin up
            // to a tick late.
            oTimer.Interval = 5000;
            oTimer.Tick += new EventHandler(oTimer_Tick);
        }

        internal void DoBeforeExit()
        {
            oTimer.Stop();
            if (this.cbEnable.Checked)
            {
                SaveDumpNow();
            }
            try
            {
                FiddlerApplication.Prefs.SetBoolPref("fiddler.extensions.AutoSave.HeadersOnly", this.cbHeadersOnly.Checked);
                FiddlerApplication.Prefs.SetInt32Pref("fiddler.extensions.AutoSave.Minutes", (int)this.txtInterval.Value);
                FiddlerApplication.Prefs.SetStringPref("fiddler.extensions.AutoSave.Path", this.txtTargetFolder.Text);
            }
            catch { }
        }

        /// <summary>
        /// The 2500 ms margin counts a deadline due within half a tick as reached. With a deadline
        /// of 12:05:00, a tick at 12:04:58 saves then instead of waiting for the 12:05:03 tick.
        /// </summary>
        private void oTimer_Tick(object sender, EventArgs e)
        {
            // Is it time to dump yet?
            if (DateTime.Now > dtNextDump.AddMilliseconds(-2500))
            {
                SaveDumpNow();
            }
            UpdateCountdown();
        }

        private void UpdateCountdown()
        {
            // Example: with 3.4 minutes left it shows "3 minutes", and with 50 seconds left it
            // shows "50 seconds".
            TimeSpan tsDumpIn = dtNextDump - DateTime.Now;
            if (tsDumpIn.TotalMinutes > 1)
            {
                lblNextSave.Text = String.Format("{0} minutes", Math.Round(tsDumpIn.TotalMinutes));

            }
            // But we could go negative while we wait for the timer right after a dump...
            else
            {
                lblNextSave.Text = String.Format("{0} seconds", Math.Round(tsDumpIn.TotalSeconds));
            }
        }

        private void btnChooseFolder_Click(object sender, EventArgs e)
        {
            // Nothing happens if the folder does not exist yet.
            if (Directory.Exists(this.txtTargetFolder.Text))
            {
                Process.Start("explorer.exe", "/e,\"" + this.txtTargetFolder.Text + "\"");
            }
        }

        private void btnDumpNow_Click(object sender, EventArgs e)
        {
            SaveDumpNow();
        }

        private void SaveDumpNow()
        {
            // The deadline moves before saving, so the next attempt is one interval later even if
            // this save is skipped or fails. DoEvents lets the label and the disabled button
            // repaint before the blocking write.
            dtNextDump = DateTime.Now.AddMinutes((int)this.txtInterval.Value);
            lblNextSave.Text = "Saving...";
            btnDumpNow.Enabled = false;
            Application.DoEvents();

            try
            {
                if (!Directory.Exists(this.txtTargetFolder.Text))
                {
                    Directory.CreateDirectory(this.txtTargetFolder.Text);
                }

                bool bHO = this.cbHeadersOnly.Checked;
                // Names read "FiddlerHeaders_" or "Fiddler_" followed by a yyyyMMdd_HH-mm-ss
                // stamp.
                string sFilename = this.txtTargetFolder.Text + Path.DirectorySeparatorChar + "Fiddler" +
                    (bHO ? "Headers_" : "_") + DateTime.Now.ToString("yyyyMMdd_HH-mm-ss") + ".saz";
                string sPassword = FiddlerApplication.Prefs.GetStringPref("fiddler.extensions.AutoSave.Password", null);

                Session[] arrSessions = FiddlerApplication.UI.GetAllSessions();
                // With an empty list nothing is written, but the deadline has already advanced.
                if (arrSessions.Length < 1)
                {
                    txtLog.AppendText(String.Format("{0} - Skipping Save operation; no Sessions in list.\r\n", DateTime.Now.ToString("HH:mm:ss")));
                    lblNextSave.Text = String.Empty;
                    btnDumpNow.Enabled = true;
                    return;
                }
                // Build a list to save; we'll skip Sessions that appear to be in-flight.
                List<Session> lstFinishedSessions = new List<Session>();
                foreach (Session s in arrSessions)
                {
                    // Only Sessions in the Done state or a later one are saved. In-flight Sessions
                    // stay in the list and are picked up by a later save.
                    if (s.state >= SessionStates.Done)
                    {
                        // Bodies are dropped on the live Session objects in the list, not on
                        // copies.
                        if (bHO)
                        {
                            // This will cause the Session-saving method to blank the bodies
                            s.requestBodyBytes = null;
                            s.responseBodyBytes = null;

                            // This prevents the save method from blanking the bodies more than once (for performance reasons).
                            s.oFlags["log-drop-request-body"] = "AutoSaveUI";
                            s.oFlags["log-drop-response-body"] = "AutoSaveUI";

                            // This instructs FiddlerCore to remove any streams if it's holding them (and we're not allowing them to store to disk), to make sure we don't retain stream copies for extended periods.
                            s.UNSTABLE_SetBitFlag(SessionFlags.RequestBodyDropped | SessionFlags.ResponseBodyDropped, true);
                        }
                        lstFinishedSessions.Add(s);
                    }
                }

                Session[] arrToSave = lstFinishedSessions.ToArray();
                Utilities.WriteSessionArchive(sFilename, arrToSave, sPassword, false);
                // Only the saved Sessions are removed, so the skipped in-flight ones remain.
                FiddlerApplication.UI.actRemoveRange(arrToSave);

                // "(of N)" appears only when Sessions were skipped; for example, 8 of 10 done
                // gives "Wrote 8 (of 10) Sessions".
                txtLog.AppendText(String.Format("{0} - Wrote {1}{2} Sessions to {3}\r\n", DateTime.Now.ToString("HH:mm:ss"), arrToSave.Length,
                    (arrToSave.Length >= arrSessions.Length) ? String.Empty : " (of " + arrSessions.Length + ")",
                    sFilename));
                Utilities.RecoverMemory();
            }
            catch (Exception eX)
            {
                // If an exception is thrown before actRemoveRange, the Sessions stay in the list
                // for the next attempt.
                txtLog.AppendText(String.Format("{0} - Unable to AutoSave Sessions. Exception {1}\r\n", DateTime.Now.ToString("HH:mm:ss"), DescribeExceptionWithStack(eX)));
            }
            lblNextSave.Text = String.Empty;
            btnDumpNow.Enabled = true;
        }

        /// <summary>
        /// Returns the message, then the stack trace, then only the inner exception's message,
        /// prefixed with " &lt; ".
        /// </summary>
        internal static string DescribeExceptionWithStack(Exception eX)
        {
            StringBuilder sbResult = new StringBuilder(512);
            sbResult.AppendLine(eX.Message);
            sbResult.AppendLine(eX.StackTrace);
            if (eX.InnerException != null)
            {
                sbResult.AppendFormat(" < {0}", eX.InnerException.Message);
            }
            return sbResult.ToString();
        }
        private void lnkTargetFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (FolderBrowserDialog oFBD = new FolderBrowserDialog())
            {
                oFBD.ShowNewFolderButton = true;
                oFBD.Description = "Select the folder in which SAZ files should be placed:";
                // The dialog is owned by Fiddler's main window; cancelling leaves the folder
                // unchanged.
                if (oFBD.ShowDialog(FiddlerApplication.UI) == DialogResult.OK)
                {
                    this.txtTargetFolder.Text = (oFBD.SelectedPath);
                }
            }
        }

        private void cbEnable_CheckedChanged(object sender, EventArgs e)
        {
            bool bIsOn = cbEnable.Checked;
            _tbpPage.ImageKey = (bIsOn ? "AutoSave.On" : "AutoSave.Off");
            // The interval is locked while auto-save is on, so the countdown matches the value
            // that SaveDumpNow uses.
            this.txtInterval.Enabled = !bIsOn;

            if (bIsOn)
            {
                // Enabling waits a full interval before the first save instead of saving at once.
                dtNextDump = DateTime.Now.AddMinutes((int)this.txtInterval.Value);
                UpdateCountdown();
            }
            this.gbNextSave.Visible = (bIsOn);
            this.oTimer.Enabled = (bIsOn);
        }

        internal void EnableCapture()
        {
            // Setting Checked raises CheckedChanged, which sets the deadline and starts the timer.
            this.cbEnable.Checked = true;
        }
    }
}
