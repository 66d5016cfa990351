/*
 * Connects a set of user-chosen filtering rules to Fiddler's session pipeline and to a Filters tab
 * in its UI. Fiddler calls the interface methods at each stage of a session. Those with work to do
 * return at once when the shared static rule set is disabled, and otherwise pass the session to
 * private filter steps. Those steps hide sessions, make them bold, italic or colored through
 * session flags, set breakpoint flags, strip or set headers, or turn a response into a 404 block
 * page. RunFiltersNow replays the same steps over sessions already captured, and OnLoad restores
 * the rules that OnBeforeUnload saved at shutdown.
 */
using System;
using System.IO;
using System.Net;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

using Fiddler;


namespace SimpleFilter
{
    /// <summary>
    /// All state is static, so the instance hooks Fiddler calls and the static RunFiltersNow work
    /// on one shared rule set, tab and editor.
    /// </summary>
    public class SimpleFilter : Fiddler.IAutoTamper3
    {
        // Filtering rules
        internal static FiltersObject oFilters = new FiltersObject();

        // Tab which is added to the window
        internal static TabPage myTabPage;

        // Primary control on the Tab
        private static FiltersEditor oEditor;

        /// <summary>
        /// Colors a session by the time from Fiddler starting the request to the server finishing
        /// the response; faster bands are green, slower ones yellow through red.
        /// </summary>
        private static void DoHeatMap(Session oS)
        {
            // For example, 30 ms fails the <1 and <25 tests and matches <50, giving #E8FFF2; 100
            // ms falls in the 50–300 band and gets no flag; 2000 ms gets #FF1E00.
            TimeSpan ts = (oS.Timers.ServerDoneResponse - oS.Timers.FiddlerBeginRequest);

            // Ignore timing records with negative numbers
            if (ts.TotalMilliseconds < 0)
            {
                // A negative span is not a valid interval, so the row keeps whatever color it
                // already had.
                return;
            }
            else if (ts.TotalMilliseconds < 1)
            {
                oS.oFlags["ui-backcolor"] = "#87FFBA";
            }
            else if (ts.TotalMilliseconds < 25)
            {
                oS.oFlags["ui-backcolor"] = "#C2FFDC";
            }
            else if (ts.TotalMilliseconds < 50)
            {
                oS.oFlags["ui-backcolor"] = "#E8FFF2";
            }
            else if (ts.TotalMilliseconds < 300)
            {
                // Don't color this anything
            }
            else if (ts.TotalMilliseconds < 500)
            {
                oS.oFlags["ui-backcolor"] = "#FFFFD9";
            }
            else if (ts.TotalMilliseconds < 750)
            {
                oS.oFlags["ui-backcolor"] = "#FFE1E6";
            }
            else if (ts.TotalMilliseconds < 1250)
            {
                oS.oFlags["ui-backcolor"] = "#FF9CBD";
            }
            else
            {
                oS.oFlags["ui-backcolor"] = "#FF1E00";
            }
        }

        /// <summary>
        /// Replays the live pipeline on already-captured sessions, in the order Fiddler would call
        /// the hooks: request headers, request, response headers, response. The Enabled switch is
        /// not checked here.
        /// </summary>
        internal static void RunFiltersNow(Session[] oSessions)
        {
            try
            {
                foreach (Session oS in oSessions)
                {
                    // The per-session catch means one session that throws skips its remaining
                    // steps, while the other sessions are still filtered.
                    try
                    {
                        FilterOnRequestHeaders(oS);
                        FilterRequest(oS);
                        FilterOnResponseHeaders(oS);
                        FilterResponse(oS);
                    }
                    catch (Exception)
                    {
                    }
                }
                // Redraws the rows so that the flags just set become visible.
                FiddlerApplication.UI.RefreshRange(oSessions);
                FiddlerApplication.UI.SetStatusText("The current Filterset has been applied to the Web Sessions list.");
            }
            catch (Exception)
            {
            } // Eat exceptions
        }

