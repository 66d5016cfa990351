/*
 * Binds a panel of checkboxes, text boxes, numeric spinners and drop-downs to the shared
 * SimpleFilter.oFilters object. Each edit is written straight into that object and sets its
 * _bFilterListIsDirty flag. Most handlers follow one path: record a telemetry feature, copy the
 * control's state into the matching filter field, enable or disable any companion input, then set
 * the dirty flag. actUpdateUIFromFilters runs the other way, pushing the filter fields back into
 * the controls. Because those assignments fire the same handlers, it clears the dirty flag only as
 * its final step. The Actions menu runs the filters over all sessions the UI holds, loads or saves
 * filtersets, and adds a reload entry for each new file path.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Fiddler;
using System.IO;

namespace SimpleFilter
{
    /// <summary>
    /// This is the primary UI for FiddlerFilters.
    /// </summary>
    public class FiltersEditor : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Starts false and is set by txtHostList_TextChanged; txtHostList_Leave reparses the host
        /// list only while this is true.
        /// </summary>
        private bool _bHostTextBoxDirty = false;
        /// <summary>
        /// Container for designer-created components such as mnuActions; it is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel pnlInfoBar;
        private System.Windows.Forms.LinkLabel lblFiddlerEverywhereBanner;
        private System.Windows.Forms.GroupBox gbResponseSize;
        private System.Windows.Forms.CheckBox cbHideLargerThan;
        private System.Windows.Forms.CheckBox cbHideSmallerThan;
        private System.Windows.Forms.NumericUpDown txtMaxSize;
        private System.Windows.Forms.NumericUpDown txtMinSize;
        private System.Windows.Forms.GroupBox gbResponseCode;
        private System.Windows.Forms.CheckBox cbHideRedirects;
        private System.Windows.Forms.CheckBox cbHide304;
        private System.Windows.Forms.GroupBox gbBreakpoints;
        private System.Windows.Forms.CheckBox cbBreakQueryString;
        private System.Windows.Forms.CheckBox cbBreakPost;
        private System.Windows.Forms.GroupBox gbRequestHeaders;
        private System.Windows.Forms.CheckBox cbSetRequestHeader;
        private System.Windows.Forms.TextBox txtDeleteRequestHeader;
        private System.Windows.Forms.CheckBox cbDeleteRequestHeader;
        private System.Windows.Forms.TextBox txtFlagRequestHeader;
        private System.Windows.Forms.CheckBox cbFlagRequestHeader;
        private System.Windows.Forms.GroupBox gbHosts;
        private System.Windows.Forms.TextBox txtSetRequestHeaderValue;
        private System.Windows.Forms.TextBox txtSetRequestHeader;
        private System.Windows.Forms.GroupBox gbResponseHeaders;
        private System.Windows.Forms.TextBox txtSetResponseHeaderValue;
        private System.Windows.Forms.TextBox txtSetResponseHeader;
        private System.Windows.Forms.CheckBox cbSetResponseHeader;
        private System.Windows.Forms.TextBox txtDeleteResponseHeader;
        private System.Windows.Forms.CheckBox cbDeleteResponseHeader;
        private System.Windows.Forms.TextBox txtFlagResponseHeader;
        private System.Windows.Forms.CheckBox cbFlagResponseHeader;
        private System.Windows.Forms.Label lblIntro;
        private System.Windows.Forms.CheckBox cbHide401;
        private System.Windows.Forms.CheckBox cbBreakContentType;
        private System.Windows.Forms.TextBox txtBreakContentType;
        private System.Windows.Forms.CheckBox cbHideSuccess;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtHostList;
        private System.Windows.Forms.CheckBox cbFlagSetCookie;
        private System.Windows.Forms.ComboBox cbxHostAction;
        private System.Windows.Forms.CheckBox cbEnable;
        private System.Windows.Forms.ComboBox cbxResponseType;
        private System.Windows.Forms.CheckBox cbBlockCSS;
        private System.Windows.Forms.CheckBox cbBlockImages;
        private System.Windows.Forms.CheckBox cbBlockScript;
        private System.Windows.Forms.CheckBox cbBlockFlash;
        private System.Windows.Forms.GroupBox gbProcess;
        private System.Windows.Forms.CheckBox cbHideNonIE;
        private System.Windows.Forms.CheckBox cbHideSvcHostTraffic;
        private System.Windows.Forms.CheckBox cbProcessFilter;
        private System.Windows.Forms.ComboBox cbxProcessID;
        private System.Windows.Forms.ComboBox cbxShowOnlyZone;
        private System.Windows.Forms.TextBox txtURLContains;
        private System.Windows.Forms.CheckBox cbURLContains;
        private System.Windows.Forms.CheckBox cbHeatmap;
        private System.Windows.Forms.CheckBox cbBreakXHR;
        private System.Windows.Forms.Button btnActions;
        private System.Windows.Forms.ContextMenuStrip mnuActions;
        private System.Windows.Forms.ToolStripMenuItem tsmiLoad;
        private System.Windows.Forms.ToolStripMenuItem tsmiSave;
        private System.Windows.Forms.ToolStripSeparator tsmiSplit2;
        private System.Windows.Forms.ToolStripMenuItem tsmiHelp;
        private System.Windows.Forms.ToolStripMenuItem miRunFiltersNow;
        private System.Windows.Forms.ToolStripSeparator tsmiSplit1;
        private System.Windows.Forms.Label lblUnsaved;
        private System.Windows.Forms.CheckBox cbHideNon2xx;
        private System.Windows.Forms.TextBox txtURLNotContains;
        private System.Windows.Forms.CheckBox cbURLNotContains;
        /// <summary>
        /// Paths that already have a "Reload" entry in mnuActions, added by Load or Save.
        /// List.Contains uses exact, case-sensitive string equality, so the same file spelled
        /// differently gets a second entry.
        /// </summary>
        List<String> slMRU = new List<String>();

        /// <summary>
        /// Constructor for the FiltersEditor window.
        /// </summary>
        public FiltersEditor()
        {
            // Must run before SetCueText, because the URL text boxes are created there.
            InitializeComponent();

            // Both URL boxes get the same hint about the accepted syntax: space-separated parts,
            // optionally prefixed with REGEX: or EXACT:.
            Utilities.SetCueText(txtURLContains, "Partial URLs, split by spaces. (Accepts REGEX: or EXACT: )");
            Utilities.SetCueText(txtURLNotContains, "Partial URLs, split by spaces. (Accepts REGEX: or EXACT: )");
        }

        private void miRunFiltersNow_Click(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.Actions", "Run");
            // Passes every session the UI currently holds to RunFiltersNow, so the current
            // filterset is applied to traffic that was already captured.
            SimpleFilter.RunFiltersNow(FiddlerApplication.UI.GetAllSessions());
        }

        private void cbProcessFilter_CheckedChanged(object sender, EventArgs e)
        {
            // The telemetry call sends the feature area, name and the new checked state as "True"
            // or "False" before the filter changes; most checkbox handlers below follow this
            // order.
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.ByProcess", cbProcessFilter.Checked.ToString());
            // The PID filter counts as on only when the box is checked and an entry is selected.
            // Checking the box with nothing picked leaves it off until
            // cbxProcessID_SelectionChangeCommitted runs.
            SimpleFilter.oFilters.bShowOnlyPID = (cbProcessFilter.Checked && (cbxProcessID.SelectedIndex >= 0));
            // The process drop-down follows the checkbox, so a process can be picked only while
            // this filter is requested.
            cbxProcessID.Enabled = cbProcessFilter.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbHideSvcHostTraffic_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.HideServiceTraffic", cbHideSvcHostTraffic.Checked.ToString());
            SimpleFilter.oFilters.bHideSvcHost = cbHideSvcHostTraffic.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbHideNonIE_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.ShowOnlyIETraffic", cbHideNonIE.Checked.ToString());
            // The field states the effect as hiding non-IE traffic, while the box's label says
            // "Show only"; both describe the same checked state.
            SimpleFilter.oFilters.bHideNonIE = cbHideNonIE.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbBreakPost_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("Breakpoints", "Filters.BreakOnPost", cbBreakPost.Checked.ToString());
            SimpleFilter.oFilters.bBreakPost = cbBreakPost.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbBreakXHR_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("Breakpoints", "Filters.BreakOnXmlRequests", cbBreakXHR.Checked.ToString());
            SimpleFilter.oFilters.bBreakXHR = cbBreakXHR.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbBreakQueryString_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("Breakpoints", "Filters.BreakOnQueryStringRequests", cbBreakQueryString.Checked.ToString());
            SimpleFilter.oFilters.bBreakQueryString = cbBreakQueryString.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbHideRedirects_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.HideRedirects", cbHideRedirects.Checked.ToString());
            SimpleFilter.oFilters.bHideRedirects = cbHideRedirects.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbHideSuccess_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.HideSuccess", cbHideSuccess.Checked.ToString());
            SimpleFilter.oFilters.bHideSuccess = cbHideSuccess.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbHideNon2xx_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.HideNon2xx", cbHideNon2xx.Checked.ToString());
            // bHideNon2xx and bHideSuccess are independent fields. This handler does not clear the
            // other one, so both can be checked at once.
            SimpleFilter.oFilters.bHideNon2xx = cbHideNon2xx.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }


        private void cbHide304_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.Hide304", cbHide304.Checked.ToString());
            SimpleFilter.oFilters.bHide304 = cbHide304.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbHide401_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.Hide401", cbHide401.Checked.ToString());
            // The box's label names both 401 and 407, but this single flag, bHide401, carries the
            // choice.
            SimpleFilter.oFilters.bHide401 = cbHide401.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbBlockScript_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.BlockScripts", cbBlockScript.Checked.ToString());
            SimpleFilter.oFilters.bBlockScript = cbBlockScript.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbBlockImages_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.BlockImages", cbBlockImages.Checked.ToString());
            SimpleFilter.oFilters.bBlockImages = cbBlockImages.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbBlockFlash_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.BlockFlash", cbBlockFlash.Checked.ToString());
            SimpleFilter.oFilters.bBlockFlash = cbBlockFlash.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbBlockCSS_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.BlockCSS", cbBlockCSS.Checked.ToString());
            SimpleFilter.oFilters.bBlockCSS = cbBlockCSS.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbHideSmallerThan_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.HideSmallerThan", cbHideSmallerThan.Checked.ToString());
            // One chained assignment sets bUseMinSize and enables the spinner from the same
            // checked state.
            txtMinSize.Enabled = SimpleFilter.oFilters.bUseMinSize = cbHideSmallerThan.Checked;
            // The threshold is stored in bytes, with one KB in the spinner counted as 1000 bytes.
            // It is copied again here so iMinSize matches the spinner whenever the checkbox
            // changes.
            SimpleFilter.oFilters.iMinSize = ((int)txtMinSize.Value * 1000);
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void txtMinSize_ValueChanged(object sender, EventArgs e)
        {
            // The (int) cast truncates the decimal before multiplying; the spinner shows whole
            // numbers, so 200 becomes 200000. Its range of 1 to 999999 gives at most 999,999,000,
            // which fits in an int.
            SimpleFilter.oFilters.iMinSize = (int)txtMinSize.Value * 1000;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbHideLargerThan_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.HideLargerThan", cbHideLargerThan.Checked.ToString());
            // Same pattern as the minimum: the designer's default of 200 KB becomes an iMaxSize of
            // 200000.
            txtMaxSize.Enabled = SimpleFilter.oFilters.bUseMaxSize = cbHideLargerThan.Checked;
            SimpleFilter.oFilters.iMaxSize = ((int)txtMaxSize.Value * 1000);
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void txtMaxSize_ValueChanged(object sender, EventArgs e)
        {
            SimpleFilter.oFilters.iMaxSize = (int)txtMaxSize.Value * 1000;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }


        private void cbBreakContentType_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("Breakpoints", "Filters.BreakOnContentType", cbBreakContentType.Checked.ToString());
            // The content-type box is editable only while this breakpoint is on. Its text is kept
            // either way.
            txtBreakContentType.Enabled = SimpleFilter.oFilters.bBreakContentType = cbBreakContentType.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void txtBreakContentType_TextChanged(object sender, EventArgs e)
        {
            // Trimmed so surrounding spaces don't become part of the stored Content-Type. The box
            // itself keeps exactly what was typed.
            SimpleFilter.oFilters.sBreakContentType = txtBreakContentType.Text.Trim();
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbFlagResponseHeader_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.FlagResponseHeader", cbFlagResponseHeader.Checked.ToString());
            txtFlagResponseHeader.Enabled = SimpleFilter.oFilters.bFlagResponseHeader = cbFlagResponseHeader.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbFlagRequestHeader_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.FlagRequestHeader", cbFlagRequestHeader.Checked.ToString());
            txtFlagRequestHeader.Enabled = SimpleFilter.oFilters.bFlagRequestHeader = cbFlagRequestHeader.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbDeleteRequestHeader_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("ModifyTraffic", "Filters.DeleteRequestHeader", cbDeleteRequestHeader.Checked.ToString());
            txtDeleteRequestHeader.Enabled = SimpleFilter.oFilters.bDeleteRequestHeader = cbDeleteRequestHeader.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbDeleteResponseHeader_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("ModifyTraffic", "Filters.DeleteResponseHeader", cbDeleteResponseHeader.Checked.ToString());
            txtDeleteResponseHeader.Enabled = SimpleFilter.oFilters.bDeleteResponseHeader = cbDeleteResponseHeader.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void txtFlagRequestHeader_TextChanged(object sender, EventArgs e)
        {
            // The raw text goes to AssignFlagRequestHeadersList on every keystroke.
            // actUpdateUIFromFilters later reads it back through GetFlagRequestHeadersList, so a
            // reload shows that method's output rather than the typed text.
            SimpleFilter.oFilters.AssignFlagRequestHeadersList(txtFlagRequestHeader.Text);
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void txtFlagResponseHeader_TextChanged(object sender, EventArgs e)
        {
            SimpleFilter.oFilters.AssignFlagResponseHeadersList(txtFlagResponseHeader.Text);
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void txtDeleteRequestHeader_TextChanged(object sender, EventArgs e)
        {
            SimpleFilter.oFilters.AssignDeleteRequestHeadersList(txtDeleteRequestHeader.Text);
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void txtDeleteResponseHeader_TextChanged(object sender, EventArgs e)
        {
            SimpleFilter.oFilters.AssignDeleteResponseHeadersList(txtDeleteResponseHeader.Text);
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbSetRequestHeader_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("ModifyTraffic", "Filters.SetRequestHeader", cbSetRequestHeader.Checked.ToString());
            // The name and value boxes are enabled together because they edit one set-header rule.
            txtSetRequestHeader.Enabled = txtSetRequestHeaderValue.Enabled = SimpleFilter.oFilters.bSetRequestHeader = cbSetRequestHeader.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbSetResponseHeader_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("ModifyTraffic", "Filters.SetResponseHeader", cbSetResponseHeader.Checked.ToString());
            txtSetResponseHeader.Enabled = txtSetResponseHeaderValue.Enabled = SimpleFilter.oFilters.bSetResponseHeader = cbSetResponseHeader.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbRequestURLFilter_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.ShowIfURLContains", cbURLContains.Checked.ToString());
            SimpleFilter.oFilters.bShowOnlyIfURLContains = cbURLContains.Checked;
            txtURLContains.Enabled = cbURLContains.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void txtRequestURLFilter_TextChanged(object sender, EventArgs e)
        {
            // Each edit replaces the whole show-only list from the current text. As the cue text
            // says, entries are split by spaces and may carry a REGEX: or EXACT: prefix.
            SimpleFilter.oFilters.AssignURLShowOnlyList(txtURLContains.Text);
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbRequestURLHide_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.HideIfURLContains", cbURLNotContains.Checked.ToString());
            SimpleFilter.oFilters.bHideIfURLContains = cbURLNotContains.Checked;
            txtURLNotContains.Enabled = cbURLNotContains.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void txtRequestURLFilterHide_TextChanged(object sender, EventArgs e)
        {
            // The hide list is handled the same way, from its own box.
            SimpleFilter.oFilters.AssignURLHideList(txtURLNotContains.Text);
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void txtSetRequestHeader_TextChanged(object sender, EventArgs e)
        {
            // Trimming on every change removes a typed trailing space at once. Writing Text inside
            // TextChanged can raise TextChanged again, but that nested call sees text that is
            // already trimmed, with no colon, so it only stores the name.
            txtSetRequestHeader.Text = txtSetRequestHeader.Text.Trim();
            // Entering "X-Test: 1" splits it: the part TrimAfter keeps, "X-Test", stays here as
            // the name, and the part TrimBefore keeps, "1", moves to the value box. Focus then
            // jumps to the value box.
            if (txtSetRequestHeader.Text.Contains(":"))
            {
                // Helper for entering Header:Value format
                string sHeaderLine = txtSetRequestHeader.Text;
                string sName = Utilities.TrimAfter(sHeaderLine, ':').Trim();
                string sValue = Utilities.TrimBefore(sHeaderLine, ':').Trim();

                // An empty part after the colon, as in "X-Test:", leaves the existing value box
                // text untouched instead of blanking it.
                if (sValue.Length > 0)
                {
                    txtSetRequestHeaderValue.Text = sValue;
                }
                txtSetRequestHeader.Text = sName;
                txtSetRequestHeaderValue.Focus();
            }
            // Runs on every pass, so the stored name is the box's text after trimming and any
            // split.
            SimpleFilter.oFilters.sSetRequestHeader = txtSetRequestHeader.Text;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void txtSetRequestHeaderValue_TextChanged(object sender, EventArgs e)
        {
            // Only leading spaces are removed. Inner and trailing spaces in the value are kept.
            txtSetRequestHeaderValue.Text = txtSetRequestHeaderValue.Text.TrimStart();
            SimpleFilter.oFilters.sSetRequestHeaderValue = txtSetRequestHeaderValue.Text;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void txtSetResponseHeader_TextChanged(object sender, EventArgs e)
        {
            txtSetResponseHeader.Text = txtSetResponseHeader.Text.Trim();
            // Same Header:Value split as on the request side, applied to the response header
            // boxes.
            if (txtSetResponseHeader.Text.Contains(":"))
            {
                // Helper for entering Header:Value format
                string sHeaderLine = txtSetResponseHeader.Text;
                string sName = Utilities.TrimAfter(sHeaderLine, ':').Trim();
                string sValue = Utilities.TrimBefore(sHeaderLine, ':').Trim();

                if (sValue.Length > 0)
                {
                    txtSetResponseHeaderValue.Text = sValue;
                }
                txtSetResponseHeader.Text = sName;
                txtSetResponseHeaderValue.Focus();
            }
            SimpleFilter.oFilters.sSetResponseHeader = txtSetResponseHeader.Text;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void txtSetResponseHeaderValue_TextChanged(object sender, EventArgs e)
        {
            txtSetResponseHeaderValue.Text = txtSetResponseHeaderValue.Text.TrimStart();
            SimpleFilter.oFilters.sSetResponseHeaderValue = txtSetResponseHeaderValue.Text;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbHeatmap_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.TimeHeatmap", cbHeatmap.Checked.ToString());
            SimpleFilter.oFilters.bHeatMap = cbHeatmap.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        

        private void cbFlagSetCookie_CheckedChanged(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("FilterTraffic", "Filters.FlagResponsesWithCookies", cbFlagSetCookie.Checked.ToString());
            SimpleFilter.oFilters.bFlagSetCookie = cbFlagSetCookie.Checked;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void RecalcHostList()
        {
            // Builds a fresh HostList from the whole text and replaces the previous one in the
            // filters. The box's text itself is not changed.
            SimpleFilter.oFilters.hlHosts = new HostList(txtHostList.Text);
        }

        private void cbxHostAction_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is "- No Host Filter -", so the host list is editable only for Hide, Show
            // only or Flag.
            txtHostList.Enabled = (cbxHostAction.SelectedIndex > 0);
            // The index is cast straight to FilterActions, so the designer's four items must stay
            // in the order of that enum's values. Reordering them changes which action each entry
            // selects.
            SimpleFilter.oFilters.iFilterActions = (FilterActions)cbxHostAction.SelectedIndex;
            // The list is reparsed here too, so switching the action applies the current text even
            // if the box was never left after editing.
            RecalcHostList();
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbxShowOnlyZone_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stored as the raw index in the designer's item order: 0 for no zone filter, 1 for
            // intranet only, 2 for internet only.
            SimpleFilter.oFilters.iShowOnlyZone = cbxShowOnlyZone.SelectedIndex;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbxResponseType_SelectedIndexChanged(object sender, EventArgs e)
        {
            SimpleFilter.oFilters.iResponseType = cbxResponseType.SelectedIndex;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void cbEnable_CheckedChanged(object sender, EventArgs e)
        {
            SimpleFilter.oFilters.Enabled = cbEnable.Checked;
            // The tab's image key switches between "checked" and "unchecked", so the filter state
            // shows on the tab itself.
            SimpleFilter.myTabPage.ImageKey = cbEnable.Checked ? "checked" : "unchecked";
            // All seven group boxes follow the master switch. They start disabled in the designer,
            // so nothing else on the page can be edited until Use Filters is checked.
            gbResponseSize.Enabled = gbHosts.Enabled = gbBreakpoints.Enabled = gbResponseHeaders.Enabled = gbProcess.Enabled = gbResponseCode.Enabled = gbRequestHeaders.Enabled = SimpleFilter.oFilters.Enabled;
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        /// <summary>
        /// Copies the Global Filters object properties to the UI elements.
        /// </summary>
        internal void actUpdateUIFromFilters()
        {
            // Filled first because changing cbxHostAction's index below runs RecalcHostList on
            // this text, so the box must already hold the loaded hosts. A null hlHosts shows as an
            // empty box.
            txtHostList.Text = (SimpleFilter.oFilters.hlHosts == null) ? String.Empty : SimpleFilter.oFilters.hlHosts.ToString();
            // Setting Text above fires txtHostList_TextChanged, which paints the box yellow and
            // shows the unsaved note. This line and the next undo that, because the text now
            // matches the filters.
            txtHostList.BackColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Window);
            lblUnsaved.Visible = false;
 
            // An index outside the item range makes SelectedIndex throw. The exception is
            // swallowed and the previous selection stays.
            try { cbxHostAction.SelectedIndex = (int)SimpleFilter.oFilters.iFilterActions; }
            catch (Exception) { }

            try { cbxShowOnlyZone.SelectedIndex = SimpleFilter.oFilters.iShowOnlyZone; }
            catch (Exception) { }

            cbBreakPost.Checked = SimpleFilter.oFilters.bBreakPost;
            cbBreakXHR.Checked = SimpleFilter.oFilters.bBreakXHR;
            cbBreakQueryString.Checked = SimpleFilter.oFilters.bBreakQueryString;
            
            
            cbBreakContentType.Checked = SimpleFilter.oFilters.bBreakContentType;
            txtBreakContentType.Text = SimpleFilter.oFilters.sBreakContentType;

            cbHideSuccess.Checked = SimpleFilter.oFilters.bHideSuccess;
            cbHideNon2xx.Checked = SimpleFilter.oFilters.bHideNon2xx;
            cbHideRedirects.Checked = SimpleFilter.oFilters.bHideRedirects;
            cbHide304.Checked = SimpleFilter.oFilters.bHide304;
            cbHide401.Checked = SimpleFilter.oFilters.bHide401;

            // Converts bytes back to KB with integer division, raised to at least 1 to meet the
            // spinner's minimum; an iMinSize of 500 gives 0, shown as 1. A result above 999999
            // throws and leaves the spinner as it was. When ValueChanged fires, it writes the
            // rounded value back, so 1500 bytes can become 1000.
            try { txtMinSize.Value = Math.Max(1, SimpleFilter.oFilters.iMinSize / 1000); }
            catch (Exception) { }
            // The spinner is set before the checkbox, so when the check handler copies the spinner
            // into iMinSize it uses the loaded size.
            cbHideSmallerThan.Checked = SimpleFilter.oFilters.bUseMinSize;
            
            try { txtMaxSize.Value = Math.Max(1, SimpleFilter.oFilters.iMaxSize / 1000); }
            catch (Exception) { }
            cbHideLargerThan.Checked = SimpleFilter.oFilters.bUseMaxSize;

            // Same guard as the other drop-downs: an out-of-range stored index leaves the current
            // selection.
            try { cbxResponseType.SelectedIndex = SimpleFilter.oFilters.iResponseType; }
            catch (Exception) { }

            cbBlockScript.Checked = SimpleFilter.oFilters.bBlockScript;
            cbHeatmap.Checked = SimpleFilter.oFilters.bHeatMap;
            cbBlockImages.Checked = SimpleFilter.oFilters.bBlockImages;
            cbBlockFlash.Checked = SimpleFilter.oFilters.bBlockFlash;
            cbBlockCSS.Checked = SimpleFilter.oFilters.bBlockCSS;

            cbHideNonIE.Checked = SimpleFilter.oFilters.bHideNonIE;
            cbHideSvcHostTraffic.Checked = SimpleFilter.oFilters.bHideSvcHost;

            cbURLContains.Checked = SimpleFilter.oFilters.bShowOnlyIfURLContains;
            // Each URL text box is set after its checkbox. The TextChanged handler this fires
            // rebuilds the list from the text that GetURLShowOnlyList returned.
            txtURLContains.Text = SimpleFilter.oFilters.GetURLShowOnlyList();
            cbURLNotContains.Checked = SimpleFilter.oFilters.bHideIfURLContains;
            txtURLNotContains.Text = SimpleFilter.oFilters.GetURLHideList();

            cbFlagRequestHeader.Checked = SimpleFilter.oFilters.bFlagRequestHeader;
            txtFlagRequestHeader.Text = SimpleFilter.oFilters.GetFlagRequestHeadersList();

            cbDeleteRequestHeader.Checked = SimpleFilter.oFilters.bDeleteRequestHeader;
            txtDeleteRequestHeader.Text = SimpleFilter.oFilters.GetDeleteRequestHeadersList();

            cbSetRequestHeader.Checked = SimpleFilter.oFilters.bSetRequestHeader;
            // Assigning the name fires txtSetRequestHeader_TextChanged. A stored name without a
            // colon passes through unchanged apart from trimming.
            txtSetRequestHeader.Text = SimpleFilter.oFilters.sSetRequestHeader;
            txtSetRequestHeaderValue.Text = SimpleFilter.oFilters.sSetRequestHeaderValue;

            cbFlagSetCookie.Checked = SimpleFilter.oFilters.bFlagSetCookie;

            cbFlagResponseHeader.Checked = SimpleFilter.oFilters.bFlagResponseHeader;
            txtFlagResponseHeader.Text = SimpleFilter.oFilters.GetFlagResponseHeadersList();

            cbDeleteResponseHeader.Checked = SimpleFilter.oFilters.bDeleteResponseHeader;
            txtDeleteResponseHeader.Text = SimpleFilter.oFilters.GetDeleteResponseHeadersList();

            cbSetResponseHeader.Checked = SimpleFilter.oFilters.bSetResponseHeader;
            txtSetResponseHeader.Text = SimpleFilter.oFilters.sSetResponseHeader;
            txtSetResponseHeaderValue.Text = SimpleFilter.oFilters.sSetResponseHeaderValue;

            // The master switch is set last among the controls, so its handler leaves the group
            // boxes enabled or disabled to match.
            cbEnable.Checked = SimpleFilter.oFilters.Enabled;
            // Every assignment above can fire a handler that sets the dirty flag, so the flag is
            // cleared only here, after the last one. Moving this line earlier would leave the flag
            // set after a plain refresh.
            SimpleFilter.oFilters._bFilterListIsDirty = false;
        }

        /// <summary>
        /// Display text for the entry that stands for PID 0. cbxProcessID_SelectionChangeCommitted
        /// compares the selected item with it by value, so both places must use this constant.
        /// </summary>
        private const string S_MAGIC_UNKNOWN_PROCESS = "(Unknown / Remote Processes)";

        private void cbxProcessID_DropDown(object sender, EventArgs e)
        {
            // The list is rebuilt every time it opens, so it shows the processes running at that
            // moment.
            cbxProcessID.Items.Clear();
            cbxProcessID.Items.Add(S_MAGIC_UNKNOWN_PROCESS);
            try
            {
                // If GetProcesses itself throws, the outer catch leaves only the unknown entry in
                // the list.
                foreach (var oProc in System.Diagnostics.Process.GetProcesses())
                {
                    try
                    {
                        // Each entry is name:id, plus " - title" when the process has a main
                        // window title, for example "notepad:4120 - Untitled". Any process whose
                        // properties throw while being read is skipped by the inner catch.
                        cbxProcessID.Items.Add(String.Format("{0}:{1}{2}{3}",
                                               oProc.ProcessName,
                                               oProc.Id,
                                               (oProc.MainWindowTitle == String.Empty) ? String.Empty : " - ",
                                               oProc.MainWindowTitle));
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Each Process object is disposed whether or not reading it succeeded.
                        oProc.Dispose();
                    }
                }
            }
            catch
            {
            }
        }

        private void cbxProcessID_SelectionChangeCommitted(object sender, EventArgs e)
        {
            int iPID = 0;

            // Recomputed on every commit, matching cbProcessFilter_CheckedChanged, so picking an
            // entry while the box is checked turns the PID filter on.
            SimpleFilter.oFilters.bShowOnlyPID = (cbProcessFilter.Checked && (cbxProcessID.SelectedIndex >= 0));
            if (null == cbxProcessID.SelectedItem)
                return;

            if (S_MAGIC_UNKNOWN_PROCESS.Equals(cbxProcessID.SelectedItem))
            {
                // The unknown entry maps to PID 0.
                SimpleFilter.oFilters.iShowOnlyPID = 0;
            }
            else
            {
                // Takes the text after the first ':' and then keeps what comes before the first
                // space: "notepad:4120 - Untitled" gives "4120 - Untitled", then "4120". If
                // parsing fails, iShowOnlyPID keeps its previous value, but the dirty flag is
                // still set below.
                if (int.TryParse(Utilities.TrimAfter(Utilities.TrimBefore((string)cbxProcessID.SelectedItem, ':'), ' '), out iPID))
                {
                    SimpleFilter.oFilters.iShowOnlyPID = iPID;
                }
            }
            SimpleFilter.oFilters._bFilterListIsDirty = true;
        }

        private void tsmiHelp_Click(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("Help", "Filters", "Help");
            // The help address is the configured REDIR base with "FiltersHelp" appended.
            Utilities.LaunchHyperlink(CONFIG.GetUrl("REDIR") + "FiltersHelp");
        }

        private void btnOptions_Click(object sender, EventArgs e)
        {
            // MouseDown has usually opened the menu before Click arrives, so Click shows it only
            // if it isn't already visible, for example when the button is pressed from the
            // keyboard.
            if (!mnuActions.Visible)
                mnuActions.Show(btnActions, new System.Drawing.Point(0, btnActions.Height));
        }

        private void btnOptions_MouseDown(object sender, MouseEventArgs e)
        {
            // The point (0, Height) puts the menu's top-left corner at the button's bottom-left,
            // so the menu drops down below the button.
            mnuActions.Show(btnActions, new System.Drawing.Point(0, btnActions.Height));
        }

        private void tsmiLoad_Click(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("ShareTraffic", "Filters", "Load");
            string sFilename = Utilities.ObtainOpenFilename("Load Filterset", "Fiddler Filters|*.ffx", CONFIG.GetPath("Filters"));
            // A null filename means no file was chosen, and the current filters are left
            // unchanged.
            if (null != sFilename)
            {
                SimpleFilter.oFilters.LoadFromFile(sFilename);
                actUpdateUIFromFilters();
                // actUpdateUIFromFilters ends by clearing the dirty flag, so it is set again here
                // to mark the loaded filters as changed.
                SimpleFilter.oFilters._bFilterListIsDirty = true;
                if (!slMRU.Contains(sFilename))
                {
                    slMRU.Add(sFilename);

                    // Only the file name appears in the menu text, and the full path goes into
                    // Tag. Two files with the same name in different folders therefore show
                    // identical entries.
                    ToolStripMenuItem tsmi = new ToolStripMenuItem(String.Format("Reload '{0}'", Path.GetFileName(sFilename)));
                    tsmi.Tag = sFilename;

                    // The handler reads the path from the clicked item's Tag, not from sFilename,
                    // and repeats the load, refresh and dirty steps.
                    tsmi.Click += new EventHandler((ss, ee) =>
                    {
                        ToolStripMenuItem oss = ss as ToolStripMenuItem;
                        string sRecent = oss.Tag as string;
                        SimpleFilter.oFilters.LoadFromFile(sRecent);
                        actUpdateUIFromFilters();
                        SimpleFilter.oFilters._bFilterListIsDirty = true;        
                    });

                    // Count - 2 places the entry just before the last separator and Help. With the
                    // six designer items it lands at index 4, right after Save, and each later
                    // entry goes after the earlier ones.
                    mnuActions.Items.Insert(mnuActions.Items.Count - 2, tsmi);
                }
            }
        }

        private void tsmiSave_Click(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("ShareTraffic", "Filters", "Save");
            string sFilename = Utilities.ObtainSaveFilename("Save Filterset", "Fiddler Filters|*.ffx", CONFIG.GetPath("Filters"));
            if (null != sFilename)
            {
                // After saving, the controls are refreshed from the filters and a reload entry is
                // added, just as after a load.
                SimpleFilter.oFilters.SaveToFile(sFilename);
                actUpdateUIFromFilters();
                SimpleFilter.oFilters._bFilterListIsDirty = true;
                if (!slMRU.Contains(sFilename))
                {
                    slMRU.Add(sFilename);

                    ToolStripMenuItem tsmi = new ToolStripMenuItem(String.Format("Reload '{0}'", Path.GetFileName(sFilename)));
                    tsmi.Tag = sFilename;
                    
                    tsmi.Click += new EventHandler((ss, ee) =>
                    {
                        ToolStripMenuItem oss = ss as ToolStripMenuItem;
                        string sRecent = oss.Tag as string;
                        SimpleFilter.oFilters.LoadFromFile(sRecent);
                        actUpdateUIFromFilters();
                        SimpleFilter.oFilters._bFilterListIsDirty = true;
                    });
                    mnuActions.Items.Insert(mnuActions.Items.Count - 2, tsmi);
                }
            }
        }

        private void txtHostList_Leave(object sender, EventArgs e)
        {
            // Reparses only after the text has been edited. The yellow background and the unsaved
            // note are cleared as the list is applied.
            if (_bHostTextBoxDirty)
            {
                lblUnsaved.Visible = false;
                txtHostList.BackColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Window);
             
                RecalcHostList();
                SimpleFilter.oFilters._bFilterListIsDirty = true;
            }
        }

        private void txtHostList_TextChanged(object sender, EventArgs e)
        {
            // Typing only marks the host list as pending: the filters keep the old HostList until
            // the box loses focus or the note is clicked.
            lblUnsaved.Visible = true;
            txtHostList.BackColor = System.Drawing.Color.LightGoldenrodYellow;
            _bHostTextBoxDirty = true;
        }

        private void lblUnsaved_Click(object sender, EventArgs e)
        {
            // Clicking the "Changes not yet saved." note applies the host list immediately, using
            // the same code as leaving the box.
            txtHostList_Leave(sender, e);
        }

        private void lblFiddlerEverywhereBanner_Click(object sender, LinkLabelLinkClickedEventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("Banners", "Fiddler Everywhere link clicked", "Filters dialog");
            Utilities.LaunchHyperlink(CONFIG.GetUrl("FiddlerEverywhere"));
        }
        

        private void FiltersEditor_VisibleChanged(object sender, EventArgs e)
        {
            FiltersEditor oEditor = sender as FiltersEditor;
            // The banner-shown event is sent only when the control becomes visible and can take
            // focus, so hiding the page sends nothing.
            if ((null != oEditor) && oEditor.Visible && oEditor.CanFocus)
            {
                FiddlerApplication.oTelemetry.TrackFeature("Banners", "Fiddler Everywhere link shown", lblFiddlerEverywhereBanner.Text);
            }
        }

    #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the base class then releases the
            // control and its child controls.
            if( disposing && (components != null) )
                components.Dispose();
            base.Dispose(disposing);
        }


        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.VisibleChanged += new System.EventHandler(this.FiltersEditor_VisibleChanged);
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FiltersEditor));
            this.pnlInfoBar = new System.Windows.Forms.Panel();
            this.lblFiddlerEverywhereBanner = new System.Windows.Forms.LinkLabel();
            this.gbResponseSize = new System.Windows.Forms.GroupBox();
            this.cbHeatmap = new System.Windows.Forms.CheckBox();
            this.txtMaxSize = new System.Windows.Forms.NumericUpDown();
            this.txtMinSize = new System.Windows.Forms.NumericUpDown();
            this.cbBlockFlash = new System.Windows.Forms.CheckBox();
            this.cbBlockCSS = new System.Windows.Forms.CheckBox();
            this.cbBlockImages = new System.Windows.Forms.CheckBox();
            this.cbBlockScript = new System.Windows.Forms.CheckBox();
            this.cbxResponseType = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cbHideLargerThan = new System.Windows.Forms.CheckBox();
            this.cbHideSmallerThan = new System.Windows.Forms.CheckBox();
            this.gbResponseCode = new System.Windows.Forms.GroupBox();
            this.cbHideNon2xx = new System.Windows.Forms.CheckBox();
            this.cbHideSuccess = new System.Windows.Forms.CheckBox();
            this.cbHide401 = new System.Windows.Forms.CheckBox();
            this.cbHideRedirects = new System.Windows.Forms.CheckBox();
            this.cbHide304 = new System.Windows.Forms.CheckBox();
            this.gbBreakpoints = new System.Windows.Forms.GroupBox();
            this.cbBreakXHR = new System.Windows.Forms.CheckBox();
            this.txtBreakContentType = new System.Windows.Forms.TextBox();
            this.cbBreakContentType = new System.Windows.Forms.CheckBox();
            this.cbBreakQueryString = new System.Windows.Forms.CheckBox();
            this.cbBreakPost = new System.Windows.Forms.CheckBox();
            this.gbRequestHeaders = new System.Windows.Forms.GroupBox();
            this.txtURLNotContains = new System.Windows.Forms.TextBox();
            this.cbURLNotContains = new System.Windows.Forms.CheckBox();
            this.txtURLContains = new System.Windows.Forms.TextBox();
            this.cbURLContains = new System.Windows.Forms.CheckBox();
            this.txtSetRequestHeaderValue = new System.Windows.Forms.TextBox();
            this.txtSetRequestHeader = new System.Windows.Forms.TextBox();
            this.cbSetRequestHeader = new System.Windows.Forms.CheckBox();
            this.txtDeleteRequestHeader = new System.Windows.Forms.TextBox();
            this.cbDeleteRequestHeader = new System.Windows.Forms.CheckBox();
            this.txtFlagRequestHeader = new System.Windows.Forms.TextBox();
            this.cbFlagRequestHeader = new System.Windows.Forms.CheckBox();
            this.gbHosts = new System.Windows.Forms.GroupBox();
            this.lblUnsaved = new System.Windows.Forms.Label();
            this.cbxShowOnlyZone = new System.Windows.Forms.ComboBox();
            this.cbxHostAction = new System.Windows.Forms.ComboBox();
            this.txtHostList = new System.Windows.Forms.TextBox();
            this.gbResponseHeaders = new System.Windows.Forms.GroupBox();
            this.cbFlagSetCookie = new System.Windows.Forms.CheckBox();
            this.txtSetResponseHeaderValue = new System.Windows.Forms.TextBox();
            this.txtSetResponseHeader = new System.Windows.Forms.TextBox();
            this.cbSetResponseHeader = new System.Windows.Forms.CheckBox();
            this.txtDeleteResponseHeader = new System.Windows.Forms.TextBox();
            this.cbDeleteResponseHeader = new System.Windows.Forms.CheckBox();
            this.txtFlagResponseHeader = new System.Windows.Forms.TextBox();
            this.cbFlagResponseHeader = new System.Windows.Forms.CheckBox();
            this.lblIntro = new System.Windows.Forms.Label();
            this.cbEnable = new System.Windows.Forms.CheckBox();
            this.gbProcess = new System.Windows.Forms.GroupBox();
            this.cbxProcessID = new System.Windows.Forms.ComboBox();
            this.cbHideNonIE = new System.Windows.Forms.CheckBox();
            this.cbHideSvcHostTraffic = new System.Windows.Forms.CheckBox();
            this.cbProcessFilter = new System.Windows.Forms.CheckBox();
            this.btnActions = new System.Windows.Forms.Button();
            this.mnuActions = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miRunFiltersNow = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSplit1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiLoad = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSave = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSplit2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlInfoBar.SuspendLayout();
            this.gbResponseSize.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtMaxSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMinSize)).BeginInit();
            this.gbResponseCode.SuspendLayout();
            this.gbBreakpoints.SuspendLayout();
            this.gbRequestHeaders.SuspendLayout();
            this.gbHosts.SuspendLayout();
            this.gbResponseHeaders.SuspendLayout();
            this.gbProcess.SuspendLayout();
            this.mnuActions.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlInfoBar
            // 
            this.pnlInfoBar.BackColor = System.Drawing.Color.Yellow;
            this.pnlInfoBar.Controls.Add(this.lblFiddlerEverywhereBanner);
            this.pnlInfoBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlInfoBar.ForeColor = System.Drawing.Color.Black;
            this.pnlInfoBar.Location = new System.Drawing.Point(0, 0);
            this.pnlInfoBar.Margin = new System.Windows.Forms.Padding(4);
            this.pnlInfoBar.Name = "pnlInfoBar";
            this.pnlInfoBar.Size = new System.Drawing.Size(635, 30);
            this.pnlInfoBar.TabIndex = 10;
            // 
            // lblFiddlerEverywhereBanner
            // 
            this.lblFiddlerEverywhereBanner.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblFiddlerEverywhereBanner.Location = new System.Drawing.Point(0, 0);
            this.lblFiddlerEverywhereBanner.Padding = new System.Windows.Forms.Padding(20, 0, 20, 0);
            this.lblFiddlerEverywhereBanner.Name = "lblFiddlerEverywhereBanner";
            this.lblFiddlerEverywhereBanner.Size = new System.Drawing.Size(635, 30);
            this.lblFiddlerEverywhereBanner.TabIndex = 4;
            this.lblFiddlerEverywhereBanner.TabStop = true;
            this.lblFiddlerEverywhereBanner.Text = "Fiddler Classic requires loading filters manually. Save and switch filters instant" +
    "ly in Fiddler Everywhere.";
            Utilities.AdjustFontSize(this.lblFiddlerEverywhereBanner, 8.75F, false);
            string feMoniker = "Fiddler Everywhere";
            this.lblFiddlerEverywhereBanner.LinkArea = new LinkArea(this.lblFiddlerEverywhereBanner.Text.IndexOf(feMoniker), feMoniker.Length);
            this.lblFiddlerEverywhereBanner.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblFiddlerEverywhereBanner.UseCompatibleTextRendering = true;
            this.lblFiddlerEverywhereBanner.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblFiddlerEverywhereBanner_Click);
            // 
            // gbResponseSize
            // 
            this.gbResponseSize.Controls.Add(this.cbHeatmap);
            this.gbResponseSize.Controls.Add(this.txtMaxSize);
            this.gbResponseSize.Controls.Add(this.txtMinSize);
            this.gbResponseSize.Controls.Add(this.cbBlockFlash);
            this.gbResponseSize.Controls.Add(this.cbBlockCSS);
            this.gbResponseSize.Controls.Add(this.cbBlockImages);
            this.gbResponseSize.Controls.Add(this.cbBlockScript);
            this.gbResponseSize.Controls.Add(this.cbxResponseType);
            this.gbResponseSize.Controls.Add(this.label1);
            this.gbResponseSize.Controls.Add(this.label2);
            this.gbResponseSize.Controls.Add(this.cbHideLargerThan);
            this.gbResponseSize.Controls.Add(this.cbHideSmallerThan);
            this.gbResponseSize.Enabled = false;
            this.gbResponseSize.Location = new System.Drawing.Point(15, 577);
            this.gbResponseSize.Name = "gbResponseSize";
            this.gbResponseSize.Size = new System.Drawing.Size(493, 99);
            this.gbResponseSize.TabIndex = 10;
            this.gbResponseSize.TabStop = false;
            this.gbResponseSize.Text = "Response Type and Size";
            // 
            // cbHeatmap
            // 
            this.cbHeatmap.AutoSize = true;
            this.cbHeatmap.Location = new System.Drawing.Point(263, 16);
            this.cbHeatmap.Name = "cbHeatmap";
            this.cbHeatmap.Size = new System.Drawing.Size(94, 17);
            this.cbHeatmap.TabIndex = 7;
            this.cbHeatmap.Text = "Time HeatMap";
            this.cbHeatmap.UseVisualStyleBackColor = true;
            this.cbHeatmap.CheckedChanged += new System.EventHandler(this.cbHeatmap_CheckedChanged);
            // 
            // txtMaxSize
            // 
            this.txtMaxSize.Enabled = false;
            this.txtMaxSize.Location = new System.Drawing.Point(135, 67);
            this.txtMaxSize.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
            this.txtMaxSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.txtMaxSize.Name = "txtMaxSize";
            this.txtMaxSize.Size = new System.Drawing.Size(70, 21);
            this.txtMaxSize.TabIndex = 5;
            this.txtMaxSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtMaxSize.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.txtMaxSize.ValueChanged += new System.EventHandler(this.txtMaxSize_ValueChanged);
            // 
            // txtMinSize
            // 
            this.txtMinSize.Enabled = false;
            this.txtMinSize.Location = new System.Drawing.Point(135, 46);
            this.txtMinSize.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
            this.txtMinSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.txtMinSize.Name = "txtMinSize";
            this.txtMinSize.Size = new System.Drawing.Size(70, 21);
            this.txtMinSize.TabIndex = 2;
            this.txtMinSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtMinSize.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.txtMinSize.ValueChanged += new System.EventHandler(this.txtMinSize_ValueChanged);
            // 
            // cbBlockFlash
            // 
            this.cbBlockFlash.AutoSize = true;
            this.cbBlockFlash.Location = new System.Drawing.Point(364, 56);
            this.cbBlockFlash.Name = "cbBlockFlash";
            this.cbBlockFlash.Size = new System.Drawing.Size(97, 17);
            this.cbBlockFlash.TabIndex = 10;
            this.cbBlockFlash.Text = "Block SWF files";
            this.cbBlockFlash.UseVisualStyleBackColor = true;
            this.cbBlockFlash.CheckedChanged += new System.EventHandler(this.cbBlockFlash_CheckedChanged);
            // 
            // cbBlockCSS
            // 
            this.cbBlockCSS.AutoSize = true;
            this.cbBlockCSS.Location = new System.Drawing.Point(364, 76);
            this.cbBlockCSS.Name = "cbBlockCSS";
            this.cbBlockCSS.Size = new System.Drawing.Size(94, 17);
            this.cbBlockCSS.TabIndex = 11;
            this.cbBlockCSS.Text = "Block CSS files";
            this.cbBlockCSS.UseVisualStyleBackColor = true;
            this.cbBlockCSS.CheckedChanged += new System.EventHandler(this.cbBlockCSS_CheckedChanged);
            // 
            // cbBlockImages
            // 
            this.cbBlockImages.AutoSize = true;
            this.cbBlockImages.Location = new System.Drawing.Point(364, 36);
            this.cbBlockImages.Name = "cbBlockImages";
            this.cbBlockImages.Size = new System.Drawing.Size(103, 17);
            this.cbBlockImages.TabIndex = 9;
            this.cbBlockImages.Text = "Block image files";
            this.cbBlockImages.UseVisualStyleBackColor = true;
            this.cbBlockImages.CheckedChanged += new System.EventHandler(this.cbBlockImages_CheckedChanged);
            // 
            // cbBlockScript
            // 
            this.cbBlockScript.AutoSize = true;
            this.cbBlockScript.Location = new System.Drawing.Point(364, 16);
            this.cbBlockScript.Name = "cbBlockScript";
            this.cbBlockScript.Size = new System.Drawing.Size(101, 17);
            this.cbBlockScript.TabIndex = 8;
            this.cbBlockScript.Text = "Block script files";
            this.cbBlockScript.UseVisualStyleBackColor = true;
            this.cbBlockScript.CheckedChanged += new System.EventHandler(this.cbBlockScript_CheckedChanged);
            // 
            // cbxResponseType
            // 
            this.cbxResponseType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxResponseType.FormattingEnabled = true;
            this.cbxResponseType.Items.AddRange(new object[] {
            "Show all Content-Types",
            "Show only IMAGE/*",
            "Show only HTML",
            "Show only TEXT/CSS",
            "Show only SCRIPTS",
            "Show only XML",
            "Show only JSON",
            "Hide IMAGE/*"});
            this.cbxResponseType.Location = new System.Drawing.Point(12, 20);
            this.cbxResponseType.Name = "cbxResponseType";
            this.cbxResponseType.Size = new System.Drawing.Size(214, 21);
            this.cbxResponseType.TabIndex = 0;
            this.cbxResponseType.SelectedIndexChanged += new System.EventHandler(this.cbxResponseType_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(211, 48);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(19, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "KB";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(211, 69);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(19, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "KB";
            // 
            // cbHideLargerThan
            // 
            this.cbHideLargerThan.AutoSize = true;
            this.cbHideLargerThan.Location = new System.Drawing.Point(13, 70);
            this.cbHideLargerThan.Name = "cbHideLargerThan";
            this.cbHideLargerThan.Size = new System.Drawing.Size(103, 17);
            this.cbHideLargerThan.TabIndex = 4;
            this.cbHideLargerThan.Text = "Hide larger than";
            this.cbHideLargerThan.UseVisualStyleBackColor = true;
            this.cbHideLargerThan.CheckedChanged += new System.EventHandler(this.cbHideLargerThan_CheckedChanged);
            // 
            // cbHideSmallerThan
            // 
            this.cbHideSmallerThan.AutoSize = true;
            this.cbHideSmallerThan.Location = new System.Drawing.Point(13, 47);
            this.cbHideSmallerThan.Name = "cbHideSmallerThan";
            this.cbHideSmallerThan.Size = new System.Drawing.Size(108, 17);
            this.cbHideSmallerThan.TabIndex = 1;
            this.cbHideSmallerThan.Text = "Hide smaller than";
            this.cbHideSmallerThan.UseVisualStyleBackColor = true;
            this.cbHideSmallerThan.CheckedChanged += new System.EventHandler(this.cbHideSmallerThan_CheckedChanged);
            // 
            // gbResponseCode
            // 
            this.gbResponseCode.Controls.Add(this.cbHideNon2xx);
            this.gbResponseCode.Controls.Add(this.cbHideSuccess);
            this.gbResponseCode.Controls.Add(this.cbHide401);
            this.gbResponseCode.Controls.Add(this.cbHideRedirects);
            this.gbResponseCode.Controls.Add(this.cbHide304);
            this.gbResponseCode.Enabled = false;
            this.gbResponseCode.Location = new System.Drawing.Point(15, 515);
            this.gbResponseCode.Name = "gbResponseCode";
            this.gbResponseCode.Size = new System.Drawing.Size(493, 56);
            this.gbResponseCode.TabIndex = 9;
            this.gbResponseCode.TabStop = false;
            this.gbResponseCode.Text = "Response Status Code";
            // 
            // cbHideNon2xx
            // 
            this.cbHideNon2xx.AutoSize = true;
            this.cbHideNon2xx.Location = new System.Drawing.Point(131, 16);
            this.cbHideNon2xx.Name = "cbHideNon2xx";
            this.cbHideNon2xx.Size = new System.Drawing.Size(90, 17);
            this.cbHideNon2xx.TabIndex = 1;
            this.cbHideNon2xx.Text = "Hide non-2xx";
            this.cbHideNon2xx.UseVisualStyleBackColor = true;
            this.cbHideNon2xx.CheckedChanged += new System.EventHandler(this.cbHideNon2xx_CheckedChanged);
            // 
            // cbHideSuccess
            // 
            this.cbHideSuccess.AutoSize = true;
            this.cbHideSuccess.Location = new System.Drawing.Point(12, 16);
            this.cbHideSuccess.Name = "cbHideSuccess";
            this.cbHideSuccess.Size = new System.Drawing.Size(116, 17);
            this.cbHideSuccess.TabIndex = 0;
            this.cbHideSuccess.Text = "Hide success (2xx)";
            this.cbHideSuccess.UseVisualStyleBackColor = true;
            this.cbHideSuccess.CheckedChanged += new System.EventHandler(this.cbHideSuccess_CheckedChanged);
            // 
            // cbHide401
            // 
            this.cbHide401.AutoSize = true;
            this.cbHide401.Location = new System.Drawing.Point(263, 16);
            this.cbHide401.Name = "cbHide401";
            this.cbHide401.Size = new System.Drawing.Size(217, 17);
            this.cbHide401.TabIndex = 3;
            this.cbHide401.Text = "Hide Authentication demands (401,407)";
            this.cbHide401.UseVisualStyleBackColor = true;
            this.cbHide401.CheckedChanged += new System.EventHandler(this.cbHide401_CheckedChanged);
            // 
            // cbHideRedirects
            // 
            this.cbHideRedirects.AutoSize = true;
            this.cbHideRedirects.Location = new System.Drawing.Point(12, 34);
            this.cbHideRedirects.Name = "cbHideRedirects";
            this.cbHideRedirects.Size = new System.Drawing.Size(209, 17);
            this.cbHideRedirects.TabIndex = 2;
            this.cbHideRedirects.Text = "Hide redirects (300,301,302,303,307)";
            this.cbHideRedirects.UseVisualStyleBackColor = true;
            this.cbHideRedirects.CheckedChanged += new System.EventHandler(this.cbHideRedirects_CheckedChanged);
            // 
            // cbHide304
            // 
            this.cbHide304.AutoSize = true;
            this.cbHide304.Location = new System.Drawing.Point(263, 34);
            this.cbHide304.Name = "cbHide304";
            this.cbHide304.Size = new System.Drawing.Size(139, 17);
            this.cbHide304.TabIndex = 4;
            this.cbHide304.Text = "Hide Not Modified (304)";
            this.cbHide304.UseVisualStyleBackColor = true;
            this.cbHide304.CheckedChanged += new System.EventHandler(this.cbHide304_CheckedChanged);
            // 
            // gbBreakpoints
            // 
            this.gbBreakpoints.Controls.Add(this.cbBreakXHR);
            this.gbBreakpoints.Controls.Add(this.txtBreakContentType);
            this.gbBreakpoints.Controls.Add(this.cbBreakContentType);
            this.gbBreakpoints.Controls.Add(this.cbBreakQueryString);
            this.gbBreakpoints.Controls.Add(this.cbBreakPost);
            this.gbBreakpoints.Enabled = false;
            this.gbBreakpoints.Location = new System.Drawing.Point(15, 430);
            this.gbBreakpoints.Name = "gbBreakpoints";
            this.gbBreakpoints.Size = new System.Drawing.Size(493, 79);
            this.gbBreakpoints.TabIndex = 8;
            this.gbBreakpoints.TabStop = false;
            this.gbBreakpoints.Text = "Breakpoints";
            // 
            // cbBreakXHR
            // 
            this.cbBreakXHR.AutoSize = true;
            this.cbBreakXHR.Location = new System.Drawing.Point(12, 38);
            this.cbBreakXHR.Name = "cbBreakXHR";
            this.cbBreakXHR.Size = new System.Drawing.Size(151, 17);
            this.cbBreakXHR.TabIndex = 2;
            this.cbBreakXHR.Text = "Break on XMLHttpRequest";
            this.cbBreakXHR.UseVisualStyleBackColor = true;
            this.cbBreakXHR.CheckedChanged += new System.EventHandler(this.cbBreakXHR_CheckedChanged);
            // 
            // txtBreakContentType
            // 
            this.txtBreakContentType.Enabled = false;
            this.txtBreakContentType.Location = new System.Drawing.Point(214, 52);
            this.txtBreakContentType.MaxLength = 512;
            this.txtBreakContentType.Name = "txtBreakContentType";
            this.txtBreakContentType.Size = new System.Drawing.Size(155, 21);
            this.txtBreakContentType.TabIndex = 4;
            this.txtBreakContentType.TextChanged += new System.EventHandler(this.txtBreakContentType_TextChanged);
            // 
            // cbBreakContentType
            // 
            this.cbBreakContentType.AutoSize = true;
            this.cbBreakContentType.Location = new System.Drawing.Point(12, 56);
            this.cbBreakContentType.Name = "cbBreakContentType";
            this.cbBreakContentType.Size = new System.Drawing.Size(185, 17);
            this.cbBreakContentType.TabIndex = 3;
            this.cbBreakContentType.Text = "Break response on Content-Type";
            this.cbBreakContentType.UseVisualStyleBackColor = true;
            this.cbBreakContentType.CheckedChanged += new System.EventHandler(this.cbBreakContentType_CheckedChanged);
            // 
            // cbBreakQueryString
            // 
            this.cbBreakQueryString.AutoSize = true;
            this.cbBreakQueryString.Location = new System.Drawing.Point(214, 20);
            this.cbBreakQueryString.Name = "cbBreakQueryString";
            this.cbBreakQueryString.Size = new System.Drawing.Size(214, 17);
            this.cbBreakQueryString.TabIndex = 1;
            this.cbBreakQueryString.Text = "Break request on GET with query string";
            this.cbBreakQueryString.UseVisualStyleBackColor = true;
            this.cbBreakQueryString.CheckedChanged += new System.EventHandler(this.cbBreakQueryString_CheckedChanged);
            // 
            // cbBreakPost
            // 
            this.cbBreakPost.AutoSize = true;
            this.cbBreakPost.Location = new System.Drawing.Point(12, 20);
            this.cbBreakPost.Name = "cbBreakPost";
            this.cbBreakPost.Size = new System.Drawing.Size(137, 17);
            this.cbBreakPost.TabIndex = 0;
            this.cbBreakPost.Text = "Break request on POST";
            this.cbBreakPost.UseVisualStyleBackColor = true;
            this.cbBreakPost.CheckedChanged += new System.EventHandler(this.cbBreakPost_CheckedChanged);
            // 
            // gbRequestHeaders
            // 
            this.gbRequestHeaders.Controls.Add(this.txtURLNotContains);
            this.gbRequestHeaders.Controls.Add(this.cbURLNotContains);
            this.gbRequestHeaders.Controls.Add(this.txtURLContains);
            this.gbRequestHeaders.Controls.Add(this.cbURLContains);
            this.gbRequestHeaders.Controls.Add(this.txtSetRequestHeaderValue);
            this.gbRequestHeaders.Controls.Add(this.txtSetRequestHeader);
            this.gbRequestHeaders.Controls.Add(this.cbSetRequestHeader);
            this.gbRequestHeaders.Controls.Add(this.txtDeleteRequestHeader);
            this.gbRequestHeaders.Controls.Add(this.cbDeleteRequestHeader);
            this.gbRequestHeaders.Controls.Add(this.txtFlagRequestHeader);
            this.gbRequestHeaders.Controls.Add(this.cbFlagRequestHeader);
            this.gbRequestHeaders.Enabled = false;
            this.gbRequestHeaders.Location = new System.Drawing.Point(15, 280);
            this.gbRequestHeaders.Name = "gbRequestHeaders";
            this.gbRequestHeaders.Size = new System.Drawing.Size(493, 144);
            this.gbRequestHeaders.TabIndex = 7;
            this.gbRequestHeaders.TabStop = false;
            this.gbRequestHeaders.Text = "Request Headers";
            // 
            // txtURLNotContains
            // 
            this.txtURLNotContains.Enabled = false;
            this.txtURLNotContains.Location = new System.Drawing.Point(168, 45);
            this.txtURLNotContains.Name = "txtURLNotContains";
            this.txtURLNotContains.Size = new System.Drawing.Size(317, 21);
            this.txtURLNotContains.TabIndex = 3;
            this.txtURLNotContains.TextChanged += new System.EventHandler(this.txtRequestURLFilterHide_TextChanged);
            // 
            // cbURLNotContains
            // 
            this.cbURLNotContains.AutoSize = true;
            this.cbURLNotContains.Location = new System.Drawing.Point(12, 47);
            this.cbURLNotContains.Name = "cbURLNotContains";
            this.cbURLNotContains.Size = new System.Drawing.Size(121, 17);
            this.cbURLNotContains.TabIndex = 2;
            this.cbURLNotContains.Text = "Hide if URL contains";
            this.cbURLNotContains.UseVisualStyleBackColor = true;
            this.cbURLNotContains.CheckedChanged += new System.EventHandler(this.cbRequestURLHide_CheckedChanged);
            // 
            // txtURLContains
            // 
            this.txtURLContains.Enabled = false;
            this.txtURLContains.Location = new System.Drawing.Point(168, 18);
            this.txtURLContains.Name = "txtURLContains";
            this.txtURLContains.Size = new System.Drawing.Size(317, 21);
            this.txtURLContains.TabIndex = 1;
            this.txtURLContains.TextChanged += new System.EventHandler(this.txtRequestURLFilter_TextChanged);
            // 
            // cbURLContains
            // 
            this.cbURLContains.AutoSize = true;
            this.cbURLContains.Location = new System.Drawing.Point(12, 20);
            this.cbURLContains.Name = "cbURLContains";
            this.cbURLContains.Size = new System.Drawing.Size(149, 17);
            this.cbURLContains.TabIndex = 0;
            this.cbURLContains.Text = "Show only if URL contains";
            this.cbURLContains.UseVisualStyleBackColor = true;
            this.cbURLContains.CheckedChanged += new System.EventHandler(this.cbRequestURLFilter_CheckedChanged);
            // 
            // txtSetRequestHeaderValue
            // 
            this.txtSetRequestHeaderValue.Enabled = false;
            this.txtSetRequestHeaderValue.Location = new System.Drawing.Point(298, 117);
            this.txtSetRequestHeaderValue.Name = "txtSetRequestHeaderValue";
            this.txtSetRequestHeaderValue.Size = new System.Drawing.Size(187, 21);
            this.txtSetRequestHeaderValue.TabIndex = 10;
            this.txtSetRequestHeaderValue.TextChanged += new System.EventHandler(this.txtSetRequestHeaderValue_TextChanged);
            // 
            // txtSetRequestHeader
            // 
            this.txtSetRequestHeader.Enabled = false;
            this.txtSetRequestHeader.Location = new System.Drawing.Point(168, 117);
            this.txtSetRequestHeader.Name = "txtSetRequestHeader";
            this.txtSetRequestHeader.Size = new System.Drawing.Size(124, 21);
            this.txtSetRequestHeader.TabIndex = 9;
            this.txtSetRequestHeader.TextChanged += new System.EventHandler(this.txtSetRequestHeader_TextChanged);
            // 
            // cbSetRequestHeader
            // 
            this.cbSetRequestHeader.AutoSize = true;
            this.cbSetRequestHeader.Location = new System.Drawing.Point(12, 119);
            this.cbSetRequestHeader.Name = "cbSetRequestHeader";
            this.cbSetRequestHeader.Size = new System.Drawing.Size(122, 17);
            this.cbSetRequestHeader.TabIndex = 8;
            this.cbSetRequestHeader.Text = "Set request header ";
            this.cbSetRequestHeader.UseVisualStyleBackColor = true;
            this.cbSetRequestHeader.CheckedChanged += new System.EventHandler(this.cbSetRequestHeader_CheckedChanged);
            // 
            // txtDeleteRequestHeader
            // 
            this.txtDeleteRequestHeader.Enabled = false;
            this.txtDeleteRequestHeader.Location = new System.Drawing.Point(168, 94);
            this.txtDeleteRequestHeader.Name = "txtDeleteRequestHeader";
            this.txtDeleteRequestHeader.Size = new System.Drawing.Size(317, 21);
            this.txtDeleteRequestHeader.TabIndex = 7;
            this.txtDeleteRequestHeader.TextChanged += new System.EventHandler(this.txtDeleteRequestHeader_TextChanged);
            // 
            // cbDeleteRequestHeader
            // 
            this.cbDeleteRequestHeader.AutoSize = true;
            this.cbDeleteRequestHeader.Location = new System.Drawing.Point(12, 96);
            this.cbDeleteRequestHeader.Name = "cbDeleteRequestHeader";
            this.cbDeleteRequestHeader.Size = new System.Drawing.Size(139, 17);
            this.cbDeleteRequestHeader.TabIndex = 6;
            this.cbDeleteRequestHeader.Text = "Delete request headers";
            this.cbDeleteRequestHeader.UseVisualStyleBackColor = true;
            this.cbDeleteRequestHeader.CheckedChanged += new System.EventHandler(this.cbDeleteRequestHeader_CheckedChanged);
            // 
            // txtFlagRequestHeader
            // 
            this.txtFlagRequestHeader.Enabled = false;
            this.txtFlagRequestHeader.Location = new System.Drawing.Point(168, 71);
            this.txtFlagRequestHeader.Name = "txtFlagRequestHeader";
            this.txtFlagRequestHeader.Size = new System.Drawing.Size(317, 21);
            this.txtFlagRequestHeader.TabIndex = 5;
            this.txtFlagRequestHeader.TextChanged += new System.EventHandler(this.txtFlagRequestHeader_TextChanged);
            // 
            // cbFlagRequestHeader
            // 
            this.cbFlagRequestHeader.AutoSize = true;
            this.cbFlagRequestHeader.Location = new System.Drawing.Point(12, 73);
            this.cbFlagRequestHeader.Name = "cbFlagRequestHeader";
            this.cbFlagRequestHeader.Size = new System.Drawing.Size(156, 17);
            this.cbFlagRequestHeader.TabIndex = 4;
            this.cbFlagRequestHeader.Text = "Flag requests with headers";
            this.cbFlagRequestHeader.UseVisualStyleBackColor = true;
            this.cbFlagRequestHeader.CheckedChanged += new System.EventHandler(this.cbFlagRequestHeader_CheckedChanged);
            // 
            // gbHosts
            // 
            this.gbHosts.Controls.Add(this.lblUnsaved);
            this.gbHosts.Controls.Add(this.cbxShowOnlyZone);
            this.gbHosts.Controls.Add(this.cbxHostAction);
            this.gbHosts.Controls.Add(this.txtHostList);
            this.gbHosts.Enabled = false;
            this.gbHosts.Location = new System.Drawing.Point(15, 64);
            this.gbHosts.Name = "gbHosts";
            this.gbHosts.Size = new System.Drawing.Size(493, 138);
            this.gbHosts.TabIndex = 5;
            this.gbHosts.TabStop = false;
            this.gbHosts.Text = "Hosts";
            // 
            // lblUnsaved
            // 
            this.lblUnsaved.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblUnsaved.Location = new System.Drawing.Point(284, 47);
            this.lblUnsaved.Name = "lblUnsaved";
            this.lblUnsaved.Size = new System.Drawing.Size(201, 24);
            this.lblUnsaved.TabIndex = 3;
            this.lblUnsaved.Text = "Changes not yet saved.";
            this.lblUnsaved.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            this.lblUnsaved.Visible = false;
            this.lblUnsaved.Click += new System.EventHandler(this.lblUnsaved_Click);
            // 
            // cbxShowOnlyZone
            // 
            this.cbxShowOnlyZone.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxShowOnlyZone.FormattingEnabled = true;
            this.cbxShowOnlyZone.Items.AddRange(new object[] {
            "- No Zone Filter -",
            "Show only Intranet Hosts",
            "Show only Internet Hosts"});
            this.cbxShowOnlyZone.Location = new System.Drawing.Point(12, 20);
            this.cbxShowOnlyZone.Name = "cbxShowOnlyZone";
            this.cbxShowOnlyZone.Size = new System.Drawing.Size(224, 21);
            this.cbxShowOnlyZone.TabIndex = 0;
            this.cbxShowOnlyZone.SelectedIndexChanged += new System.EventHandler(this.cbxShowOnlyZone_SelectedIndexChanged);
            // 
            // cbxHostAction
            // 
            this.cbxHostAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxHostAction.FormattingEnabled = true;
            this.cbxHostAction.Items.AddRange(new object[] {
            "- No Host Filter -",
            "Hide the following Hosts",
            "Show only the following Hosts",
            "Flag the following Hosts"});
            this.cbxHostAction.Location = new System.Drawing.Point(12, 47);
            this.cbxHostAction.Name = "cbxHostAction";
            this.cbxHostAction.Size = new System.Drawing.Size(224, 21);
            this.cbxHostAction.TabIndex = 1;
            this.cbxHostAction.SelectedIndexChanged += new System.EventHandler(this.cbxHostAction_SelectedIndexChanged);
            // 
            // txtHostList
            // 
            this.txtHostList.Enabled = false;
            this.txtHostList.Location = new System.Drawing.Point(12, 74);
            this.txtHostList.MaxLength = 65535;
            this.txtHostList.Multiline = true;
            this.txtHostList.Name = "txtHostList";
            this.txtHostList.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtHostList.Size = new System.Drawing.Size(473, 58);
            this.txtHostList.TabIndex = 2;
            this.txtHostList.Text = "example.com; tools.example";
            this.txtHostList.TextChanged += new System.EventHandler(this.txtHostList_TextChanged);
            this.txtHostList.Leave += new System.EventHandler(this.txtHostList_Leave);
            // 
            // gbResponseHeaders
            // 
            this.gbResponseHeaders.Controls.Add(this.cbFlagSetCookie);
            this.gbResponseHeaders.Controls.Add(this.txtSetResponseHeaderValue);
            this.gbResponseHeaders.Controls.Add(this.txtSetResponseHeader);
            this.gbResponseHeaders.Controls.Add(this.cbSetResponseHeader);
            this.gbResponseHeaders.Controls.Add(this.txtDeleteResponseHeader);
            this.gbResponseHeaders.Controls.Add(this.cbDeleteResponseHeader);
            this.gbResponseHeaders.Controls.Add(this.txtFlagResponseHeader);
            this.gbResponseHeaders.Controls.Add(this.cbFlagResponseHeader);
            this.gbResponseHeaders.Enabled = false;
            this.gbResponseHeaders.Location = new System.Drawing.Point(15, 682);
            this.gbResponseHeaders.Name = "gbResponseHeaders";
            this.gbResponseHeaders.Size = new System.Drawing.Size(493, 113);
            this.gbResponseHeaders.TabIndex = 11;
            this.gbResponseHeaders.TabStop = false;
            this.gbResponseHeaders.Text = "Response Headers";
            // 
            // cbFlagSetCookie
            // 
            this.cbFlagSetCookie.AutoSize = true;
            this.cbFlagSetCookie.Location = new System.Drawing.Point(12, 20);
            this.cbFlagSetCookie.Name = "cbFlagSetCookie";
            this.cbFlagSetCookie.Size = new System.Drawing.Size(177, 17);
            this.cbFlagSetCookie.TabIndex = 0;
            this.cbFlagSetCookie.Text = "Flag responses that set cookies";
            this.cbFlagSetCookie.UseVisualStyleBackColor = true;
            this.cbFlagSetCookie.CheckedChanged += new System.EventHandler(this.cbFlagSetCookie_CheckedChanged);
            // 
            // txtSetResponseHeaderValue
            // 
            this.txtSetResponseHeaderValue.Enabled = false;
            this.txtSetResponseHeaderValue.Location = new System.Drawing.Point(309, 87);
            this.txtSetResponseHeaderValue.Name = "txtSetResponseHeaderValue";
            this.txtSetResponseHeaderValue.Size = new System.Drawing.Size(176, 21);
            this.txtSetResponseHeaderValue.TabIndex = 7;
            this.txtSetResponseHeaderValue.TextChanged += new System.EventHandler(this.txtSetResponseHeaderValue_TextChanged);
            // 
            // txtSetResponseHeader
            // 
            this.txtSetResponseHeader.Enabled = false;
            this.txtSetResponseHeader.Location = new System.Drawing.Point(179, 87);
            this.txtSetResponseHeader.Name = "txtSetResponseHeader";
            this.txtSetResponseHeader.Size = new System.Drawing.Size(124, 21);
            this.txtSetResponseHeader.TabIndex = 6;
            this.txtSetResponseHeader.TextChanged += new System.EventHandler(this.txtSetResponseHeader_TextChanged);
            // 
            // cbSetResponseHeader
            // 
            this.cbSetResponseHeader.AutoSize = true;
            this.cbSetResponseHeader.Location = new System.Drawing.Point(12, 89);
            this.cbSetResponseHeader.Name = "cbSetResponseHeader";
            this.cbSetResponseHeader.Size = new System.Drawing.Size(129, 17);
            this.cbSetResponseHeader.TabIndex = 5;
            this.cbSetResponseHeader.Text = "Set response header ";
            this.cbSetResponseHeader.UseVisualStyleBackColor = true;
            this.cbSetResponseHeader.CheckedChanged += new System.EventHandler(this.cbSetResponseHeader_CheckedChanged);
            // 
            // txtDeleteResponseHeader
            // 
            this.txtDeleteResponseHeader.Enabled = false;
            this.txtDeleteResponseHeader.Location = new System.Drawing.Point(179, 64);
            this.txtDeleteResponseHeader.Name = "txtDeleteResponseHeader";
            this.txtDeleteResponseHeader.Size = new System.Drawing.Size(306, 21);
            this.txtDeleteResponseHeader.TabIndex = 4;
            this.txtDeleteResponseHeader.TextChanged += new System.EventHandler(this.txtDeleteResponseHeader_TextChanged);
            // 
            // cbDeleteResponseHeader
            // 
            this.cbDeleteResponseHeader.AutoSize = true;
            this.cbDeleteResponseHeader.Location = new System.Drawing.Point(12, 66);
            this.cbDeleteResponseHeader.Name = "cbDeleteResponseHeader";
            this.cbDeleteResponseHeader.Size = new System.Drawing.Size(146, 17);
            this.cbDeleteResponseHeader.TabIndex = 3;
            this.cbDeleteResponseHeader.Text = "Delete response headers";
            this.cbDeleteResponseHeader.UseVisualStyleBackColor = true;
            this.cbDeleteResponseHeader.CheckedChanged += new System.EventHandler(this.cbDeleteResponseHeader_CheckedChanged);
            // 
            // txtFlagResponseHeader
            // 
            this.txtFlagResponseHeader.Enabled = false;
            this.txtFlagResponseHeader.Location = new System.Drawing.Point(179, 41);
            this.txtFlagResponseHeader.Name = "txtFlagResponseHeader";
            this.txtFlagResponseHeader.Size = new System.Drawing.Size(306, 21);
            this.txtFlagResponseHeader.TabIndex = 2;
            this.txtFlagResponseHeader.TextChanged += new System.EventHandler(this.txtFlagResponseHeader_TextChanged);
            // 
            // cbFlagResponseHeader
            // 
            this.cbFlagResponseHeader.AutoSize = true;
            this.cbFlagResponseHeader.Location = new System.Drawing.Point(12, 43);
            this.cbFlagResponseHeader.Name = "cbFlagResponseHeader";
            this.cbFlagResponseHeader.Size = new System.Drawing.Size(163, 17);
            this.cbFlagResponseHeader.TabIndex = 1;
            this.cbFlagResponseHeader.Text = "Flag responses with headers";
            this.cbFlagResponseHeader.UseVisualStyleBackColor = true;
            this.cbFlagResponseHeader.CheckedChanged += new System.EventHandler(this.cbFlagResponseHeader_CheckedChanged);
            // 
            // lblIntro
            // 
            this.lblIntro.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.lblIntro.Location = new System.Drawing.Point(97, 30);
            this.lblIntro.Name = "lblIntro";
            this.lblIntro.Size = new System.Drawing.Size(336, 40);
            this.lblIntro.TabIndex = 12;
            this.lblIntro.Text = "Note: Filters on this page are a simple subset of the filtering FiddlerScript off" +
    "ers (click Rules > Customize Rules). ";
            this.lblIntro.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cbEnable
            // 
            this.cbEnable.AutoSize = true;
            this.cbEnable.Location = new System.Drawing.Point(15, 41);
            this.cbEnable.Name = "cbEnable";
            this.cbEnable.Size = new System.Drawing.Size(76, 17);
            this.cbEnable.TabIndex = 0;
            this.cbEnable.Text = "Use Filters";
            this.cbEnable.UseVisualStyleBackColor = true;
            this.cbEnable.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
            // 
            // gbProcess
            // 
            this.gbProcess.Controls.Add(this.cbxProcessID);
            this.gbProcess.Controls.Add(this.cbHideNonIE);
            this.gbProcess.Controls.Add(this.cbHideSvcHostTraffic);
            this.gbProcess.Controls.Add(this.cbProcessFilter);
            this.gbProcess.Enabled = false;
            this.gbProcess.Location = new System.Drawing.Point(15, 208);
            this.gbProcess.Name = "gbProcess";
            this.gbProcess.Size = new System.Drawing.Size(493, 66);
            this.gbProcess.TabIndex = 6;
            this.gbProcess.TabStop = false;
            this.gbProcess.Text = "Client Process";
            // 
            // cbxProcessID
            // 
            this.cbxProcessID.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxProcessID.Enabled = false;
            this.cbxProcessID.FormattingEnabled = true;
            this.cbxProcessID.Location = new System.Drawing.Point(147, 16);
            this.cbxProcessID.Name = "cbxProcessID";
            this.cbxProcessID.Size = new System.Drawing.Size(338, 21);
            this.cbxProcessID.Sorted = true;
            this.cbxProcessID.TabIndex = 1;
            this.cbxProcessID.DropDown += new System.EventHandler(this.cbxProcessID_DropDown);
            this.cbxProcessID.SelectionChangeCommitted += new System.EventHandler(this.cbxProcessID_SelectionChangeCommitted);
            // 
            // cbHideNonIE
            // 
            this.cbHideNonIE.AutoSize = true;
            this.cbHideNonIE.Location = new System.Drawing.Point(12, 43);
            this.cbHideNonIE.Name = "cbHideNonIE";
            this.cbHideNonIE.Size = new System.Drawing.Size(193, 17);
            this.cbHideNonIE.TabIndex = 2;
            this.cbHideNonIE.Text = "Show only Internet Explorer traffic";
            this.cbHideNonIE.UseVisualStyleBackColor = true;
            this.cbHideNonIE.CheckedChanged += new System.EventHandler(this.cbHideNonIE_CheckedChanged);
            // 
            // cbHideSvcHostTraffic
            // 
            this.cbHideSvcHostTraffic.AutoSize = true;
            this.cbHideSvcHostTraffic.Location = new System.Drawing.Point(284, 43);
            this.cbHideSvcHostTraffic.Name = "cbHideSvcHostTraffic";
            this.cbHideSvcHostTraffic.Size = new System.Drawing.Size(167, 17);
            this.cbHideSvcHostTraffic.TabIndex = 3;
            this.cbHideSvcHostTraffic.Text = "Hide traffic from Service Host";
            this.cbHideSvcHostTraffic.UseVisualStyleBackColor = true;
            this.cbHideSvcHostTraffic.CheckedChanged += new System.EventHandler(this.cbHideSvcHostTraffic_CheckedChanged);
            // 
            // cbProcessFilter
            // 
            this.cbProcessFilter.AutoSize = true;
            this.cbProcessFilter.Location = new System.Drawing.Point(12, 20);
            this.cbProcessFilter.Name = "cbProcessFilter";
            this.cbProcessFilter.Size = new System.Drawing.Size(132, 17);
            this.cbProcessFilter.TabIndex = 0;
            this.cbProcessFilter.Text = "Show only traffic from";
            this.cbProcessFilter.UseVisualStyleBackColor = true;
            this.cbProcessFilter.CheckedChanged += new System.EventHandler(this.cbProcessFilter_CheckedChanged);
            // 
            // btnActions
            // 
            this.btnActions.Image = ((System.Drawing.Image)(resources.GetObject("btnActions.Image")));
            this.btnActions.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnActions.Location = new System.Drawing.Point(439, 37);
            this.btnActions.Name = "btnActions";
            this.btnActions.Size = new System.Drawing.Size(69, 25);
            this.btnActions.TabIndex = 14;
            this.btnActions.Text = "Actions";
            this.btnActions.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnActions.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnActions.UseVisualStyleBackColor = true;
            this.btnActions.Click += new System.EventHandler(this.btnOptions_Click);
            this.btnActions.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnOptions_MouseDown);
            // 
            // mnuActions
            // 
            this.mnuActions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miRunFiltersNow,
            this.tsmiSplit1,
            this.tsmiLoad,
            this.tsmiSave,
            this.tsmiSplit2,
            this.tsmiHelp});
            this.mnuActions.Name = "mnuOptions";
            this.mnuActions.ShowImageMargin = false;
            this.mnuActions.Size = new System.Drawing.Size(141, 126);
            // 
            // miRunFiltersNow
            // 
            this.miRunFiltersNow.Name = "miRunFiltersNow";
            this.miRunFiltersNow.Size = new System.Drawing.Size(140, 22);
            this.miRunFiltersNow.Text = "&Run Filterset now";
            this.miRunFiltersNow.Click += new System.EventHandler(this.miRunFiltersNow_Click);
            // 
            // tsmiSplit1
            // 
            this.tsmiSplit1.Name = "tsmiSplit1";
            this.tsmiSplit1.Size = new System.Drawing.Size(137, 6);
            // 
            // tsmiLoad
            // 
            this.tsmiLoad.Name = "tsmiLoad";
            this.tsmiLoad.Size = new System.Drawing.Size(140, 22);
            this.tsmiLoad.Text = "&Load Filterset...";
            this.tsmiLoad.Click += new System.EventHandler(this.tsmiLoad_Click);
            // 
            // tsmiSave
            // 
            this.tsmiSave.Name = "tsmiSave";
            this.tsmiSave.Size = new System.Drawing.Size(140, 22);
            this.tsmiSave.Text = "&Save Filterset...";
            this.tsmiSave.Click += new System.EventHandler(this.tsmiSave_Click);
            // 
            // tsmiSplit2
            // 
            this.tsmiSplit2.Name = "tsmiSplit2";
            this.tsmiSplit2.Size = new System.Drawing.Size(137, 6);
            // 
            // tsmiHelp
            // 
            this.tsmiHelp.Name = "tsmiHelp";
            this.tsmiHelp.Size = new System.Drawing.Size(140, 22);
            this.tsmiHelp.Text = "&Help";
            this.tsmiHelp.Click += new System.EventHandler(this.tsmiHelp_Click);
            // 
            // FiltersEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.pnlInfoBar);
            this.Controls.Add(this.gbProcess);
            this.Controls.Add(this.btnActions);
            this.Controls.Add(this.cbEnable);
            this.Controls.Add(this.gbHosts);
            this.Controls.Add(this.gbBreakpoints);
            this.Controls.Add(this.lblIntro);
            this.Controls.Add(this.gbResponseHeaders);
            this.Controls.Add(this.gbRequestHeaders);
            this.Controls.Add(this.gbResponseCode);
            this.Controls.Add(this.gbResponseSize);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FiltersEditor";
            this.Size = new System.Drawing.Size(525, 785);
            this.pnlInfoBar.ResumeLayout(false);
            this.gbResponseSize.ResumeLayout(false);
            this.gbResponseSize.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtMaxSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMinSize)).EndInit();
            this.gbResponseCode.ResumeLayout(false);
            this.gbResponseCode.PerformLayout();
            this.gbBreakpoints.ResumeLayout(false);
            this.gbBreakpoints.PerformLayout();
            this.gbRequestHeaders.ResumeLayout(false);
            this.gbRequestHeaders.PerformLayout();
            this.gbHosts.ResumeLayout(false);
            this.gbHosts.PerformLayout();
            this.gbResponseHeaders.ResumeLayout(false);
            this.gbResponseHeaders.PerformLayout();
            this.gbProcess.ResumeLayout(false);
            this.gbProcess.PerformLayout();
            this.mnuActions.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
