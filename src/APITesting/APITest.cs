/*
 * Builds a panel of replayable API tests from captured Fiddler sessions and checks each new
 * response against its stored baseline. Sessions dropped onto the list, loaded from an archive or
 * cloned become ListView rows whose Tag holds a new Session built from the source, and that
 * Session's flags carry the validator, comment, group, disabled state and last result. RunTests
 * replays the chosen rows one at a time on a background thread, hands each completed response to
 * IsMatch, and posts PASS or FAIL back to the UI thread with BeginInvoke. Optional BeforeTestList
 * and AfterTestList script methods can cancel a run or receive its collected results.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Text.RegularExpressions;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Fiddler;

namespace APITesting
{
    public class APITestUI : UserControl
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Each row's Tag is the baseline Session for that test. SubItems 0 to 5 are, in order,
        /// last result, method, URL, response code, validator and comment, matching the column
        /// order set in InitializeComponent.
        /// </summary>
        private Fiddler.DoubleBufferedListView lvTests;
        private System.Windows.Forms.ColumnHeader colMethod;
        private System.Windows.Forms.ColumnHeader colURL;
        private System.Windows.Forms.ColumnHeader colResult;
        private System.Windows.Forms.ColumnHeader colValidation;
        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.ColumnHeader colLastResult;
        private System.Windows.Forms.ColumnHeader colComments;
        private System.Windows.Forms.Button btnRun;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.ContextMenuStrip mnuContext;
        private System.Windows.Forms.ToolStripMenuItem miRunThisTest;
        private System.Windows.Forms.ToolStripMenuItem miSaveTestList;
        private System.Windows.Forms.ToolStripMenuItem miLoadTestList;
        private System.Windows.Forms.ToolStripMenuItem miSetComment;
        private System.Windows.Forms.ToolStripMenuItem miSetValidator;
        private System.Windows.Forms.ToolStripMenuItem miExamineTest;
        private System.Windows.Forms.ToolStripMenuItem miSaveAll;
        private System.Windows.Forms.ToolStripMenuItem miSaveSelected;
        private System.Windows.Forms.ToolStripMenuItem miSetGroup;
        private System.Windows.Forms.ToolStripMenuItem miPromote;
        private System.Windows.Forms.ToolStripMenuItem miDemote;
        private System.Windows.Forms.ToolStripMenuItem miClone;
        private System.Windows.Forms.ToolStripMenuItem miRunFailedTests;

        /// <summary>
        /// Only builds the controls; the run button starts disabled until AddTests puts at least
        /// one row in the list.
        /// </summary>
        public APITestUI()
        {
            InitializeComponent();
            // This call is required by the Windows.Forms Designer.
        }

        /// <summary>
        /// Returns the name of the Group (if any) associated with the passed Point
        /// </summary>
        /// <param name="ptClient">Client Point (e.g. point from a DragEventArgs) within the ListView</param>
        /// <returns>Name of Group or null</returns>
        public string GetGroupNameFromPoint(System.Drawing.Point ptClient)
        {
            // Without groups there is no name to return. HitTest expects client coordinates, so
            // callers must convert screen points first.
            if (lvTests.Groups.Count < 1) return null;
            ListViewItem oLVI = lvTests.HitTest(ptClient).Item;
            if (null == oLVI) return null;

            ListViewGroup oLVG = oLVI.Group;
            if (null == oLVG) return null;
            return oLVG.Name;
        }

        /// <summary>
        /// Accepts only data in the "Fiddler.Session[]" format. If the drop lands on a row that
        /// belongs to a group, the new tests join that group.
        /// </summary>
        private void lvTests_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            try
            {
                Fiddler.Session[] oSessions = (Fiddler.Session[])e.Data.GetData("Fiddler.Session[]");

                if (null == oSessions || oSessions.Length < 1) return;

                // DragEventArgs gives screen coordinates, while GetGroupNameFromPoint hit-tests in
                // client coordinates.
                System.Drawing.Point pt = lvTests.PointToClient(new System.Drawing.Point(e.X, e.Y));

                string sDropGroup = GetGroupNameFromPoint(pt);

                AddTests(oSessions, sDropGroup);
            }
            catch (Exception ex)
            {
                // A failed drop is reported rather than thrown, so a bad payload leaves the
                // existing list as it was.
                Fiddler.FiddlerApplication.ReportException(ex, "Drop failed");
            }
        }

        /// <summary>
        /// Adds one row per session that has both request and response headers; any other session
        /// is skipped with no message. A null or empty sDropGroup leaves rows ungrouped unless the
        /// session carries its own group.
        /// </summary>
        private void AddTests(Fiddler.Session[] oSessions, string sDropGroup)
        {
            foreach (Fiddler.Session oS in oSessions)
            {
                if (null != oS.oRequest.headers && null != oS.oResponse.headers)
                {
                    // The default validator is written into the source session's flags before the
                    // copy is made, so the dragged session itself also gains "{body}".
                    if (String.IsNullOrEmpty(oS.oFlags["api-validator"]))
                    {
                        oS.oFlags["api-validator"] = "{body}";
                    }

                    ListViewItem oLVI = new ListViewItem(new string[] { oS["api-lastresult"], oS.RequestMethod, oS.fullUrl, oS.responseCode.ToString(), oS.oFlags["api-validator"], oS.oFlags["ui-comments"] });

					// A group stored on the session wins over the drop target. For example, a
					// session tagged "Login" that is dropped onto group "Orders" still lands in
					// "Login".
					string sGroup = oS["ui-group"] ?? sDropGroup;
                    if (!String.IsNullOrEmpty(sGroup))
                    {
                        ListViewGroup oGroup = lvTests.Groups[sGroup];
                        // Groups are created on first use, and the group name doubles as its key
                        // and header text.
                        if (null == oGroup) oGroup = lvTests.Groups.Add(sGroup, sGroup);
                        oLVI.Group = oGroup;
                    }

                    // The row holds a new Session built from the source. Recording the chosen
                    // group on it lets RefreshTest and _ReorderItem put the row back in the right
                    // group later.
                    oLVI.Tag = new Fiddler.Session(oS);
                    ((Fiddler.Session)oLVI.Tag)["ui-group"] = sGroup;
                    lvTests.Items.Add(oLVI);
                }
            }
            // The run button's enabled state tracks whether the list has any rows.
            btnRun.Enabled = (lvTests.Items.Count > 0);
        }

        /// <summary>
        /// Rewrites every column from the Tag session, so each flag edit must call this to become
        /// visible. It also resets the strikeout font and the group membership.
        /// </summary>
        private void RefreshTest(ListViewItem oLVI)
        {
            Fiddler.Session oS = oLVI.Tag as Fiddler.Session;
            oLVI.SubItems[0].Text = oS["api-lastresult"];
            oLVI.SubItems[1].Text = oS.RequestMethod;
            oLVI.SubItems[2].Text = oS.fullUrl;
            oLVI.SubItems[3].Text = oS.responseCode.ToString();
            oLVI.SubItems[4].Text = oS["api-validator"];
            oLVI.SubItems[5].Text = oS["ui-comments"];

            // Disabled tests are struck out. Because a new Font is built from the current one,
            // only a row that is currently struck out needs to be switched back to regular.
            if (oS.oFlags.ContainsKey("api-testdisabled"))
            {
                oLVI.Font = new System.Drawing.Font(oLVI.Font, FontStyle.Strikeout);
            }
            else if (oLVI.Font.Strikeout)
            {
                oLVI.Font = new System.Drawing.Font(oLVI.Font, FontStyle.Regular);
            }


			// An empty or missing group detaches the row, which is how clearing a group name in
			// actSetGroupForTests ungroups it.
			string sGroup = oS["ui-group"];
			if (!String.IsNullOrEmpty(sGroup))
			{
				ListViewGroup oGroup = lvTests.Groups[sGroup];
				if (null == oGroup) oGroup = lvTests.Groups.Add(sGroup, sGroup);
				oLVI.Group = oGroup;
			}
			else oLVI.Group = null;
        }


        private void lvTests_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // Only session arrays can be dropped, and the effect is always Copy, so the source
            // sessions stay where they came from.
            e.Effect = e.Data.GetDataPresent("Fiddler.Session[]") ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private void btnRun_Click(object sender, System.EventArgs e)
        {
            Fiddler.FiddlerApplication.oTelemetry.TrackFeature("APITest", "RunAllTests", null);
            actRunAll();
        }

        /// <summary>
        /// Copies every row into a list so that RunTests works on a fixed set of items.
        /// </summary>
        private void actRunAll()
        {
            if (lvTests.Items.Count < 1) return;

            List<ListViewItem> listTests = new List<ListViewItem>();
            foreach (ListViewItem oLVI in lvTests.Items)
            {
                listTests.Add(oLVI);
            }
            RunTests(listTests);
        }

        /// <summary>
        /// Runs on the UI thread up to the thread start, so the BeforeTestList script and the
        /// display reset happen before any request is sent. After that, every control change goes
        /// through BeginInvoke.
        /// </summary>
        private void RunTests(List<ListViewItem> listTests)
        {
            lblStatus.Text = "Preparing...";

            // sessionTests and arrIndices run in parallel with listTests. arrIndices holds each
            // row's ListView index at preparation time, and that index is sent with the replayed
            // request.
            Fiddler.Session[] sessionTests = new Fiddler.Session[listTests.Count];
            int[] arrIndices = new int[listTests.Count];
            int j = 0;
            foreach (ListViewItem oLVI in listTests)
            {
                Fiddler.Session s = oLVI.Tag as Fiddler.Session;
                arrIndices[j] = oLVI.Index;
                sessionTests[j++] = s;

                // Disabled rows keep their previous result text and colour; enabled rows show "-"
                // until their result arrives.
                if (!s.oFlags.ContainsKey("api-testdisabled"))
                {
                    oLVI.SubItems[0].Text ="-";
                    oLVI.ForeColor = Color.FromKnownColor(KnownColor.WindowText);
                }
            }

			if (null != Fiddler.FiddlerApplication.scriptRules)
			{
				lblStatus.Text = "Running BeforeTestList script...";
				object rv;
				// DoMethod returns true only when the script method ran, and its return value must
				// then be a bool. A false return stops the run before the worker thread starts, so
				// no request is sent.
				if (Fiddler.FiddlerApplication.scriptRules.DoMethod("BeforeTestList", new Fiddler.Session[][] { sessionTests }, out rv))
				{
					if (!((bool)rv))
					{
						lblStatus.Text = "BeforeTestList() cancelled the test run.";
						return;
					}
				}
			}

			// Results are gathered only when the script defines AfterTestList. Otherwise
			// tlrResults stays null and the null-conditional Add below does nothing.
			Fiddler.TestListResults tlrResults = null;
			if ((null != Fiddler.FiddlerApplication.scriptRules) && Fiddler.FiddlerApplication.scriptRules.HasMethod("AfterTestList"))
			{
				tlrResults = new Fiddler.TestListResults();
			}


            lblStatus.Text = "Running test...";
            // The worker is a background thread, so it does not keep the process alive. The run
            // button is disabled from inside it, through BeginInvoke, and enabled again at the
            // end.
            Thread t = new Thread(delegate()
            {
                FiddlerApplication.UI.BeginInvoke(new MethodInvoker(delegate { btnRun.Enabled = false; })); 

                // This event makes the run strictly sequential. Each request's completion handler
                // signals it, and the loop waits before sending the next request, so tests run in
                // list order.
                ManualResetEvent oMRE = new ManualResetEvent(false);

                for (int i = 0; i < listTests.Count; i++)
                {
                    ListViewItem aLVI = listTests[i];
                    Fiddler.Session oS = sessionTests[i];

                    if (oS.oFlags.ContainsKey("api-testdisabled"))
                    {
                        continue;
                    }

                    // The event is reset before each send so that a signal left over from the
                    // previous test cannot release this wait early.
                    oMRE.Reset();
                    Fiddler.Session oNew;
                    // These values go to SendRequest with the replay: the test's list index, and a
                    // back colour that marks the replayed session.
                    StringDictionary hdrs = new StringDictionary();
                    hdrs.Add("api-testitem", arrIndices[i].ToString());
                    hdrs.Add("ui-backcolor", "Azure");

                    // The request is rebuilt from the baseline's stored headers and body, so edits
                    // to that baseline change what is replayed.
                    oNew = FiddlerApplication.oProxy.SendRequest(oS.oRequest.headers, oS.requestBodyBytes, hdrs);

                    // Runs when the replayed transaction completes. It judges oNew against the
                    // baseline oS and writes both the outcome and any failure reason into the
                    // baseline's flags, not into oNew.
                    oNew.OnCompleteTransaction += new EventHandler<EventArgs>(delegate(object o, EventArgs scEA)
                    {
                        bool bPassed = false;

                        string sValidation = oS.oFlags["api-validator"];

                        if (!String.IsNullOrEmpty(sValidation))
                        {
                            bPassed = IsMatch(oNew, sValidation, oS);
                        }
                        else
                        {
                            // With no validator, only the status codes are compared. For example,
                            // a baseline of 200 and a replay of 404 gives FAIL with "Mismatched
                            // response code".
                            bPassed = oNew.responseCode == oS.responseCode;
                            if (!bPassed) oS["api-lastfailreason"] = "Mismatched response code";
                        }

                        string sOutcome = (bPassed ? "PASS" : "FAIL");
                        oS["api-lastresult"] = sOutcome;

                        // The outcome is written to oS flags at once, while the row's colour and
                        // text change later on the UI thread.
                        FiddlerApplication.UI.BeginInvoke(new MethodInvoker(delegate { aLVI.ForeColor = bPassed ? Color.DarkGreen : Color.Red; aLVI.SubItems[0].Text = sOutcome; }));

                        // Add result
                        tlrResults?.Add(oS, oNew, bPassed);

                        // Signalled only after the result is recorded, so AfterTestList sees every
                        // completed test.
                        oMRE.Set();
                    });

                    // Blocks until the completion handler above calls Set for this request.
                    oMRE.WaitOne();
                }
                oMRE.Close();

                if (null != tlrResults)
                {
                    // AfterTestList runs on the worker thread once all tests have completed, and
                    // its return value is ignored.
                    Fiddler.FiddlerApplication.scriptRules.DoMethod("AfterTestList", new Fiddler.TestListResults[] { tlrResults });
                }

                FiddlerApplication.UI.BeginInvoke(new MethodInvoker(delegate { 
                    lblStatus.Text = "Finished";
                    btnRun.Enabled = (lvTests.Items.Count > 0); 
                }));
            }) {IsBackground = true};
            t.Start();
        }

        /// <summary>
        /// Return true for a match
        /// </summary>
        /// <param name="oS"></param>
        /// <param name="oOriginal"></param>
        /// <returns></returns>
        private bool SameStatus(Fiddler.Session oS, Fiddler.Session oOriginal)
        {
            // Compares only the status codes and records a failure reason on the baseline. Every
            // IsMatch branch except HEADER: and script: calls this before its own check.
            var bMatch = oS.responseCode == oOriginal.responseCode;
            if (!bMatch) oOriginal["api-lastfailreason"] = "Mismatched response code";
            return bMatch;
        }

        /// <summary>
        /// Return true for a match
        /// </summary>
        /// <param name="oS"></param>
        /// <param name="sValidator"></param>
        /// <returns></returns>
        private bool IsMatch(Fiddler.Session oS, string sValidator, Fiddler.Session oOriginal)
        {
            // Validators are checked in a fixed order: HEADER:, {CODE}, {BODY}, script:, then
            // REGEX:, EXACT:, NOT:, and finally a plain substring. The first prefix that matches
            // decides the branch, and every failure writes api-lastfailreason on oOriginal.
            if (sValidator.OICStartsWith("HEADER:"))
            {
                if (null == oS.oResponse || null == oS.oResponse.headers)
                {
                    oOriginal["api-lastfailreason"] = "No Response Headers";
                    return false;
                }

                // Seven is the length of "HEADER:". For example, "HEADER:Cache-Control=no-cache"
                // becomes "Cache-Control=no-cache", which is split at "=" into a header name and
                // an expected value.
                sValidator = sValidator.Substring(7);

                if (sValidator.Contains("="))
                {
                    var sName = sValidator.TrimAfter("=");
                    var sValue = sValidator.TrimBefore("=");
                    var bMatch = oS.oResponse.headers.ExistsAndContains(sName, sValue);
                    if (!bMatch) oOriginal["api-lastfailreason"] =  "Header name=value not found";
                    return bMatch;
                }
                else
                {
                    // Without "=", the check passes as long as the named response header exists,
                    // whatever its value.
                    var bMatch = oS.oResponse.headers.Exists(sValidator);
                    if (!bMatch) oOriginal["api-lastfailreason"] = "Named header not found";
                    return bMatch;
                }
            }
            else if (sValidator.OICEquals("{CODE}"))
            {
                return SameStatus(oS, oOriginal);
            }
            else if (sValidator.OICEquals("{BODY}"))
            {
                // Status must match
                if (!SameStatus(oS, oOriginal)) return false;

                // Body must match
                return DoBodiesMatch(oS, oOriginal);
            }
            else
            {
                // The response text is read once and used by every text branch below; the script
                // branch does not use it.
                string sResponse = oS.GetResponseBodyAsString();

                // The length test means a bare "script:" with no method name is not treated as a
                // script; it falls through to the substring check.
                if ((sValidator.Length > 7) && sValidator.OICStartsWith("script:"))
                {
                    string sMethodName = sValidator.Substring("script:".Length);
                    bool bMatch = false;
                    try
                    {
                        if (FiddlerApplication.scriptRules != null)
                        {
                            object rvAsObject;
                            // The script method gets the replayed session and then the baseline.
                            // bMatch first means "the method ran" and then becomes its bool
                            // result, and no status-code check is applied here.
                            bMatch = FiddlerApplication.scriptRules.DoMethod(sMethodName, new Session[] { oS, oOriginal }, out rvAsObject);
                            if (true == bMatch)
                            {
                                bMatch = (bool)rvAsObject;
                            }
                        }
                    }
                    catch (System.Exception eX)
                    {
                        // A script exception is reported, and the test still gets a PASS or FAIL
                        // result instead of stopping the run.
                        Fiddler.FiddlerApplication.ReportException(eX, "APITest Script Error", "The script function failed.");
                    }
                    // A reason the script already set on the baseline is kept; the generic text is
                    // only a fallback.
                    if (false == bMatch && oOriginal.oFlags.ContainsKey("api-lastfailreason") == false) oOriginal["api-lastfailreason"] = "Script returned false";
                    return bMatch;
                }

                // Status must match
                if (!SameStatus(oS, oOriginal)) return false;

                // Six is the length of "REGEX:". The pattern is built for every test, and any
                // match anywhere in the body passes. For example, "REGEX:\"id\":\d+" passes on a
                // body containing "id":42.
                if ((sValidator.Length > 6) && sValidator.OICStartsWith("REGEX:"))
                {
                    string sRegEx = sValidator.Substring(6);
                    try
                    {
                        Regex oRE = new System.Text.RegularExpressions.Regex(sRegEx);
                        if (oRE.Match(sResponse).Success) return true;
                    }
                    catch (ArgumentException)
                    {
                        // A malformed pattern fails the test with its own reason instead of
                        // throwing on the worker thread.
                        oOriginal["api-lastfailreason"] = "Invalid Regular Expression";
                        return false;
                    }
                    oOriginal["api-lastfailreason"] = "Regular Expression Unmatched";
                    return false;
                }

                if ((sValidator.Length > 6) && sValidator.OICStartsWith("EXACT:"))
                {
                    string sExact = sValidator.Substring(6);
                    // String.Contains is case-sensitive, so "EXACT:Ok" fails against a body
                    // containing only "OK".
                    if (sResponse.Contains(sExact)) return true;
                    oOriginal["api-lastfailreason"] = "Case-Sensitive String Unmatched";
                    return false;
                }

                if ((sValidator.Length > 4) && sValidator.OICStartsWith("NOT:"))
                {
                    string sNot = sValidator.Substring(4);

                    // Inverts the check: the test passes only when the text after "NOT:" is absent
                    // from the body.
                    if (!sResponse.OICContains(sNot)) return true;
                    oOriginal["api-lastfailreason"] = "Unexpected (NOT:) String Found";
                    return false;
                }

                // Any other validator is treated as text to find with OICContains, and the failure
                // reason describes it as case-insensitive.
                var bContains = sResponse.OICContains(sValidator);
                if (!bContains) oOriginal["api-lastfailreason"] = "Case-insensitive String Unmatched";
                return bContains;
            }
        }

        /// <summary>
        /// Compares the decoded bodies byte for byte, so a compressed baseline and an uncompressed
        /// replay with the same content still match. Decoding works on the arrays from Dupe rather
        /// than on responseBodyBytes itself.
        /// </summary>
        private bool DoBodiesMatch(Fiddler.Session sessNew, Fiddler.Session sessBase)
        {
            byte[] arrBase = Fiddler.Utilities.Dupe(sessBase.responseBodyBytes);
            Fiddler.Utilities.utilDecodeHTTPBody(sessBase.oResponse.headers, ref arrBase);

            byte[] arrNew = Fiddler.Utilities.Dupe(sessNew.responseBodyBytes);
            Fiddler.Utilities.utilDecodeHTTPBody(sessNew.oResponse.headers, ref arrNew);

            // A length mismatch ends the comparison before any bytes are compared.
            if (arrBase.Length != arrNew.Length) return false;
            for (int i = 0; i < arrBase.Length; i++)
            {
                if (arrNew[i] != arrBase[i]) return false;
            }
            return true;
        }

        #region ListContextMenu

        private void miLoadTestList_Click(object sender, EventArgs e)
        {
            Fiddler.FiddlerApplication.oTelemetry.TrackFeature("APITest", "LoadTestList", null);
            // The open dialog starts in the TestLists folder under the configured Captures path
            // and shows .saz archives.
            string sFilename = Fiddler.Utilities.ObtainOpenFilename("Load TestList", "All Files|*.saz", Fiddler.CONFIG.GetPath("Captures") + @"TestLists");
            if (String.IsNullOrEmpty(sFilename)) return;

            Fiddler.Session[] oNewTests = Fiddler.Utilities.ReadSessionArchive(sFilename, true, "Load API TestList");
            if (null == oNewTests || oNewTests.Length < 1) return;

            // A null drop group lets each archived session's own ui-group flag decide its
            // grouping.
            AddTests(oNewTests, null);
        }

        private void miSaveAll_Click(object sender, EventArgs e)
        {
            Fiddler.FiddlerApplication.oTelemetry.TrackFeature("APITest", "SaveAll", null);
            List<Fiddler.Session> oAllTests = new List<Fiddler.Session>();
            foreach (ListViewItem oLVI in lvTests.Items)
            {
                oAllTests.Add(oLVI.Tag as Fiddler.Session);
            }

            // An empty list returns before the save dialog appears, so no empty archive is
            // written.
            if (oAllTests.Count < 1) return;
            string sFilename = Fiddler.Utilities.ObtainSaveFilename("Save TestList", "All Files|*.saz");

            if (String.IsNullOrEmpty(sFilename)) return;
            Fiddler.Utilities.WriteSessionArchive(sFilename, oAllTests.ToArray(), null, true);
        }

        private void miSaveSelected_Click(object sender, EventArgs e)
        {
            Fiddler.FiddlerApplication.oTelemetry.TrackFeature("APITest", "SaveSelected", null);
            List<Fiddler.Session> oSelTests = new List<Fiddler.Session>();
            foreach (ListViewItem oLVI in lvTests.SelectedItems)
            {
                oSelTests.Add(oLVI.Tag as Fiddler.Session);
            }

            // Works like miSaveAll_Click, but only on the selected rows.
            if (oSelTests.Count < 1) return;
            string sFilename = Fiddler.Utilities.ObtainSaveFilename("Save TestList", "All Files|*.saz");

            if (String.IsNullOrEmpty(sFilename)) return;
            Fiddler.Utilities.WriteSessionArchive(sFilename, oSelTests.ToArray(), null, true);
        }

        /// <summary>
        /// The prompt is prefilled from the first selected test only. Cancelling (null) changes
        /// nothing, an empty answer removes the comment, and any other text replaces it on every
        /// selected test.
        /// </summary>
        private void actCommentOnTests()
        {
            if (lvTests.SelectedItems.Count < 1) return;

            string sFlagVal = (lvTests.SelectedItems[0].Tag as Fiddler.Session).oFlags["ui-comments"] ?? String.Empty;

            // User is choosing a comment to apply
            string sLogItemComment = Fiddler.frmPrompt.GetUserString("Set Comment", "Enter a comment to associate with the selected Requests:", sFlagVal, true);
            if (null == sLogItemComment) return;

            // common case
            lvTests.BeginUpdate();
            foreach (ListViewItem oItem in lvTests.SelectedItems)
            {
                Fiddler.Session oS = oItem.Tag as Fiddler.Session;
                if (sLogItemComment.Length > 0)
                {
                    oS.oFlags["ui-comments"] = sLogItemComment;
                    RefreshTest(oItem);
                }
                else
                {
                    oS.oFlags.Remove("ui-comments");
                    RefreshTest(oItem);

                }
            }
            lvTests.EndUpdate();
        }

        /// <summary>
        /// Follows the same rules as actCommentOnTests for the api-validator flag. Clearing it
        /// makes RunTests fall back to comparing only the response code.
        /// </summary>
        private void actSetValidatorForTests()
        {
            if (lvTests.SelectedItems.Count < 1) return;

            string sFlagVal = (lvTests.SelectedItems[0].Tag as Fiddler.Session).oFlags["api-validator"] ?? String.Empty;

            // User is choosing a validator to apply
            string sValidator = Fiddler.frmPrompt.GetUserString("Set Validator", "Enter validation expression for response body. Syntax:\n{CODE}\tMatch status code\n{BODY}\tMatch status & body\nREGEX:\tRegular Expression on body\nEXACT:\tCase-sensitive body\nNOT:\tBody does not contain", sFlagVal, true);
            if (null == sValidator) return;

            // common case
            lvTests.BeginUpdate();
            foreach (ListViewItem oItem in lvTests.SelectedItems)
            {
                Fiddler.Session oS = oItem.Tag as Fiddler.Session;
                if (sValidator.Length > 0)
                {
                    oS.oFlags["api-validator"] = sValidator;
                    RefreshTest(oItem);
                }
                else
                {
                    oS.oFlags.Remove("api-validator");
                    RefreshTest(oItem);

                }
            }
            lvTests.EndUpdate();
        }

        /// <summary>
        /// An empty name removes ui-group, and RefreshTest then takes the rows out of their group.
        /// A new name creates the group if it does not exist.
        /// </summary>
        private void actSetGroupForTests()
        {
            if (lvTests.SelectedItems.Count < 1) return;

            string sFlagVal = (lvTests.SelectedItems[0].Tag as Fiddler.Session).oFlags["ui-group"] ?? String.Empty;

            // User is choosing a group to apply
            string sGroupName = Fiddler.frmPrompt.GetUserString("Name Test Group", "Name this Group of Tests:", sFlagVal, true);
            if (null == sGroupName) return;

            // common case
            lvTests.BeginUpdate();
            foreach (ListViewItem oItem in lvTests.SelectedItems)
            {
                Fiddler.Session oS = oItem.Tag as Fiddler.Session;
                if (sGroupName.Length > 0)
                {
                    oS.oFlags["ui-group"] = sGroupName;
                    RefreshTest(oItem);

                }
                else
                {
                    oS.oFlags.Remove("ui-group");
                    RefreshTest(oItem);
                }
            }
            lvTests.EndUpdate();
        }

        /// <summary>
        /// KeyData must match exactly, so the plain letters count but Ctrl or Shift combinations
        /// with them do not, apart from Ctrl+A. R, M, V and G are only swallowed here so the
        /// ListView does not handle them; they act in lvTests_KeyUp.
        /// </summary>
        private void lvTests_KeyDown(object sender, KeyEventArgs e)
        {
            switch(e.KeyData)
            {
                case Keys.Delete:
                    actHistoryRemoveSelected();
                    e.SuppressKeyPress = e.Handled = true;
                    break;

                case Keys.Space:
                    actToggleEnabled();
                    e.SuppressKeyPress = e.Handled = true;
                    break;

                case Keys.Control | Keys.A:
                    actSelectAllTests();
                    e.SuppressKeyPress = e.Handled = true;
                    break;

                case Keys.R:
                    e.SuppressKeyPress = e.Handled = true;
                    break;
                case Keys.M:
                    e.SuppressKeyPress = e.Handled = true;
                    break;
                case Keys.V:
                    e.SuppressKeyPress = e.Handled = true;
                    break;
                case Keys.G:
                    e.SuppressKeyPress = e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Letter shortcuts act on key release. The plus and minus keys from both the main keyboard
        /// and the numeric keypad move a single selected test.
        /// </summary>
        private void lvTests_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.KeyData)
            {
                case Keys.R:
                    actRunSelected();
                    e.SuppressKeyPress = e.Handled = true;
                    break;
                case Keys.M:
                    actCommentOnTests();
                    e.SuppressKeyPress = e.Handled = true;
                    break;
                case Keys.V:
                    actSetValidatorForTests();
                    e.SuppressKeyPress = e.Handled = true;
                    break;
                case Keys.G:
                    actSetGroupForTests();
                    e.SuppressKeyPress = e.Handled = true;
                    break;

                case Keys.Subtract:
                case Keys.OemMinus:
                    actDemoteSelectedTest();
                    e.SuppressKeyPress = e.Handled = true;
                    break;

                case Keys.Add:
                case Keys.Oemplus:
                    actPromoteSelectedTest();
                    e.SuppressKeyPress = e.Handled = true;
                    break;

                case Keys.D:
                    actCloneSelectedTests();
                    e.SuppressKeyPress = e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Removing the rows removes their baseline sessions with them, because each session lives
        /// only in its row's Tag.
        /// </summary>
        private void actHistoryRemoveSelected()
        {
            foreach (ListViewItem oLVI in lvTests.SelectedItems)
            {
                oLVI.Remove();
            }

            // After removal, the focused row is selected again so keyboard actions keep a target.
            if (lvTests.FocusedItem != null)
                lvTests.FocusedItem.Selected = true;

            if (0 == lvTests.Items.Count)
            {
                btnRun.Enabled = false;
            }
        }

        /// <summary>
        /// Flips api-testdisabled on each selected test. The flag's value ("ui") does not matter,
        /// since only its presence is checked by RunTests and RefreshTest.
        /// </summary>
        private void actToggleEnabled()
        {
            lvTests.BeginUpdate();
            foreach (ListViewItem oLVI in lvTests.SelectedItems)
            {
                Fiddler.Session oS = oLVI.Tag as Fiddler.Session;
                if (oS.oFlags.ContainsKey("api-testdisabled"))
                {
                    oS.oFlags.Remove("api-testdisabled");
                }
                else
                {
                    oS.oFlags["api-testdisabled"] = "ui";
                }

                RefreshTest(oLVI);
            }
            lvTests.EndUpdate();
        }

        private void actSelectAllTests()
        {
            lvTests.BeginUpdate();
            foreach (ListViewItem oLVI in lvTests.Items)
            {
                oLVI.Selected = true;
            }
            lvTests.EndUpdate();
        }
 
        private void miSetComment_Click(object sender, EventArgs e)
        {
            Fiddler.FiddlerApplication.oTelemetry.TrackFeature("APITest", "SetComment", null);
            actCommentOnTests();
        }

        private void miSetValidator_Click(object sender, EventArgs e)
        {
            Fiddler.FiddlerApplication.oTelemetry.TrackFeature("APITest", "SetValidator", null);
            actSetValidatorForTests();
        }

        private void miSetGroup_Click(object sender, EventArgs e)
        {
            Fiddler.FiddlerApplication.oTelemetry.TrackFeature("APITest", "SetGroup", null);
            actSetGroupForTests();
        }

        /// <summary>
        /// Menu items are enabled to match the current selection. Inspect, Promote and Demote need
        /// exactly one selected row, and the save and rerun items need at least one row in the
        /// list.
        /// </summary>
        private void mnuContext_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            miRunFailedTests.Enabled = miSaveTestList.Enabled = (lvTests.Items.Count > 0);
            miClone.Enabled = miSaveSelected.Enabled = miRunThisTest.Enabled = miSetComment.Enabled = miSetValidator.Enabled = miSetGroup.Enabled = (lvTests.SelectedItems.Count > 0);
            miExamineTest.Enabled = miPromote.Enabled = miDemote.Enabled = (1 == lvTests.SelectedItems.Count);

        }
        #endregion

        private void miRunThisTest_Click(object sender, EventArgs e)
        {
            Fiddler.FiddlerApplication.oTelemetry.TrackFeature("APITest", "RunSelectedTests", null);
            actRunSelected();
        }

        /// <summary>
        /// Runs the selected rows in ListView selection order.
        /// </summary>
        private void actRunSelected()
        {
            List<ListViewItem> listTests = new List<ListViewItem>();
            foreach (ListViewItem oLVI in lvTests.SelectedItems)
            {
                listTests.Add(oLVI);
            }
            if (listTests.Count < 1) return;
            RunTests(listTests);
        }

        /// <summary>
        /// Chooses rows by the text shown in the Last Run column, so only tests whose latest result
        /// reads exactly "FAIL" are rerun.
        /// </summary>
        private void miRunFailedTests_Click(object sender, EventArgs e)
        {
            Fiddler.FiddlerApplication.oTelemetry.TrackFeature("APITest", "RerunFailedTests", null);
            List<ListViewItem> listTests = new List<ListViewItem>();
            foreach (ListViewItem oLVI in lvTests.Items)
            {
                Fiddler.FiddlerApplication.UI.SetStatusText(oLVI.SubItems[0].Text);

                if (oLVI.SubItems[0].Text == "FAIL")
                {
                    listTests.Add(oLVI);
                }
            }

            if (listTests.Count < 1)
            {
                Fiddler.FiddlerApplication.UI.SetStatusText("No failed tests to re-run.");
                return;
            }

            RunTests(listTests);
        }

        /// <summary>
        /// Opens an inspector window for each selected baseline; the menu enables this only when
        /// one row is selected.
        /// </summary>
        private void miExamineTest_Click(object sender, EventArgs e)
        {
            Fiddler.FiddlerApplication.oTelemetry.TrackFeature("APITest", "Inspect baseline", null);
            foreach (ListViewItem oLVI in lvTests.SelectedItems)
            {
                Fiddler.Session oSess = oLVI.Tag as Fiddler.Session;
                oSess.actInspectInNewWindow();
            }
        }

        #region Promote/Demote/Clone

        private void miPromote_Click(object sender, EventArgs e)
        {
            Fiddler.FiddlerApplication.oTelemetry.TrackFeature("APITest", "Promote", null);
            actPromoteSelectedTest();
        }

        private void miDemote_Click(object sender, EventArgs e)
        {
            Fiddler.FiddlerApplication.oTelemetry.TrackFeature("APITest", "Demote", null);
            actDemoteSelectedTest();
        }

        /// <summary>
        /// Moves one row by iOffset (-1 for up, +1 for down). Ungrouped rows move within the whole
        /// list and stop at either end; grouped rows move within their own group, and an offset
        /// past the group's ends is clamped.
        /// </summary>
        private void _ReorderItem(ListViewItem lviToMove, int iOffset)
        {
            try
            {
                // Grouped/Ungrouped Items are sorted separately
                ListViewGroup grp = lviToMove.Group;

                if (null == grp)
                {
                    // For example, an ungrouped row at index 3 with offset -1 is reinserted at
                    // index 2, and a row at index 0 with offset -1 stays where it is.
                    int iToIndex = (lviToMove.Index + iOffset);
                    if (iToIndex < 0 || iToIndex >= lvTests.Items.Count) return;
                    lviToMove.Remove();
                    lvTests.Items.Insert(iToIndex, lviToMove);
                    lviToMove.Focused = true;
                    lviToMove.EnsureVisible();
                    return;
                }

                // move within group
                lvTests.BeginUpdate();
                // For example, a group holding A, B, C with A demoted (+1) gives index 1 and the
                // new order B, A, C. Promoting A is clamped to index 0, which leaves the order
                // unchanged.
                int iGroupToIndex = (grp.Items.IndexOf(lviToMove) + iOffset);
                if (iGroupToIndex < 0) iGroupToIndex = 0;
                if (iGroupToIndex >= grp.Items.Count) iGroupToIndex = grp.Items.Count - 1;

                List<ListViewItem> lstItems = new List<ListViewItem>();
                foreach (ListViewItem oLVI in grp.Items) lstItems.Add(oLVI);

                lstItems.Remove(lviToMove);
                lstItems.Insert(iGroupToIndex, lviToMove);

                // Each row is removed and re-added at the end of the whole list in the new order,
                // so the group displays in that order. RefreshTest then puts each row back in its
                // group using the ui-group flag.
                foreach (ListViewItem oLVI in lstItems)
                {
                    lvTests.Items.Remove(oLVI);
                    lvTests.Items.Add(oLVI);
                    RefreshTest(oLVI);
                }

                lvTests.EndUpdate();
                lviToMove.Focused= true;
                lviToMove.EnsureVisible();
            }
            catch (Exception eX)
            {
                Fiddler.FiddlerApplication.ReportException(eX, "Reordering Failed");
            }
        }

        private void actPromoteSelectedTest()
        {
            if (lvTests.SelectedItems.Count != 1) return;
            _ReorderItem(lvTests.SelectedItems[0], -1);
        }

        private void actDemoteSelectedTest()
        {
            if (lvTests.SelectedItems.Count != 1) return;
            _ReorderItem(lvTests.SelectedItems[0], +1);
        }

        private void miClone_Click(object sender, EventArgs e)
        {
            Fiddler.FiddlerApplication.oTelemetry.TrackFeature("APITest", "Clone", null);
            actCloneSelectedTests();
        }

        /// <summary>
        /// Passes the selected baselines to AddTests, which builds a new Session for each, so every
        /// clone gets its own Tag object and keeps its group.
        /// </summary>
        private void actCloneSelectedTests()
        {
            var lviCol = lvTests.SelectedItems;
            if (lviCol.Count < 1) return;

            Fiddler.Session[] oSessions = new Fiddler.Session[lviCol.Count];
            for (int i = 0; i < lviCol.Count; i++)
            {
                oSessions[i] = (Fiddler.Session)lviCol[i].Tag;
            }

            AddTests(oSessions, null);
        }

        #endregion

        private System.IO.Stream SetDocStream(string resourceName)
        {
            // Returns the named resource embedded in this assembly; GetManifestResourceStream
            // returns null when no resource has that name.
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
        }

        //General Dispose method
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released, and only when disposing is true.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the context menu, toolbar and list, and wires up their event handlers. The column
        /// order here fixes the SubItems indices used by AddTests and RefreshTest, and AllowDrop is
        /// what lets the DragOver and DragDrop handlers receive sessions.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mnuContext = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miRunThisTest = new System.Windows.Forms.ToolStripMenuItem();
            this.miRunFailedTests = new System.Windows.Forms.ToolStripMenuItem();
            this.miSetComment = new System.Windows.Forms.ToolStripMenuItem();
            this.miSetValidator = new System.Windows.Forms.ToolStripMenuItem();
            this.miSetGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.miExamineTest = new System.Windows.Forms.ToolStripMenuItem();
            this.miPromote = new System.Windows.Forms.ToolStripMenuItem();
            this.miDemote = new System.Windows.Forms.ToolStripMenuItem();
            this.miClone = new System.Windows.Forms.ToolStripMenuItem();
            this.miSaveTestList = new System.Windows.Forms.ToolStripMenuItem();
            this.miSaveAll = new System.Windows.Forms.ToolStripMenuItem();
            this.miSaveSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.miLoadTestList = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnRun = new System.Windows.Forms.Button();
            this.lvTests = new Fiddler.DoubleBufferedListView();
            this.colLastResult = new System.Windows.Forms.ColumnHeader();
            this.colMethod = new System.Windows.Forms.ColumnHeader();
            this.colURL = new System.Windows.Forms.ColumnHeader();
            this.colResult = new System.Windows.Forms.ColumnHeader();
            this.colValidation = new System.Windows.Forms.ColumnHeader();
            this.colComments = new System.Windows.Forms.ColumnHeader();
            var toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            var toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuContext.SuspendLayout();
            this.pnlTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnuContext
            // 
            this.mnuContext.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miRunThisTest,
            this.miRunFailedTests,
            this.miSetComment,
            this.miSetValidator,
            this.miSetGroup,
            toolStripMenuItem2,
            this.miExamineTest,
            this.miPromote,
            this.miDemote,
            this.miClone,
            toolStripMenuItem1,
            this.miSaveTestList,
            this.miLoadTestList});
            this.mnuContext.Name = "mnuContext";
            this.mnuContext.Size = new System.Drawing.Size(173, 258);
            this.mnuContext.Opening += new System.ComponentModel.CancelEventHandler(this.mnuContext_Opening);
            // 
            // miRunThisTest
            // 
            this.miRunThisTest.Name = "miRunThisTest";
            this.miRunThisTest.Size = new System.Drawing.Size(172, 22);
            this.miRunThisTest.Text = "&Run Selected Tests";
            this.miRunThisTest.Click += new System.EventHandler(this.miRunThisTest_Click);
            // 
            // miRunFailedTests
            // 
            this.miRunFailedTests.Name = "miRunFailedTests";
            this.miRunFailedTests.Size = new System.Drawing.Size(172, 22);
            this.miRunFailedTests.Text = "Rerun &Failed Tests";
            this.miRunFailedTests.Click += new System.EventHandler(this.miRunFailedTests_Click);
            // 
            // miSetComment
            // 
            this.miSetComment.Name = "miSetComment";
            this.miSetComment.Size = new System.Drawing.Size(172, 22);
            this.miSetComment.Text = "Set &Comment...";
            this.miSetComment.Click += new System.EventHandler(this.miSetComment_Click);
            // 
            // miSetValidator
            // 
            this.miSetValidator.Name = "miSetValidator";
            this.miSetValidator.Size = new System.Drawing.Size(172, 22);
            this.miSetValidator.Text = "Set &Validator...";
            this.miSetValidator.Click += new System.EventHandler(this.miSetValidator_Click);
            // 
            // miSetGroup
            // 
            this.miSetGroup.Name = "miSetGroup";
            this.miSetGroup.Size = new System.Drawing.Size(172, 22);
            this.miSetGroup.Text = "Set &Group...";
            this.miSetGroup.Click += new System.EventHandler(this.miSetGroup_Click);
            // 
            // toolStripMenuItem2
            // 
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            toolStripMenuItem2.Size = new System.Drawing.Size(169, 6);
            // 
            // miExamineTest
            // 
            this.miExamineTest.Name = "miExamineTest";
            this.miExamineTest.Size = new System.Drawing.Size(172, 22);
            this.miExamineTest.Text = "Inspect &baseline...";
            this.miExamineTest.Click += new System.EventHandler(this.miExamineTest_Click);
            // 
            // miPromote
            // 
            this.miPromote.Name = "miPromote";
            this.miPromote.Size = new System.Drawing.Size(172, 22);
            this.miPromote.Text = "Promote";
            this.miPromote.Click += new System.EventHandler(this.miPromote_Click);
            // 
            // miDemote
            // 
            this.miDemote.Name = "miDemote";
            this.miDemote.Size = new System.Drawing.Size(172, 22);
            this.miDemote.Text = "Demote";
            this.miDemote.Click += new System.EventHandler(this.miDemote_Click);
            // 
            // miClone
            // 
            this.miClone.Name = "miClone";
            this.miClone.Size = new System.Drawing.Size(172, 22);
            this.miClone.Text = "Clone";
            this.miClone.Click += new System.EventHandler(this.miClone_Click);
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            toolStripMenuItem1.Size = new System.Drawing.Size(169, 6);
            // 
            // miSaveTestList
            // 
            this.miSaveTestList.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miSaveAll,
            this.miSaveSelected});
            this.miSaveTestList.Name = "miSaveTestList";
            this.miSaveTestList.Size = new System.Drawing.Size(172, 22);
            this.miSaveTestList.Text = "&Save Test List";
            // 
            // miSaveAll
            // 
            this.miSaveAll.Name = "miSaveAll";
            this.miSaveAll.Size = new System.Drawing.Size(148, 22);
            this.miSaveAll.Text = "&All Tests";
            this.miSaveAll.Click += new System.EventHandler(this.miSaveAll_Click);
            // 
            // miSaveSelected
            // 
            this.miSaveSelected.Name = "miSaveSelected";
            this.miSaveSelected.Size = new System.Drawing.Size(148, 22);
            this.miSaveSelected.Text = "&Selected Tests";
            this.miSaveSelected.Click += new System.EventHandler(this.miSaveSelected_Click);
            // 
            // miLoadTestList
            // 
            this.miLoadTestList.Name = "miLoadTestList";
            this.miLoadTestList.Size = new System.Drawing.Size(172, 22);
            this.miLoadTestList.Text = "&Load Test List";
            this.miLoadTestList.Click += new System.EventHandler(this.miLoadTestList_Click);
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.lblStatus);
            this.pnlTop.Controls.Add(this.btnRun);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(539, 39);
            this.pnlTop.TabIndex = 1;
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(134, 13);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(37, 13);
            this.lblStatus.TabIndex = 1;
            this.lblStatus.Text = "Idle...";
            // 
            // btnRun
            // 
            this.btnRun.Enabled = false;
            this.btnRun.Location = new System.Drawing.Point(3, 3);
            this.btnRun.Name = "btnRun";
            this.btnRun.Size = new System.Drawing.Size(125, 33);
            this.btnRun.TabIndex = 0;
            this.btnRun.Text = "Run All Tests";
            this.btnRun.UseVisualStyleBackColor = true;
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            // 
            // lvTests
            // 
            this.lvTests.AllowColumnReorder = true;
            this.lvTests.AllowDrop = true;
            this.lvTests.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lvTests.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colLastResult,
            this.colMethod,
            this.colURL,
            this.colResult,
            this.colValidation,
            this.colComments});
            this.lvTests.ContextMenuStrip = this.mnuContext;
            this.lvTests.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvTests.EmptyText = "No API Tests";
            this.lvTests.FullRowSelect = true;
            this.lvTests.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvTests.Location = new System.Drawing.Point(0, 39);
            this.lvTests.Name = "lvTests";
            this.lvTests.Size = new System.Drawing.Size(539, 258);
            this.lvTests.TabIndex = 0;
            this.lvTests.UseCompatibleStateImageBehavior = false;
            this.lvTests.View = System.Windows.Forms.View.Details;
            this.lvTests.DragDrop += new System.Windows.Forms.DragEventHandler(this.lvTests_DragDrop);
            this.lvTests.DragOver += new System.Windows.Forms.DragEventHandler(this.lvTests_DragOver);
            this.lvTests.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvTests_KeyDown);
            this.lvTests.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lvTests_KeyUp);
            // 
            // colLastResult
            // 
            this.colLastResult.Text = "Last Run";
            // 
            // colMethod
            // 
            this.colMethod.Text = "Method";
            this.colMethod.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // colURL
            // 
            this.colURL.Text = "URL";
            this.colURL.Width = 140;
            // 
            // colResult
            // 
            this.colResult.Text = "Code";
            this.colResult.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // colValidation
            // 
            this.colValidation.Text = "Validator";
            this.colValidation.Width = 140;
            // 
            // colComments
            // 
            this.colComments.Text = "Notes";
            this.colComments.Width = 140;
            // 
            // APITestUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lvTests);
            this.Controls.Add(this.pnlTop);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.Name = "APITestUI";
            this.Size = new System.Drawing.Size(539, 297);
            this.mnuContext.ResumeLayout(false);
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            this.ResumeLayout(false);
        }

    }
}