        // Stub which we must implement but does not do anything.
        public void AutoTamperRequestAfter(Session oSession)
        {
        }

        // Stub which we must implement but does not do anything.
        public void AutoTamperResponseAfter(Session oSession)
        {
        }

        /// <summary>
        /// Only the process filter and the heat map apply to error responses that Fiddler generates
        /// itself.
        /// </summary>
        public void OnBeforeReturningError(Session oSession)
        {
            if (!oFilters.Enabled)
            {
                return;
            }

            // A session hidden by process gets no heat-map color.
            if (ShouldHideByProcess(oSession))
            {
                return;
            }

            if (oFilters.bHeatMap)
            {
                DoHeatMap(oSession);
            }
        }

        /// <summary>
        /// Returns true after setting ui-hide when the PID filter is on and the session came from
        /// another process, so callers can stop at once.
        /// </summary>
        private static bool ShouldHideByProcess(Session oSession)
        {
            // Hide by PID filter
            if (oFilters.bShowOnlyPID && (oSession.LocalProcessID != oFilters.iShowOnlyPID))
            {
                oSession["ui-hide"] = "FiltersTab>HideProcess";
                return true;
            }

            return false;
        }

        /// <summary>
        /// Deletes first, then sets, so a header that is in the delete list and is also the one to
        /// set ends up with the set value.
        /// </summary>
        private static void FilterRequest(Session oSession)
        {
            if (oSession.oRequest == null || oSession.oRequest.headers == null)
            {
                return;
            }

            if (oFilters.bDeleteRequestHeader)
            {
                oSession.oRequest.headers.RemoveRange(oFilters.arrDeleteRequestHeaders);
            }

            // An empty header name is skipped even when the option is on.
            if (oFilters.bSetRequestHeader && (oFilters.sSetRequestHeader.Length > 0))
            {
                oSession.oRequest[oFilters.sSetRequestHeader] = oFilters.sSetRequestHeaderValue;
            }
        }

        /// <summary>
        /// Applies the same delete-then-set order to response headers.
        /// </summary>
        private static void FilterOnResponseHeaders(Session oSession)
        {
            if (oFilters.bDeleteResponseHeader)
            {
                oSession.oResponse.headers.RemoveRange(oFilters.arrDeleteResponseHeaders);
            }

            if (oFilters.bSetResponseHeader && (oFilters.sSetResponseHeader.Length > 0))
            {
                oSession.oResponse[oFilters.sSetResponseHeader] = oFilters.sSetResponseHeaderValue;
            }
        }

