/*
 * Remaps request hosts according to rules read from a HOSTS.txt file in Fiddler's root folder,
 * with a Tools menu entry for editing them. OnLoad registers the menu item, a preference watcher
 * and a BeforeRequest handler, and parses the file when the enable preference is set and the file
 * exists. ParseRules fills an exact-match dictionary and a tail-match dictionary under oLock.
 * DoRunRules checks each request against them under the same lock and hands the first matching
 * rule to _ApplyOverride. That method dispatches to redirect, rewrite or reroute handling.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using Fiddler;

namespace HostsFile
{
    public class HostsFile : Fiddler.IFiddlerExtension
    {
        /// <summary>
        /// Guards both rule dictionaries so parsing, per-request matching and unload never touch
        /// them at the same time.
        /// </summary>
        private readonly object oLock = new object();
        private readonly char[] arrSplitChar = { ' ', '\t', '#' };
        /// <summary>
        /// The path is fixed when the instance is created and is used for both reading and writing
        /// the rules.
        /// </summary>
        private readonly string sHostsFilename = CONFIG.GetPath("Root") + @"HOSTS.txt";
        
        private MenuItem miHostsMenu;

        /// <summary>
        /// Written by OnLoad, the preference watcher and unload, and read by DoRunRules before any
        /// rule lookup.
        /// </summary>
        private bool bEnableRemapping;
        /// <summary>
        /// Keyed by lowercase hostname, or by "hostname:port" when the rule names a port.
        /// </summary>
        private Dictionary<string, NewTargetTuple> dictRemapRules;
        /// <summary>
        /// Keys are suffixes with the leading '*' removed, matched with EndsWith against the
        /// request host.
        /// </summary>
        private Dictionary<string, NewTargetTuple> dictRemapTailRules;
        /// <summary>
        /// Fiddler Preference (bool) which enables/disables loading of the Hosts file
        /// </summary>
        private const string _S_PREFNAME = "fiddler.tools.hosts.enabled";

        public void OnLoad()
        {
            dictRemapRules = new Dictionary<string, NewTargetTuple>();
            dictRemapTailRules = new Dictionary<string, NewTargetTuple>();

            miHostsMenu = new MenuItem("&HOSTS...");
            miHostsMenu.Click += actShowSettings;
            FiddlerApplication.Prefs.AddWatcher(_S_PREFNAME, MyPrefChangeWatcher);

            FiddlerApplication.UI.mnuTools.MenuItems.Add(miHostsMenu);
            FiddlerApplication.BeforeRequest += this.DoRunRules;

            // Remapping starts enabled only when the preference is true and the file exists, and
            // the menu check mark mirrors that result.
            bEnableRemapping =  miHostsMenu.Checked = FiddlerApplication.Prefs.GetBoolPref(_S_PREFNAME, false) && File.Exists(sHostsFilename);

            if (bEnableRemapping)
            {
                ParseRules(File.ReadAllLines(sHostsFilename, System.Text.Encoding.UTF8));
            }
        }

        public void OnBeforeUnload()
        {
            // Clearing the flag first makes any request handler that is still running return
            // before it reaches the dictionaries, which are nulled below.
            bEnableRemapping = false;
            FiddlerApplication.Prefs.RemoveWatcher(_S_PREFNAME, MyPrefChangeWatcher);
            FiddlerApplication.BeforeRequest -= this.DoRunRules;
            lock (oLock)
            {
                dictRemapRules = dictRemapTailRules = null;
            }
        }

        /// <summary>
        /// Only the enabled flag follows the preference here, and the rules are not re-read. The
        /// menu update is marshalled to the UI thread because preference changes may be raised on
        /// another thread.
        /// </summary>
        private void MyPrefChangeWatcher(object sender, PrefChangeEventArgs oPCE)
        {   
            bEnableRemapping = oPCE.ValueBool;
            FiddlerApplication.UI.BeginInvoke(
                new MethodInvoker(() => { miHostsMenu.Checked = bEnableRemapping; }));
        }

        /// <summary>
        /// For None the method returns before the colour is set, so only sessions that were
        /// actually retargeted get the AliceBlue background.
        /// </summary>
        private static void _ApplyOverride(Session oS, NewTargetTuple ntt)
        {
            switch (ntt.rtType)
            {
                case RetargetType.Redirect:
                    _ApplyRedirect(oS, ntt);
                    break;
                case RetargetType.Rewrite:
                    _ApplyRewrite(oS, ntt);
                    break;
                case RetargetType.Reroute:
                    _ApplyReroute(oS, ntt);
                    break;
                default:
                    return;
            }
            oS["ui-backcolor"] = Color.AliceBlue.Name;
        }

        private static void _ApplyRedirect(Session oS, NewTargetTuple ntt)
        {
            // A CONNECT tunnel can't carry a 307, so the session is flagged to be answered by the
            // tunnel itself and no response is built.
            if (oS.isTunnel)
            {
                oS.oFlags["X-ReplyWithTunnel"] = "Tools>HOSTS Redirect rule";
                return;
            }

            string sPort = null;
            
            // A target that names its own port is used as given; otherwise the request's port is
            // kept when it isn't the scheme default.
            if (!ntt.sNewHost.Contains(":"))
            {
                sPort = GetNonDefaultPortString(oS.port, oS.oRequest.headers.UriScheme);
            }

            oS.utilCreateResponseAndBypassServer();
            oS.oResponse.headers.SetStatus(307, "Fiddler Tools HOSTS Redirect rule");
            oS.oResponse.headers["Location"] = oS.RequestHeaders.UriScheme + "://" + ntt.sNewHost + sPort + oS.PathAndQuery;
            oS.oResponse.headers["Cache-Control"] = "max-age=0, must-revalidate";
        }

        private static void _ApplyRewrite(Session oS, NewTargetTuple ntt)
        {
            // For HTTPS the host changes but the certificate shown to the client must still name
            // the original host, and the CN mismatch from the new server is ignored.
            if (oS.isTunnel || oS.isHTTPS)
            {
                oS["x-overrideCertCN"] = oS.hostname;
                oS["X-IgnoreCertCNMismatch"] = "HOSTS-Ext";
            }

            oS["X-OriginalHost"] = oS.host;

            // iPort is seeded with the session's port before being passed by ref, and the cracked
            // host and port then form the new Host value.
            string sHostname; int iPort = oS.port;
            Utilities.CrackHostAndPort(ntt.sNewHost, out sHostname, ref iPort);

            oS.host = sHostname + GetNonDefaultPortString(iPort, oS.oRequest.headers.UriScheme);
        }

        private static void _ApplyReroute(Session oS, NewTargetTuple ntt)
        {
            // Has a port
            if (ntt.sNewHost.Contains(":"))            
            {
                oS["x-overrideHost"] = ntt.sNewHost;
            }
            else
            {
                oS["x-overrideHostname"] = ntt.sNewHost;
            }

            if (oS.isTunnel || oS.isHTTPS)
            {
                // Also ensure that Fiddler is permitted to send a cert for the expected host to the browser
                oS["x-overrideCertCN"] = oS.hostname;
                oS["X-IgnoreCertCNMismatch"] = "HOSTS-Ext";
            }
        }

        private static string GetNonDefaultPortString(int iPort, string sScheme)
        {
            // Example: ("https", 443) returns null, so nothing is appended, while ("https", 8443)
            // returns ":8443". Any scheme not listed always gets its port.
            switch (sScheme.ToLower())
            {
                case "http":
                    if (80 != iPort) return ":" + iPort.ToString();
                    break;
                case "https":
                    if (443 != iPort) return ":" + iPort.ToString();
                    break; 
                case "ftp":
                    if (21 != iPort) return ":" + iPort.ToString();
                    break;
                default:
                    return ":" + iPort.ToString();                    
            }
            return null;
        }

        private static Boolean RemapIfMatchFound(Dictionary<string, NewTargetTuple> dictRules, Session oS)
        {
            if (dictRules.ContainsKey(oS.hostname))
            {
                _ApplyOverride(oS, dictRules[oS.hostname]);
                return true;
            }
            return false;
        }

        private static Boolean RemapIfTailMatchFound(Dictionary<string, NewTargetTuple> dictRules, Session oS)
        {
            // Tail rules are tried in the dictionary's enumeration order, and the first suffix
            // that matches wins.
            if (dictRules.Count < 1) return false;

            foreach (KeyValuePair<string,NewTargetTuple> kvp in dictRules)
            {
                if (oS.hostname.EndsWith(kvp.Key))
                {
                    _ApplyOverride(oS, kvp.Value);
                    return true;
                }
            }
            return false;
        }

        private static Boolean RemapIfPortRuleMatchFound(Dictionary<string, NewTargetTuple> dictRules, Session oS)
        {
            // Port rules share the exact dictionary and are found by composing "host:port", e.g.
            // "example.com:443".
            string sHostname = String.Format("{0}:{1}", oS.hostname, oS.port);
            if (dictRules.ContainsKey(sHostname))
            {
                _ApplyOverride(oS, dictRules[sHostname]);
                return true;
            }
            return false;
        }

        private static Boolean RemapIfTailPortRuleMatchFound(Dictionary<string, NewTargetTuple> dictRules, Session oS)
        {
            if (dictRules.Count < 1) return false;
            
            // Example: key "example.com:8080" from "*example.com:8080" matches
            // "api.example.com:8080".
            string sHostname = String.Format("{0}:{1}", oS.hostname, oS.port);
            foreach (KeyValuePair<string, NewTargetTuple> kvp in dictRules)
            {
                if (sHostname.EndsWith(kvp.Key))
                {
                    _ApplyOverride(oS, kvp.Value);
                    return true;
                }
            }
            return false;
        }

        private void DoRunRules(Session oSession)
        {
            /*
             * Test each session against each rule set in the following order:
             * 1.) http://example.com         === matches example.com
             * 2.) *something.example.com     === matches something.example.com
             * 3.) http://example.com:443     === matches example.com:443
             * 4.) *another.example.com:8080  === matches another.example.com:8080
             *
             * At the 1st hit, replacement is applied, flags are set and we return.
             */
            lock (oLock)
            {
                // With both dictionaries empty, no session pays for the string formatting and
                // scans below.
                if (!bEnableRemapping || ((dictRemapRules.Count == 0) && (dictRemapTailRules.Count == 0))) return;
                if (RemapIfMatchFound(dictRemapRules, oSession)) return;
                if (RemapIfTailMatchFound(dictRemapTailRules, oSession)) return;
                if (RemapIfPortRuleMatchFound(dictRemapRules, oSession)) return;
                RemapIfTailPortRuleMatchFound(dictRemapTailRules, oSession);
            }
        }

        /// <summary>
        /// Updates the dictionary to reflect the desired rules. All current rules are removed
        /// </summary>
        /// <param name="arrRules">a list of desired rules.</param>
        /// <returns>TRUE if there were no validity errors (duplicate entries); FALSE otherwise.</returns>
        private bool ParseRules(string[] arrRules)
        {
            // Becomes false when a host appears twice in the same dictionary. The first rule for
            // that host is kept and later duplicates are skipped.
            bool bValid = true;
            lock (oLock)
            {
                // Clearing first makes the parsed text fully replace the previous rule set rather
                // than add to it.
                dictRemapRules.Clear();
                dictRemapTailRules.Clear();

                foreach (String sLine in arrRules)
                {
                    string sTrimmedLine = sLine.Trim();

                    // blank or commented out line
                    if (sTrimmedLine.Length < 1 || sTrimmedLine.StartsWith("#")) continue;

                    // Expect a new target, some horizontal whitespace, and then one or two hostnames (w/ports potentially) to map or remap 
                    // with three optional RetargetTypes
                    string[] arrItems = sTrimmedLine.Split(arrSplitChar, System.StringSplitOptions.RemoveEmptyEntries);

                    // Lines with fewer than two items carry no source host and are skipped without
                    // affecting the result.
                    if (arrItems.Length >= 2)
                    {
                        // Create a new NewTargetTuple that will be used for this hostname;
                        string sHostname = arrItems[1].ToLower();
                        // Only a leading '*' marks a tail rule, and it is stripped so the
                        // remaining suffix becomes the key.
                        bool bTailRule = sHostname.StartsWith("*");
                        if (bTailRule) sHostname = sHostname.Substring(1); // strip off *

                        Dictionary<string, NewTargetTuple> oRules = bTailRule ? dictRemapTailRules : dictRemapRules;

                        if (!oRules.ContainsKey( sHostname ))
                        {
							var newTargetTuple = new NewTargetTuple {
								sNewHost = arrItems[0],
							};

							// The third item picks the rule type. An unknown word or a missing
							// third item both fall back to Reroute.
							if (arrItems.Length > 2)
                            {
                                switch (arrItems[2].ToLower())                                
                                {
                                    case "redirect":
										newTargetTuple.rtType = RetargetType.Redirect;
										break;
                                    case "rewrite":
										newTargetTuple.rtType = RetargetType.Rewrite;
										break;
                                    case "reroute":
										newTargetTuple.rtType = RetargetType.Reroute;
										break;
                                    default:
										newTargetTuple.rtType = RetargetType.Reroute;
										break;
                                }
                            }
							else
							{
								newTargetTuple.rtType = RetargetType.Reroute;
							}
							// Keys are lowercased before they are stored, and the new target keeps
							// the case it had in the file.
							oRules.Add(sHostname, newTargetTuple);
                        }
                        else
                        {
                            bValid = false;
                        }
                    }
                }
            }
            return bValid;
        }

        /// <summary>
        /// The numeric values are used only within this class.
        /// </summary>
        private enum RetargetType : System.Byte
        {
            /// <summary>
            /// Leave the host and IP alone
            /// </summary>
            None = 0,
            /// <summary>
            /// Allow a rewrite of the host while not looking for a new IP
            /// </summary>
            Rewrite = 1,
            /// <summary>
            /// Rewrite the new host with a new IP of either local or setElsewhere.
            /// </summary>
            Reroute = 2,
            /// <summary>
            /// Replaces the host with the new host host.
            /// </summary>
            Redirect = 3
        }

        private class NewTargetTuple
        {
            public string sNewHost;
            /// <summary>
            /// Reroute is the default type, the same one ParseRules falls back to for a missing or
            /// unknown type word.
            /// </summary>
            public RetargetType rtType = RetargetType.Reroute;
        }

        private void actShowSettings(object sender, EventArgs e)
        {
            FiddlerApplication.oTelemetry.TrackFeature("Tools.HostRemapping", "Open", null);
            // The dialog shows the enabled state and the current file contents, and changes take
            // effect only on OK.
            using (var oForm = new frmHosts(CONFIG.flFontSize))
            {
                oForm.cbEnable.Checked = bEnableRemapping;

                // Read the Hosts.txt file
                if (File.Exists(sHostsFilename))
                {
                    oForm.txtHostList.Lines = File.ReadAllLines(sHostsFilename, System.Text.Encoding.UTF8);
                    // Moves the caret to the start so the loaded text isn't shown fully selected.
                    oForm.txtHostList.Select(0, 0);
                }

                if (DialogResult.OK == oForm.ShowDialog(FiddlerApplication.UI))
                {
                    // Write out the new HOSTS.txt file
                    try
                    {
                        File.WriteAllLines(sHostsFilename, oForm.txtHostList.Lines, System.Text.Encoding.UTF8);
                    }
                    catch (Exception ex)
                    {
                        FiddlerApplication.ReportException(ex, "Failed to Save Hosts.txt",
                            String.Format("The file {0} could not be written. Is it readonly or otherwise protected?", sHostsFilename));
                        // A failed save unticks Enable so the preference is turned off below and
                        // the unsaved text is not parsed.
                        oForm.cbEnable.Checked = false;
                    }

                    // Rules are parsed from the dialog's text rather than re-read from disk, so
                    // they match what the user just entered.
                    if (oForm.cbEnable.Checked)
                    {
                        ParseRules(oForm.txtHostList.Lines);
                        // Setting the preference raises MyPrefChangeWatcher, which updates
                        // bEnableRemapping and the menu check mark.
                        FiddlerApplication.Prefs.SetBoolPref(_S_PREFNAME, true);
                    }
                    else
                    {
                        FiddlerApplication.Prefs.SetBoolPref(_S_PREFNAME, false);
                    }
                }
            }
        }
    }
}
