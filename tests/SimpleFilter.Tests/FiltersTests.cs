/*
 * Tests the Filters tab and the SimpleFilter hooks in two ways. Check builds a FiltersObject from
 * a short settings string by reflection, runs a hand-built Session through the four hooks
 * directly, and compares the one mark it reads back. Other tests set the tab's controls through
 * Set and Action, then send real requests through the proxy to a local TestServer.
 * SimpleFilter.oFilters is static and shared with the host's loaded extension, so xUnit's new
 * instance per test resets it in the constructor and again in Dispose.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Fiddler;
using Xunit;

namespace SimpleFilter.Tests
{
    /// <summary>The Filters tab as the host joins it; each test leaves "Use Filters" off.</summary>
    public class FiltersTests : IDisposable
    {
        /// <summary>
        /// The request line Make falls back on; Check cases with an empty request field use it.
        /// </summary>
        private const string GET = "GET http://a.example/";
        /// <summary>
        /// For the private instance fields of FiltersObject and FiltersEditor read and written
        /// below.
        /// </summary>
        private const BindingFlags NonPublic = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// Its hook methods are called directly by Pass and by the heat-map and block tests.
        /// </summary>
        private static readonly SimpleFilter oExt = new SimpleFilter();    // its state is static, shared with the host's

        /// <summary>
        /// Last picks the most recently added tab if more than one is titled "Filters".
        /// </summary>
        private static TabPage Page => Host.UI.tabsViews.TabPages.Cast<TabPage>().Last(oPage => oPage.Text == "Filters");
        private static T C<T>(string sName) where T : Control => Host.Find<T>(Page, sName);
        /// <summary>
        /// The host's log box, read on the UI thread.
        /// </summary>
        private static string Log => Host.Ui(() => Host.Find<TextBox>(Host.UI, "txtLog").Text);

        public FiltersTests()
        {
            // Clears whatever an earlier test or the host left, before selecting the Filters page.
            Dispose();
            Host.Ui(() => Host.UI.tabsViews.SelectedTab = Page);
        }

        public void Dispose()
        {
            Host.Ui(() =>
            {
                // A fresh filterset has Enabled off; actUpdateUIFromFilters then copies it into
                // the editor's controls so the tab matches.
                SimpleFilter.oFilters = new FiltersObject();
                ((FiltersEditor)Page.Controls[0]).actUpdateUIFromFilters();
                // Moves the selection off the Filters page.
                Host.UI.tabsViews.SelectedIndex = 0;
            });
        }

        /// <summary>Sets the named controls as a user would: name, value, name, value...</summary>
        private static void Set(params object[] arrPairs)
        {
            Host.Ui(() =>
            {
                // Values come in name, value pairs; an odd count runs past the end of the array.
                for (int i = 0; i < arrPairs.Length; i += 2)
                {
                    // The control's type decides how the value is applied, so a value must be a
                    // bool for a CheckBox, an int for a ComboBox or NumericUpDown, and a string
                    // otherwise, or the cast throws; the plain Control case comes last because
                    // every control matches it.
                    switch (C<Control>((string)arrPairs[i]))
                    {
                        case CheckBox cb: cb.Checked = (bool)arrPairs[i + 1]; break;
                        case ComboBox cbx: cbx.SelectedIndex = (int)arrPairs[i + 1]; break;
                        case NumericUpDown nud: nud.Value = (int)arrPairs[i + 1]; break;
                        case Control oControl: oControl.Text = (string)arrPairs[i + 1]; break;
                    }
                }
            });
        }

        private static void Action(string sItem)
        {
            Host.Ui(() => C<Button>("btnActions").PerformClick());
            // Reads the editor's private mnuActions; "&" is removed so an item whose text has a
            // mnemonic marker still matches its plain name.
            ToolStripItem oItem = Host.Ui(() => ((ContextMenuStrip)typeof(FiltersEditor).GetField("mnuActions", NonPublic).GetValue(Page.Controls[0]))
                .Items.Cast<ToolStripItem>().FirstOrDefault(o => o.Text.Replace("&", "") == sItem));
            Assert.True(oItem != null, "No Actions item " + sItem);
            // Async, because the Save and Load items open file dialogs that would block a
            // synchronous call.
            Host.UiAsync(() => oItem.PerformClick());
        }

        /// <summary>A Session from "METHOD url" and header lines (default GET), and "status", header lines, blank line, body (default 200 OK).</summary>
        private static Session Make(string sRequest = "", string sResponse = "", string sProcess = "")
        {
            // Splits at the first blank line into status-with-headers and body; the count of 2
            // keeps any later blank line inside the body, so "200 OK\n\nabcd" gives "200 OK" and
            // "abcd", and "304 Not Modified" gives no body.
            string[] arrResponse = ((sResponse == "") ? "200 OK" : sResponse).Split(new[] { "\n\n" }, 2, StringSplitOptions.None);
            Session oS = new Session(HTTPRequestHeaders.Parse((sRequest == "") ? GET : sRequest), null) { responseBodyBytes = Encoding.UTF8.GetBytes(arrResponse.ElementAtOrDefault(1) ?? "") };
            oS.oResponse.headers = HTTPResponseHeaders.Parse("HTTP/1.1 " + arrResponse[0]);
            // Tests pass the process as "name:pid"; an empty field leaves the flag unset.
            oS["x-ProcessInfo"] = (sProcess == "") ? null : sProcess;
            return oS;
        }

        /// <summary>An enabled filterset with the settings "field" (true) or "field=value" (lists split by commas), split by spaces.</summary>
        private static FiltersObject Filters(string sSettings)
        {
            // Enabled, so that the hooks act on the settings.
            FiltersObject oFilters = new FiltersObject { Enabled = true };
            foreach (string sSetting in sSettings.Split(' '))
            {
                // The part before "=" names the field and the part after is its value; values
                // cannot hold spaces, since spaces separate the settings.
                FieldInfo oField = typeof(FiltersObject).GetField(sSetting.TrimAfter('='), NonPublic);
                Type oType = oField.FieldType;
                string sValue = sSetting.TrimBefore('=');
                // A bare name sets a bool field to true; enums are parsed by name
                // ("iFilterActions=Flag"), a HostList is built from the text, a string[] is split
                // at commas ("arrURLHide=a,REGEX:b" gives "a" and "REGEX:b"), and anything else is
                // converted, such as "7" to an int.
                oField.SetValue(oFilters, !sSetting.Contains("=") ? true : oType.IsEnum ? Enum.Parse(oType, sValue) : (oType == typeof(HostList)) ? new HostList(sValue)
                    : (oType == typeof(string[])) ? sValue.Split(',') : Convert.ChangeType(sValue, oType));
            }
            return oFilters;
        }

        /// <summary>Runs the Session through the hooks in the host's order.</summary>
        private static Session Pass(Session oS)
        {
            // The same hook order the host uses: request headers, request tampering, response
            // headers, then response tampering.
            oExt.OnPeekAtRequestHeaders(oS);
            oExt.AutoTamperRequestBefore(oS);
            oExt.OnPeekAtResponseHeaders(oS);
            oExt.AutoTamperResponseBefore(oS);
            return oS;
        }

        /// <summary>Each case is "settings|request|response|process|mark", the mark being ui-hide (less "FiltersTab>"), ui-bold or a breakpoint.</summary>
        private static void Check(params string[] arrCases)
        {
            foreach (string[] arrCase in arrCases.Select(sCase => sCase.Split('|')))
            {
                // Each case swaps in its own filterset.
                SimpleFilter.oFilters = Filters(arrCase[0]);
                Session oS = Pass(Make(arrCase[1], arrCase[2], arrCase[3]));
                // Takes ui-hide first, then ui-bold, with the "FiltersTab>" prefix removed, then
                // x-breakrequest, then x-breakresponse, and "" when none is set; a host-list Flag
                // case therefore reads "Host".
                string sMark = (oS["ui-hide"] ?? oS["ui-bold"])?.Replace("FiltersTab>", "") ?? oS["x-breakrequest"] ?? oS["x-breakresponse"] ?? "";
                Assert.True(arrCase[4] == sMark, String.Join("|", arrCase) + " gave " + sMark);
            }
        }

        /// <summary>Sends the request, with the flags given as name, value pairs, through the host's pipeline and waits for it.</summary>
        private static Session Send(string sRequest, string sBody = "", params string[] arrFlags)
        {
            StringDictionary oFlags = new StringDictionary();
            // Flags come as name, value pairs, such as x-overrideHost or x-ProcessInfo.
            for (int i = 0; i < arrFlags.Length; i += 2) oFlags[arrFlags[i]] = arrFlags[i + 1];
            Session oS = FiddlerApplication.oProxy.SendRequest(HTTPRequestHeaders.Parse(sRequest), Encoding.UTF8.GetBytes(sBody), oFlags);
            Host.WaitFor(() => oS.state == SessionStates.Done, "the session", false);
            return oS;
        }

        /// <summary>Exit and next start as the host does them: OnBeforeUnload, then OnLoad in a fresh process.</summary>
        private static void Restart()
        {
            Host.Ui(() =>
            {
                // New instances are enough because the state is static; oFilters is cleared
                // between unload and load, so OnLoad has to restore settings from what the unload
                // wrote.
                new SimpleFilter().OnBeforeUnload();
                SimpleFilter.oFilters = new FiltersObject();
                new SimpleFilter().OnLoad();
            });
        }

        [Fact]
        public void ChangedFiltersCarryOverToTheNextStartUnlessResetOnRestart()
        {
            // The carry-over file lives in the Filters config folder and is deleted in the finally
            // block.
            string sFile = CONFIG.GetPath("Filters") + "LastSession.ffx", sCarried = "[FILTERS] Previously enabled filters have been carried over";
            try
            {
                Set("cbEnable", true, "cbHide304", true, "cbProcessFilter", true);
                Host.Ui(() =>
                {
                    ComboBox cbxProcessID = C<ComboBox>("cbxProcessID");
                    // Raising OnDropDown fills the list; item 0 is the unknown or remote entry,
                    // and committing it turns on the process filter.
                    Host.Raise(cbxProcessID, "OnDropDown", EventArgs.Empty);
                    cbxProcessID.SelectedIndex = 0;    // "(Unknown / Remote Processes)"
                    Host.Raise(cbxProcessID, "OnSelectionChangeCommitted", EventArgs.Empty);
                    // The tab's image shows that filters are in use.
                    Assert.Equal("checked", Page.ImageKey);
                });
                // With the unknown or remote entry chosen, a Session from a named local process is
                // hidden.
                Assert.Equal("FiltersTab>HideProcess", Pass(Make("", "", "chrome:5678"))["ui-hide"]);
                Restart();
                Assert.True(File.Exists(sFile) && Log.Contains(sCarried));
                // Use Filters and Hide 304s carry over, but the process filter comes back off.
                Host.Ui(() => Assert.True(C<CheckBox>("cbEnable").Checked && C<CheckBox>("cbHide304").Checked && !C<CheckBox>("cbProcessFilter").Checked && Page.ImageKey == "checked"));
                Assert.NotNull(Pass(Make("", "304 Not Modified"))["ui-hide"]);
                Assert.Null(Pass(Make("", "", "chrome:5678"))["ui-hide"]);    // a process id lasts only as long as its process

                // With ResetOnRestart set, the carry-over message is absent and Use Filters comes
                // back off, while Hide 304s stays checked but has no effect.
                FiddlerApplication.Prefs.SetBoolPref("fiddler.filters.ResetOnRestart", true);
                // Only log text written after this point is checked.
                int iLogLength = Log.Length;
                Restart();
                Assert.DoesNotContain(sCarried, Log.Substring(iLogLength));
                Host.Ui(() => Assert.True(!C<CheckBox>("cbEnable").Checked && C<CheckBox>("cbHide304").Checked && Page.ImageKey == "unchecked"));
                Assert.Null(Pass(Make("", "304 Not Modified"))["ui-hide"]);
            }
            finally
            {
                FiddlerApplication.Prefs.SetBoolPref("fiddler.filters.ResetOnRestart", false);
                File.Delete(sFile);
            }
        }

        [Fact]
        public void RequestFiltersSetOnTheTabActOnSessionsTheHostSends()
        {
            using (TestServer oServer = new TestServer())
            {
                string sServer = "http://127.0.0.1:" + oServer.iPort;
                Set("cbEnable", true, "cbxHostAction", 1, "txtHostList", "example.com; tools.example");
                // The host list typed into the box is not applied yet: the unsaved label shows and
                // hlHosts is still empty.
                Host.Ui(() => Assert.True(C<Label>("lblUnsaved").Visible && SimpleFilter.oFilters.hlHosts.ToString() == ""));
                // Clicking the label applies the typed list.
                Host.Ui(() => Host.Raise(C<Label>("lblUnsaved"), "OnClick", EventArgs.Empty));    // "Changes not yet saved."
                Set("cbURLNotContains", true, "txtURLNotContains", "/private", "cbFlagRequestHeader", true, "txtFlagRequestHeader", "X-Flag",
                    "cbDeleteRequestHeader", true, "txtDeleteRequestHeader", "X-Remove", "cbSetRequestHeader", true, "txtSetRequestHeader", "X-Set: 1",
                    "cbBreakPost", true, "cbProcessFilter", true);
                Host.Ui(() =>
                {
                    // Once the list is applied the label hides, and the "X-Set: 1" typed into the
                    // header box is split so that "1" moves to the value box.
                    Assert.True(!C<Label>("lblUnsaved").Visible && C<TextBox>("txtSetRequestHeaderValue").Text == "1");
                    ComboBox cbxProcessID = C<ComboBox>("cbxProcessID");
                    Host.Raise(cbxProcessID, "OnDropDown", EventArgs.Empty);
                    string sOwn = Process.GetCurrentProcess().ProcessName + ":" + Process.GetCurrentProcess().Id;
                    // This process's entry is found by its first word, "name:pid", and is followed
                    // by entry 0.
                    foreach (int iItem in new[] { cbxProcessID.Items.Cast<string>().ToList().FindIndex(sItem => sItem.Split(' ')[0] == sOwn), 0 })
                    {
                        cbxProcessID.SelectedIndex = iItem;    // this process, then "(Unknown / Remote Processes)"
                        Host.Raise(cbxProcessID, "OnSelectionChangeCommitted", EventArgs.Empty);
                        // Entry 0 stores a PID of 0; this process's entry stores its own Id.
                        Assert.Equal((iItem == 0) ? 0 : Process.GetCurrentProcess().Id, SimpleFilter.oFilters.iShowOnlyPID);
                    }
                });

                // Header lines follow the request line, separated by "\n".
                Session oPost = Send("POST " + sServer + "/form\nX-Remove: 1\nX-Flag: 1", "a=1");
                // The request the server received shows X-Set added and X-Remove deleted, while
                // the Session is bolded for X-Flag and broken on as a POST.
                Assert.True(oServer.queRequests.TryDequeue(out var oRequest));
                Assert.Equal(new[] { "1", null, "requestheader", "BreakPost" }, new[] { oRequest.Headers["X-Set"], oRequest.Headers["X-Remove"], oPost["ui-bold"], oPost["x-breakrequest"] });
                Session[] arrHidden = { Send("GET http://tools.example/", "", "x-overrideHost", sServer.Substring(7)), Send("GET " + sServer + "/private/a"),
                    Send("GET " + sServer + "/", "", "x-ProcessInfo", "chrome:5678") };
                Assert.Equal(new[] { "FiltersTab>HideHost", "FiltersTab>HideURL", "FiltersTab>HideProcess" }, arrHidden.Select(oS => oS["ui-hide"]));
                Host.UI.actRemoveRange(new[] { oPost });
            }
        }

        [Fact]
        public void ResponseFiltersSetOnTheTabActOnSessionsTheHostSends()
        {
            using (TestServer oServer = new TestServer())
            {
                string sUrl = "GET http://127.0.0.1:" + oServer.iPort + "/";
                // With a size limit of 1, the 1001-byte body sent later is hidden as too large.
                Set("cbEnable", true, "cbHideLargerThan", true, "txtMaxSize", 1, "cbFlagSetCookie", true, "cbFlagResponseHeader", true, "txtFlagResponseHeader", "X-Debug",
                    "cbDeleteResponseHeader", true, "txtDeleteResponseHeader", "X-Remove", "cbSetResponseHeader", true, "txtSetResponseHeader", "X-Set: 2",
                    "cbBlockImages", true);
                // The server adds one header for each response rule set above.
                foreach (string sName in new[] { "Set-Cookie", "X-Debug", "X-Remove" }) oServer.oExtraHeaders.Add(sName, "1");
                Session oPage = Send(sUrl);
                // Set-Cookie makes the Session italic and X-Debug makes it bold; X-Set is added as
                // "2" and X-Remove is deleted, so it reads "".
                Assert.Equal(new[] { "FlagSetCookie", "responseheader", "2", "" }, new[] { oPage["ui-italic"], oPage["ui-bold"], oPage.oResponse["X-Set"], oPage.oResponse["X-Remove"] });
                oServer.sContentType = "image/png";
                Session oImage = Send(sUrl);
                // An image response is replaced with the block status, an empty body and no
                // Content-Type.
                Assert.Equal("404 Fiddler Blocked using Filter", oImage.oResponse.headers.HTTPResponseStatus);
                Assert.True(oImage.responseBodyBytes.Length == 0 && !oImage.oResponse.headers.Exists("Content-Type"));
                oServer.sContentType = "text/plain";
                oServer.sBody = new string('x', 1001);
                Assert.Equal("FiltersTab>MaxSize", Send(sUrl)["ui-hide"]);
                Host.UI.actRemoveRange(new[] { oPage, oImage });
            }
        }

        [Fact]
        public void ActionsMenuRunsSavesLoadsTheFiltersetAndOpensHelp()
        {
            Session[] arrSessions = { Make(), Make("", "304 Not Modified") };
            // A response time of 400 ms falls in the band that the heat map colours "#FFFFD9".
            arrSessions[0].Timers.ServerDoneResponse = arrSessions[0].Timers.FiddlerBeginRequest.AddMilliseconds(400);
            string sSaz = Path.Combine(Host.sRoot, "filters-" + Guid.NewGuid().ToString("N") + ".saz");
            Utilities.WriteSessionArchive(sSaz, arrSessions, null, false);
            Host.UI.AddSessions(arrSessions = Utilities.ReadSessionArchive(sSaz, false));    // as the host opens a .saz at start
            Set("cbEnable", true, "cbHide304", true, "cbHeatmap", true);
            Action("Run Filterset now");
            // Running the filterset takes the hidden 304 out of the list.
            Host.WaitFor(() => !Host.UI.GetAllSessions().Contains(arrSessions[1]), "the 304 to leave the list");
            Assert.True(Host.Ui(() => Host.UI.GetAllSessions().Contains(arrSessions[0])) && arrSessions[0]["ui-backcolor"] == "#FFFFD9");
            Assert.Equal("The current Filterset has been applied to the Web Sessions list.", Host.Ui(() => Host.Find<StatusBar>(Host.UI, "sbStatus").Text));
            Host.UI.actRemoveRange(arrSessions);

            // A new folder for each run, so an existing file never answers the wait.
            string sFile = Path.Combine(Directory.CreateDirectory(Path.Combine(Host.sRoot, "ffx-" + Guid.NewGuid().ToString("N"))).FullName, "mine.ffx");
            Action("Save Filterset...");
            Host.AnswerFileDialog("Save Filterset", sFile);
            Host.WaitFor(() => File.Exists(sFile), "the saved filterset");
            // Hide 304s is unchecked before each load, so seeing it checked again shows that the
            // file was read; the Reload item names the last file used.
            foreach (string sItem in new[] { "Load Filterset...", "Reload 'mine.ffx'" })
            {
                Set("cbHide304", false);
                Action(sItem);
                if (sItem.StartsWith("Load")) Host.AnswerFileDialog("Load Filterset", sFile);
                Host.WaitFor(() => C<CheckBox>("cbHide304").Checked, sItem);
            }
            Action("Help");
            // Help writes the link it launches to the log.
            Host.WaitFor(() => Log.Contains("Launching hyperlink: https://docs.fiddler.example/REDIR/FiltersHelp"), "the help link");
        }

        [Fact]
        public void URLListsTakePlainRegexAndExactEntries()
        {
            // Show-only and hide prefixes for the case strings.
            const string sShow = "bShowOnlyIfURLContains arrURLShowOnly=", sHide = "bHideIfURLContains arrURLHide=";
            // Plain entries match anywhere in the URL regardless of case, and one matching entry
            // in a list is enough; REGEX: entries are patterns and EXACT: entries must equal the
            // whole URL; an invalid pattern like "REGEX:(" is passed over, so "api" next to it
            // still shows the Session, while alone it marks ShowOnlyURL.
            Check(sShow + "/x,api|GET http://A.example/API/1|||", sShow + "/x|GET http://A.example/API/1|||ShowOnlyURL", sHide + "api|GET http://A.example/API/1|||HideURL",
                sShow + @"REGEX:^http://a\.example/\d+$|GET http://a.example/42|||", sShow + @"REGEX:^http://a\.example/\d+$|GET http://a.example/x42|||ShowOnlyURL",
                sHide + @"REGEX:\d$|GET http://a.example/42|||HideURL", sShow + "EXACT:http://a.example/||||", sShow + "EXACT:http://a.example/|GET http://a.example/more|||ShowOnlyURL",
                sHide + "EXACT:http://a.example/||||HideURL", sHide + "EXACT:http://a.example/|GET http://a.example/more|||",
                sShow + "REGEX:(,api|GET http://a.example/api|||", sShow + "REGEX:(|GET http://a.example/api|||ShowOnlyURL");
        }

        [Fact]
        public void HostListHidesShowsOnlyOrFlagsTheListedHosts()
        {
            // A plain host and a wildcard host with a port, split at the comma.
            const string sList = "hlHosts=example.com,*.tools.example:8080 iFilterActions=";
            // Host names match regardless of case, a plain name does not cover its subdomains, and
            // the wildcard entry needs its port; ShowOnly marks others NoShowHost, Flag bolds as
            // "Host" even with an explicit :80, and None marks nothing.
            Check(sList + "Hide|GET http://EXAMPLE.com/|||HideHost", sList + "Hide|GET http://www.example.com/|||", sList + "Hide|GET http://a.tools.example:8080/|||HideHost",
                sList + "Hide|GET http://a.tools.example/|||", sList + "ShowOnly|GET http://other.example/|||NoShowHost", sList + "ShowOnly|GET http://example.com/|||",
                sList + "Flag|GET http://example.com:80/|||Host", sList + "None|GET http://example.com/|||");
        }

        [Fact]
        public void ZoneProcessAndBreakpointFiltersMarkTheirSessions()
        {
            // Zone 1 keeps the dotless intranet host and hides a.example, while zone 2 hides
            // intranet; the PID filter hides other processes; HideNonIE hides any process but
            // iexplore, and one with no process too, unless the User-Agent has MSIE; the last four
            // cases read breakpoint flags.
            Check("iShowOnlyZone=1|GET http://intranet/|||", "iShowOnlyZone=1||||HideInternet", "iShowOnlyZone=2|GET http://intranet:80/|||HideIntranet",
                "bShowOnlyPID iShowOnlyPID=5678|||chrome:5678|", "bShowOnlyPID iShowOnlyPID=5678|||chrome:1|HideProcess",
                "bHideNonIE|||iexplore:1|", "bHideNonIE|||chrome:1|HideNonIE", "bHideNonIE||||HideNonIE", "bHideNonIE|" + GET + "\nUser-Agent: Mozilla/4.0 (compatible; MSIE 8.0)|||",
                "bHideSvcHost|||svchost:900|HideSvcHost", "bBreakQueryString|GET http://a.example/?q=1|||BreakQuery", "bBreakQueryString||||",
                "bBreakXHR|" + GET + "\nX-Requested-With: XMLHttpRequest|||BreakXHR", "bBreakContentType sBreakContentType=json||200 OK\nContent-Type: application/json||BreakContentType");
        }

        [Fact]
        public void ResponseFiltersHideByStatusContentTypeAndSize()
        {
            const string sType = "||200 OK\nContent-Type: ";
            // 204 counts as success, 299 is still 2xx, and 304 is not a redirect, while Hide401
            // also covers 407; response types 1 to 7 mark only non-matching types, except 7, which
            // marks images; MinSize 5 hides a 4-byte body but keeps a 5-byte one.
            Check("bHideSuccess||204 No Content||HideSuccess", "bHideNon2xx||404 Not Found||HideNon2xx", "bHideNon2xx||299 OK||", "bHide304||304 Not Modified||Hide304",
                "bHideRedirects||307 Temporary Redirect||HideRedir", "bHideRedirects||304 Not Modified||", "bHide401||407 Proxy Authentication Required||Hide401",
                "iResponseType=1" + sType + "text/html||notimg", "iResponseType=1" + sType + "image/png||", "iResponseType=2" + sType + "image/png||nothtml",
                "iResponseType=3" + sType + "text/html||notcss", "iResponseType=4" + sType + "text/css||notscript", "iResponseType=5" + sType + "application/json||notxml",
                "iResponseType=6" + sType + "text/xml||notjson", "iResponseType=7" + sType + "image/gif||img", "iResponseType=7" + sType + "text/xml||",
                "bUseMinSize iMinSize=5||200 OK\n\nabcd||MinSize", "bUseMinSize iMinSize=5||200 OK\n\nabcde||");
        }

        [Fact]
        public void HeatMapColoursByResponseTime()
        {
            // Bands traced through: below 0 and 50 to 299 ms get no colour, 0 has its own, then 1
            // to 24, 25 to 49, 300 to 499, 500 to 749, 750 to 1249, and 1250 and up.
            foreach (var (iMs, sColour) in new[] { (-1, null), (0, "#87FFBA"), (1, "#C2FFDC"), (24, "#C2FFDC"), (25, "#E8FFF2"), (50, null), (299, null),
                (300, "#FFFFD9"), (500, "#FFE1E6"), (750, "#FF9CBD"), (1249, "#FF9CBD"), (1250, "#FF1E00") })
            {
                Session oS = Make();
                oS.Timers.FiddlerBeginRequest = DateTime.Now;
                oS.Timers.ServerDoneResponse = oS.Timers.FiddlerBeginRequest.AddMilliseconds(iMs);
                SimpleFilter.oFilters = Filters("bHeatMap");
                Assert.True(sColour == Pass(oS)["ui-backcolor"], iMs + " ms");
                // Cleared so that the error hook is seen to set the same colour itself.
                oS["ui-backcolor"] = null;
                oExt.OnBeforeReturningError(oS);
                Assert.Equal(sColour, oS["ui-backcolor"]);
            }
        }

        [Fact]
        public void BlockPageWipesTheResponseUnlessItWasStreamed()
        {
            // Each case is the block setting, a matching response and whether it was streamed.
            foreach (var (sSetting, sResponse, bStreamed) in new[] { ("bBlockCSS", "200 OK\nContent-Type: text/css", false), ("bBlockImages", "200 OK\nContent-Type: image/gif", false),
                ("bBlockFlash", "200 OK\nContent-Type: application/x-shockwave-flash", true), ("bBlockScript", "304 Not Modified\nContent-Type: text/javascript", true) })
            {
                Session oS = Make("", sResponse + "\nX-Keep: 1\n\nbody");
                oS.UNSTABLE_SetBitFlag(SessionFlags.ResponseStreamed, bStreamed);
                SimpleFilter.oFilters = Filters(sSetting);
                oExt.AutoTamperResponseBefore(oS);
                // Both kinds get the block status and Cache-Control; an unstreamed response also
                // loses its other headers and body, while a streamed one keeps X-Keep and its
                // 4-byte body and has bBufferResponse set.
                Assert.Equal(new object[] { "404 Fiddler Blocked using Filter", "max-age=1, must-revalidate", bStreamed, bStreamed ? 4 : 0, bStreamed },
                    new object[] { oS.oResponse.headers.HTTPResponseStatus, oS.oResponse["Cache-Control"], oS.oResponse.headers.Exists("X-Keep"), oS.responseBodyBytes.Length, oS.bBufferResponse });
            }
        }

        [Fact]
        public void FiltersetSurvivesTheFfxRoundTrip()
        {
            // Settings of each field kind Filters can set: bool, int, enum, HostList, string and
            // string[].
            FiltersObject oSaved = Filters("bHide304 iMinSize=7 iFilterActions=Flag hlHosts=example.com,*.tools.example:8080 sSetRequestHeaderValue=a:b arrURLHide=a,REGEX:b"), oLoaded = new FiltersObject();
            string sFile = Path.Combine(Host.sRoot, "roundtrip-" + Guid.NewGuid().ToString("N"), "set.ffx");
            // The folder does not exist yet, so the save has to create it.
            oSaved.SaveToFile(sFile);
            oLoaded.LoadFromFile(sFile);
            // Loading a missing file does not throw and leaves the loaded values as they were.
            oLoaded.LoadFromFile(sFile + ".missing");
            // Every private field is compared except the dirty flag.
            FieldInfo[] arrFields = typeof(FiltersObject).GetFields(NonPublic).Where(oField => oField.Name != "_bFilterListIsDirty").ToArray();
            // Arrays are joined with spaces so that their contents, not their references, are
            // compared; other values are compared as text.
            Func<FiltersObject, string> fnShow = oFilters => String.Join("; ", arrFields.Select(oField => oField.Name + "=" + ((oField.GetValue(oFilters) is string[] arrValue) ? String.Join(" ", arrValue) : oField.GetValue(oFilters))));
            Assert.Equal(fnShow(oSaved), fnShow(oLoaded));
        }
    }
}