        /// <summary>
        /// Order matters here: blocking rules run first, then size, heat map, content type and
        /// status, and flagging last. Each hide returns, so later rules never see a session that is
        /// already hidden.
        /// </summary>
        private static void FilterResponse(Session oSession)
        {
            if (oSession.oResponse == null || oSession.oResponse.headers == null)
            {
                return;
            }

            // True asks for the headers and body to be replaced, because the full response is
            // available at this stage. RunBlockingFilters downgrades this for streamed responses.
            RunBlockingFilters(oSession, true);

            // Max size is tested before min size, and a session with no body bytes skips both.
            // With iMaxSize 1000, a 1500-byte body is hidden and never gets a heat-map color.
            if (oFilters.bUseMaxSize && (oSession.responseBodyBytes != null) && (oSession.responseBodyBytes.Length > oFilters.iMaxSize))
            {
                oSession["ui-hide"] = "FiltersTab>MaxSize";
                return;
            }
            else if (oFilters.bUseMinSize && (oSession.responseBodyBytes != null) && (oSession.responseBodyBytes.Length < oFilters.iMinSize))
            {
                oSession["ui-hide"] = "FiltersTab>MinSize";
                return;
            }

            // Only sessions that pass the size filters are colored.
            if (oFilters.bHeatMap)
            {
                DoHeatMap(oSession);
            }

            // Zero means no content-type filter is selected.
            if (oFilters.iResponseType > 0)
            {
                switch (oFilters.iResponseType)
                {
                    case (int)ResponseTypes.HideNonImages:
                        // A substring test on Content-Type, so "image/png" and "image/gif" both
                        // count as images.
                        if (!oSession.oResponse.headers.ExistsAndContains("Content-Type", "image/"))
                        {
                            oSession["ui-hide"] = "FiltersTab>notimg";
                            return;
                        }
                        break;
                    case (int)ResponseTypes.HideNonHTML:
                        if (!oSession.oResponse.headers.ExistsAndContains("Content-Type", "html"))
                        {
                            oSession["ui-hide"] = "FiltersTab>nothtml";
                            return;
                        }
                        break;
                    case (int)ResponseTypes.HideNonCSS:
                        if (!oSession.oResponse.headers.ExistsAndContains("Content-Type", "text/css"))
                        {
                            oSession["ui-hide"] = "FiltersTab>notcss";
                            return;
                        }
                        break;
                    case (int)ResponseTypes.HideNonScript:
                        if (!oSession.oResponse.headers.ExistsAndContains("Content-Type", "script"))
                        {
                            oSession["ui-hide"] = "FiltersTab>notscript";
                            return;
                        }
                        break;
                    case (int)ResponseTypes.HideNonXML:
                        if (!oSession.oResponse.headers.ExistsAndContains("Content-Type", "xml"))
                        {
                            oSession["ui-hide"] = "FiltersTab>notxml";
                            return;
                        }
                        break;
                    case (int)ResponseTypes.HideNonJSON:
                        if (!oSession.oResponse.headers.ExistsAndContains("Content-Type", "json"))
                        {
                            oSession["ui-hide"] = "FiltersTab>notjson";
                            return;
                        }
                        break;
                    // The inverse of HideNonImages: it hides image responses and keeps everything
                    // else.
                    case (int)ResponseTypes.HideImages:
                        if (oSession.oResponse.headers.ExistsAndContains("Content-Type", "image/"))
                        {
                            oSession["ui-hide"] = "FiltersTab>img";
                            return;
                        }
                        break;
                }
            }

            // Codes 200 through 299 count as success; every other code goes to the else branch.
            if (oSession.responseCode > 199 && oSession.responseCode < 300)
            {
                if (oFilters.bHideSuccess)
                {
                    oSession["ui-hide"] = "FiltersTab>HideSuccess";
                    return;
                }
            }
            else
            {
                // When on, this hides every non-2xx code, so the 304, redirect and 401 options
                // below only matter when it is off.
                if (oFilters.bHideNon2xx)
                {
                    oSession["ui-hide"] = "FiltersTab>HideNon2xx";
                    return;
                }

                switch (oSession.responseCode)
                {
                    case 304:
                        if (oFilters.bHide304)
                        {
                            oSession["ui-hide"] = "FiltersTab>Hide304";
                            return;
                        }
                        break;
                    // The redirect option covers just these listed codes.
                    case 300:
                    case 301:
                    case 302:
                    case 303:
                    case 307:
                        if (oFilters.bHideRedirects)
                        {
                            oSession["ui-hide"] = "FiltersTab>HideRedir";
                            return;
                        }
                        break;
                    // Server (401) and proxy (407) authentication challenges share one option.
                    case 401:
                    case 407:
                        if (oFilters.bHide401)
                        {
                            oSession["ui-hide"] = "FiltersTab>Hide401";
                            return;
                        }
                        break;
                }
            }

            // The italic and bold flags are added only to sessions that no earlier rule hid.
            if (oFilters.bFlagSetCookie && (oSession.oResponse.headers.Exists("Set-Cookie")))
            {
                oSession["ui-italic"] = "FlagSetCookie";
            }

            if (oFilters.bFlagResponseHeader && oSession.oResponse.headers.ExistsAny(oFilters.arrFlagResponseHeaders))
            {
                oSession["ui-bold"] = "responseheader";
            }
        }

        /// <summary>
        /// Runs the request edits after Fiddler has the whole request.
        /// </summary>
        public void AutoTamperRequestBefore(Session oSession)
        {
            if (!oFilters.Enabled) return;
            FilterRequest(oSession);
        }

        /// <summary>
        /// Runs the host, zone, URL and process rules as soon as the request headers arrive, before
        /// the body.
        /// </summary>
        public void OnPeekAtRequestHeaders(Session oSession)
        {
            if (!oFilters.Enabled)
            {
                return;
            }

            FilterOnRequestHeaders(oSession);    
        }

        /// <summary>
        /// Hide rules come first and return on the first match. Breakpoint and flag rules come
        /// after them, so they are only set on sessions that stay visible.
        /// </summary>
        private static void FilterOnRequestHeaders(Session oSession)
        {
            if (oSession.oRequest == null || oSession.oRequest.headers == null)
            {
                return;
            }

            // With no host list, every host rule is skipped.
            if (oFilters.hlHosts != null)
            {
                switch (oFilters.iFilterActions)
                {
                    case FilterActions.None:
                        break;
                    case FilterActions.Hide:
                        // Matches on both hostname and port.
                        if (oFilters.hlHosts.ContainsHost(oSession.hostname, oSession.port))
                        {
                            oSession["ui-hide"] = "FiltersTab>HideHost";
                            return;
                        }
                        break;
                    // ShowOnly inverts the test: a host that is not in the list is hidden.
                    case FilterActions.ShowOnly:
                        if (!oFilters.hlHosts.ContainsHost(oSession.hostname, oSession.port))
                        {
                            oSession["ui-hide"] = "FiltersTab>NoShowHost";
                            return;
                        }
                        break;
                    // Flag does not return, so the later rules still run for a flagged host.
                    case FilterActions.Flag:
                        if (oFilters.hlHosts.ContainsHost(oSession.hostname, oSession.port))
                        {
                            oSession["ui-bold"] = "FiltersTab>Host";
                        }
                        break;
                }
            }

            // "Hide Internet"/"Hide Intranet" processing.
            if (oFilters.iShowOnlyZone > 0)
            {
                bool bIsInternet = (-1 < oSession.hostname.IndexOfAny(new char[] { '.', ':' }));
                if ((1 == oFilters.iShowOnlyZone) && bIsInternet)
                {
                    oSession["ui-hide"] = "FiltersTab>HideInternet";
                    return;
                }
                if ((2 == oFilters.iShowOnlyZone) && !bIsInternet)
                {
                    oSession["ui-hide"] = "FiltersTab>HideIntranet";
                    return;
                }
            }

            // A true result ends processing for this session.
            if (oFilters.ShouldHideByURL(oSession))
            {
                return;
            }

            if (ShouldHideByProcess(oSession))
            {
                return;
            }

            // Hide non-IE browsers
            if (oFilters.bHideNonIE)
            {
                // Process info is preferred when present; the session is kept only if it starts
                // with "ie".
                if (oSession.oFlags.ContainsKey("x-ProcessInfo"))
                {
                    if (!oSession.oFlags["x-ProcessInfo"].OICStartsWith("ie"))
                    {
                        oSession["ui-hide"] = "FiltersTab>HideNonIE";
                        return;
                    }
                }
                else
                {
                    // Without process info, the session is kept only if the User-Agent contains
                    // the MSIE token.
                    if (!oSession.oRequest.headers.ExistsAndContains("User-Agent", "compatible; MSIE "))
                    {
                        // No process info was specified, and this browser doesn't look like IE
                        oSession["ui-hide"] = "FiltersTab>HideNonIE";
                        return;
                    }
                }
            }

            // Hide IE's SvcHost requests
            if (oFilters.bHideSvcHost)
            {
                // Sessions whose local process name starts with "svchost" are hidden.
                if (oSession.LocalProcess.OICStartsWith("svchost"))
                {
                    oSession["ui-hide"] = "FiltersTab>HideSvcHost";
                    return;
                }
            }

            // XHR Break point processing.
            if (oFilters.bBreakXHR)
            {
                // Either header marks the request as XHR.
                if ((oSession.oRequest.headers.ExistsAndContains("X-Requested-With", "XMLHttpRequest"))
                || (oSession.oRequest.headers.ExistsAndContains("X-Download-Initiator", "XMLHttpRequest"))
                )
                {
                    oSession["x-breakrequest"] = "BreakXHR";
                }
            }

            // Both options write the same key, so a POST break overwrites an XHR break. Because of
            // the else, a GET query-string break is only considered when no POST break applies.
            if (oFilters.bBreakPost && oSession.HTTPMethodIs("POST"))
            {
                oSession["x-breakrequest"] = "BreakPost";
            }
            else if (oFilters.bBreakQueryString && oSession.HTTPMethodIs("GET") && oSession.url.Contains("?"))
            {
                oSession["x-breakrequest"] = "BreakQuery";
            }

            // Flag request header processing.
            if (oFilters.bFlagRequestHeader && oSession.oRequest.headers.ExistsAny(oFilters.arrFlagRequestHeaders))
            {
                oSession["ui-bold"] = "requestheader";
            }
        }

        /// <summary>
        /// Runs when only the response headers are in, before the body. It checks the content-type
        /// breakpoint, then blocking without a body wipe, then the header edits.
        /// </summary>
        public void OnPeekAtResponseHeaders(Session oSession)
        {
            if (!oFilters.Enabled || oSession.oResponse == null || oSession.oResponse.headers == null)
            {
                return;
            }

            if ((oFilters.bBreakContentType) && (oFilters.sBreakContentType.Length > 0) && (oSession.oResponse.headers.ExistsAndContains("Content-Type", oFilters.sBreakContentType)))
            {
                oSession["x-breakresponse"] = "BreakContentType";
                // Buffering keeps the response from streaming to the client, so the breakpoint can
                // stop it.
                oSession.bBufferResponse = true;
            }

            // False because the body has not been read yet; a block here rewrites the status and
            // keeps the original headers.
            RunBlockingFilters(oSession, false);

            FilterOnResponseHeaders(oSession);
        }

        /// <summary>
        /// Runs the full response filter once the complete response is available.
        /// </summary>
        public void AutoTamperResponseBefore(Fiddler.Session oSession)
        {
            if (!oFilters.Enabled) return;

            FilterResponse(oSession);
        }

        // Return a Fiddler block page for the current session.
        private static void BlockWith404(Session oSession, bool bWipeHeadersAndBody)
        {
            // Wiping builds a fresh header set, so all of the server's original headers are
            // dropped and the body is emptied.
            if (bWipeHeadersAndBody)
            {
                HTTPResponseHeaders oBlockHeaders = new HTTPResponseHeaders();
                oBlockHeaders.Add("Cache-Control", "max-age=1, must-revalidate");    // Force client to validate
                oBlockHeaders.HTTPResponseCode = 404;
                oBlockHeaders.HTTPResponseStatus = "404 Fiddler Blocked using Filter";

                // Replace the placeholder headers
                oSession.oResponse.headers = oBlockHeaders;
                oSession.utilSetResponseBody(string.Empty);
            }
            else
            {
                // Without a wipe, the server's headers stay and only the status and caching are
                // rewritten.
                int iStatus = oSession.oResponse.headers.HTTPResponseCode;
                if ((iStatus == 204) || (iStatus == 304))
                {
                    // 204 and 304 MUST NOT contain any body.
                    oSession.oResponse["Content-Length"] = "0";
                }
                oSession.oResponse["Cache-Control"] = "max-age=1, must-revalidate";
                oSession.oResponse.headers.HTTPResponseCode = 404;
                oSession.oResponse.headers.HTTPResponseStatus = "404 Fiddler Blocked using Filter";
                // Buffering keeps the rewritten status from being bypassed by streaming.
                oSession.bBufferResponse = true;
            }
        }

        /// <summary>
        /// The first matching type wins, checked in the order CSS, image, Flash, script, and each
        /// response is blocked at most once.
        /// </summary>
        private static void RunBlockingFilters(Session oSession, bool bWipeHeadersAndBody)
        {
            // For example, FilterResponse passes true, but a streamed session falls back to a
            // status-only rewrite.
            if (bWipeHeadersAndBody && (oSession.isFlagSet(SessionFlags.ResponseStreamed)))
            {
                // A streamed response has already gone to the client; do not wipe.
                bWipeHeadersAndBody = false;
            }

            // Content-type (CSS) filters process.
            if (oFilters.bBlockCSS && oSession.oResponse.headers.ExistsAndContains("Content-Type", "text/css"))
            {
                BlockWith404(oSession, bWipeHeadersAndBody);
                return;
            }
            // Content-type (Image) filters process.
            if (oFilters.bBlockImages && oSession.oResponse.headers.ExistsAndContains("Content-Type", "image/"))
            {
                BlockWith404(oSession, bWipeHeadersAndBody);
                return;
            }
            // Content-type (Flash) filters process.
            if (oFilters.bBlockFlash && oSession.oResponse.headers.ExistsAndContains("Content-Type", "x-shockwave-flash"))
            {
                BlockWith404(oSession, bWipeHeadersAndBody);
                return;
            }
            // Content-type (Script) filters process.
            if (oFilters.bBlockScript && oSession.oResponse.headers.ExistsAndContains("Content-Type", "script"))
            {
                BlockWith404(oSession, bWipeHeadersAndBody);
            }
        }

        // This method is invoked when Fiddler shuts down.
        public void OnBeforeUnload()
        {
            // Saves only when the editor was created and the rules have changed since the last
            // save, and writes them to the same file that OnLoad reads.
            try
            {
                if (oEditor != null)
                {
                    if (oFilters._bFilterListIsDirty)
                    {
                        oFilters.SaveToFile(Fiddler.CONFIG.GetPath("Root") + "Filters" + Path.DirectorySeparatorChar + "LastSession.ffx");
                    }
                    oEditor.Dispose();
                    myTabPage.Dispose();
                }
            }
            catch (Exception eX)
            {
                // Shutdown continues even when saving or disposing throws; the error only goes to
                // the trace output.
                Trace.WriteLine(eX.ToString());
            }
        }

        // This method is automatically called by Fiddler at load-time
        public void OnLoad()
        {
            // Create the TabPage and Control
            myTabPage = new TabPage("Filters");
            // The tab is added before the editor is placed on it.
            FiddlerApplication.UI.tabsViews.TabPages.Add(myTabPage);
            myTabPage.ImageKey = "unchecked";

            oEditor = new FiltersEditor();
            oEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            myTabPage.Controls.Add(oEditor);

            // Restores the rules from the file that OnBeforeUnload writes.
            oFilters.LoadFromFile(Fiddler.CONFIG.GetPath("Root") + "Filters" + Path.DirectorySeparatorChar + "LastSession.ffx");
            // This preference defaults to false; when it is set, the loaded rules are kept but
            // switched off.
            if (FiddlerApplication.Prefs.GetBoolPref("fiddler.filters.ResetOnRestart", false))
            {
                oFilters.Enabled = false;
            }
            if (oFilters.Enabled)
            {
                FiddlerApplication.Log.LogString("[FILTERS] Previously enabled filters have been carried over from the last Fiddler instance. Click the Filters tab to view the selected options.");
            }
            // Refreshes the editor after the load and any reset, so the UI matches the active
            // rules.
            oEditor.actUpdateUIFromFilters();
        }
    }
}
