/*
 * Drives the host's HOSTS remapping dialog from the test thread and checks what it does to
 * traffic. Dialog steps that may open a modal window start through Host.UiAsync and are answered
 * through Host.WaitForForm and DismissMessageBox, while plain reads and writes go through Host.Ui.
 * Saved rules land in HOSTS.txt under the host's Root folder, and the Enable box is stored in a
 * preference. Requests sent through the host's proxy then show whether they were rerouted, had
 * their Host header rewritten, or got a 307 redirect. All tests share one host, so Dispose turns
 * the preference off and removes the sessions this class sent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Fiddler;
using Xunit;

namespace SimpleFilter.Tests
{
    /// <summary>Tools > HOSTS...: the dialog, the remapping of requests through the host, and the next start.</summary>
    public class HostsFileTests : IDisposable
    {
        /// <summary>
        /// Preference written by the dialog's Enable box on Save; tests read it to tell what Save
        /// or Cancel did.
        /// </summary>
        private const string S_PREF = "fiddler.tools.hosts.enabled";
        private readonly string sHostsFile;
        /// <summary>
        /// Every session sent by Send, kept so Dispose can take them out of the shared host's
        /// session list.
        /// </summary>
        private readonly List<Session> lstSent = new List<Session>();

        public HostsFileTests()
        {
            // Starting the host sets FIDDLER_ROOT, the Root folder that holds HOSTS.txt
            Host.Ui(() => { });
            sHostsFile = CONFIG.GetPath("Root") + "HOSTS.txt";
        }

        /// <summary>
        /// xUnit makes a new instance per test and disposes it afterwards, so each test ends with
        /// remapping off and its sessions gone; HOSTS.txt itself keeps whatever the last save
        /// wrote.
        /// </summary>
        public void Dispose()
        {
            FiddlerApplication.Prefs.SetBoolPref(S_PREF, false);
            Host.UI.actRemoveRange(lstSent.ToArray());
        }

        /// <summary>
        /// The menu click opens the dialog modally, so it runs from a timer tick through UiAsync; a
        /// synchronous Host.Ui call would not return until the dialog closed.
        /// </summary>
        private static Form OpenDialog()
        {
            Host.UiAsync(() => Host.MenuItem(Host.UI.mnuTools, "HOSTS...").PerformClick());
            return Host.WaitForForm("Host Remapping");
        }

        /// <summary>Types the rules (checking Enable to edit them), sets Enable as asked and clicks Save.</summary>
        private static void SaveRules(string sRules, bool bEnable)
        {
            Form oForm = OpenDialog();
            Host.Ui(() =>
            {
                // Save writes the text whatever bEnable is, so SaveRules with false still rewrites
                // HOSTS.txt while only switching remapping off.
                Host.Find<CheckBox>(oForm, "cbEnable").Checked = true;
                Host.Find<TextBox>(oForm, "txtHostList").Text = sRules;
                Host.Find<CheckBox>(oForm, "cbEnable").Checked = bEnable;
            });
            // OK may raise a modal Invalid Rule box, so it is clicked asynchronously; the waits
            // then confirm the dialog closed and the Tools item's check follows the saved Enable
            // state.
            Host.UiAsync(() => Host.Find<Button>(oForm, "btnOk").PerformClick());
            Host.WaitFor(() => oForm.IsDisposed, "the dialog to close");
            Host.WaitFor(() => Host.MenuItem(Host.UI.mnuTools, "HOSTS...").Checked == bEnable, "the menu item's check");
        }

        private static void ClickLink(Form oForm, string sName)
        {
            LinkLabel lnkLink = Host.Find<LinkLabel>(oForm, sName);
            Assert.True(lnkLink.Enabled);
            // Invokes the protected OnLinkClicked with the first link, which raises LinkClicked as
            // a real click does; Enabled is asserted first because a user could not click a
            // disabled link.
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lnkLink, new object[] { new LinkLabelLinkClickedEventArgs(lnkLink.Links[0]) });
        }

        /// <summary>Sends a GET for sScheme://sHost/p?q=1 through the host and waits for it.</summary>
        private Session Send(string sHost, string sScheme = "http")
        {
            // The request is built by hand so the Host header can be any name, even one no DNS
            // resolves; only the rules decide where it goes.
            HTTPRequestHeaders oHeaders = new HTTPRequestHeaders { RequestPath = "/p?q=1", UriScheme = sScheme };
            oHeaders["Host"] = sHost;
            // SendRequest returns at once; the wait polls state from the test thread until Done,
            // after which the response can be read.
            Session oS = FiddlerApplication.oProxy.SendRequest(oHeaders, null, null);
            lstSent.Add(oS);
            Host.WaitFor(() => oS.state == SessionStates.Done, "the session to " + sHost, false);
            return oS;
        }

        /// <summary>Saves enabled redirect rules; each case is "scheme host expected-Location".</summary>
        private void AssertRedirects(string sRules, params string[] arrCases)
        {
            SaveRules(sRules, true);
            foreach (string sCase in arrCases)
            {
                string[] arrParts = sCase.Split(' ');
                Session oS = Send(arrParts[1], arrParts[0]);
                Assert.Equal(307, oS.responseCode);
                Assert.Equal(arrParts[2], oS.oResponse.headers["Location"]);
            }
        }

        [Fact]
        public void ToolsHostsShowsSavedRulesRejectsBadOnesSavesAndCancels()
        {
            // The saved rule uses two spaces between fields and must come back unchanged; Enable
            // starts unchecked because the previous Dispose set the preference false.
            File.WriteAllText(sHostsFile, "127.0.0.1  saved.example.test\r\n");
            Form oForm = OpenDialog();
            Host.Ui(() =>
            {
                Assert.Equal("127.0.0.1  saved.example.test", Host.Find<TextBox>(oForm, "txtHostList").Text.Trim());
                Assert.False(Host.Find<CheckBox>(oForm, "cbEnable").Checked);
                Host.Find<CheckBox>(oForm, "cbEnable").Checked = true;
                // The second rule is a URL rather than a host name, so OK must refuse it and leave
                // the dialog open.
                Host.Find<TextBox>(oForm, "txtHostList").Text = "127.0.0.1 ok.example.test\r\nhttp://bad.example.test";
            });
            Host.UiAsync(() => Host.Find<Button>(oForm, "btnOk").PerformClick());
            Assert.StartsWith("The rule on line #2 is invalid.", Host.DismissMessageBox("Invalid Rule"));

            // With no file to import the link reports File not found in a modal box, so it is
            // started asynchronously too.
            Host.UiAsync(() => ClickLink(oForm, "lnkImport"));
            Assert.StartsWith("File not found: ", Host.DismissMessageBox("Nothing to do"));
            // The help link opens no window; its only visible effect is a Launching hyperlink
            // entry in the host's log.
            Host.Ui(() => ClickLink(oForm, "lnkHelp"));
            Host.WaitFor(() => Host.Find<TextBox>(Host.UI, "txtLog").Text.Contains("Launching hyperlink: " + CONFIG.GetUrl("REDIR") + "HOSTS"), "the help link");
            Assert.True(Host.Ui(() => oForm.Visible), "a bad rule keeps the dialog open");

            // Cancel must leave both HOSTS.txt and the preference untouched, even after the
            // rejected edit.
            Host.Ui(() => Host.Find<Button>(oForm, "btnCancel").PerformClick());
            Host.WaitFor(() => oForm.IsDisposed, "the dialog to close");
            Assert.Equal("127.0.0.1  saved.example.test\r\n", File.ReadAllText(sHostsFile));
            Assert.False(FiddlerApplication.Prefs.GetBoolPref(S_PREF, false));

            SaveRules("127.0.0.1 ok.example.test", true);
            Assert.Equal("127.0.0.1 ok.example.test", File.ReadAllText(sHostsFile).Trim());
            Assert.True(FiddlerApplication.Prefs.GetBoolPref(S_PREF, false));
            oForm = OpenDialog();
            Host.Ui(() =>
            {
                Assert.True(Host.Find<CheckBox>(oForm, "cbEnable").Checked);
                // Unchecking Enable and then cancelling must not turn remapping off; only Save
                // writes the preference.
                Host.Find<CheckBox>(oForm, "cbEnable").Checked = false;
                Host.Find<Button>(oForm, "btnCancel").PerformClick();
            });
            Host.WaitFor(() => oForm.IsDisposed, "the dialog to close");
            Assert.True(FiddlerApplication.Prefs.GetBoolPref(S_PREF, false));
            SaveRules("# none", false);
            // The default of true makes this fail if the preference were missing, so it proves the
            // value was stored as false.
            Assert.False(FiddlerApplication.Prefs.GetBoolPref(S_PREF, true));
        }

        [Fact]
        public void EnabledRulesRerouteRewriteOrRedirectRequestsUntilTurnedOff()
        {
            // A bare loopback listener on a free port plays the target; connections are accepted
            // only inside SendTo, so anything not sent there stays pending.
            TcpListener oServer = new TcpListener(IPAddress.Loopback, 0);
            oServer.Start();
            try
            {
                string sTarget = "127.0.0.1:" + ((IPEndPoint)oServer.LocalEndpoint).Port;
                SaveRules(sTarget + "  api.example.test\r\n" + sTarget + "\tre.example.test rewrite\r\nnew.example.test 127.0.0.1 redirect", true);
                Session oS;
                // A plain reroute keeps the original Host header and marks the session AliceBlue.
                Assert.StartsWith("GET /p?q=1 HTTP/1.1\r\nHost: api.example.test\r\n", SendTo(oServer, "api.example.test", out oS));
                Assert.Equal("AliceBlue", oS["ui-backcolor"]);
                // rewrite puts the target into the Host header and keeps the original name in the
                // X-OriginalHost flag.
                Assert.Contains("\r\nHost: " + sTarget + "\r\n", SendTo(oServer, "re.example.test", out oS));
                Assert.Equal("re.example.test", oS["X-OriginalHost"]);
                Assert.Equal("AliceBlue", oS["ui-backcolor"]);

                oS = Send(sTarget);
                Assert.Equal(307, oS.responseCode);
                Assert.Equal("http://new.example.test:" + ((IPEndPoint)oServer.LocalEndpoint).Port + "/p?q=1", oS.oResponse.headers["Location"]);
                Assert.False(oServer.Pending(), "a redirect does not contact the server");
                // The row colour follows the ui-backcolor flag, and the row may show up later, so
                // it is polled.
                Host.WaitFor(() => Host.Find<ListView>(Host.UI, "lvSessions").Items.Cast<ListViewItem>().Any(oLVI => oLVI.Tag == oS && oLVI.BackColor == Color.AliceBlue), "an AliceBlue row");

                // With Enable off the same request goes straight to the listener with no colour
                // flag.
                SaveRules("new.example.test 127.0.0.1 redirect", false);
                Assert.Contains("\r\nHost: " + sTarget + "\r\n", SendTo(oServer, sTarget, out oS));
                Assert.Equal(200, oS.responseCode);
                Assert.Null(oS["ui-backcolor"]);
            }
            finally
            {
                oServer.Stop();
            }
        }

        /// <summary>
        /// Sends the request and returns the request head that reached oServer. A bare socket, as Mono's
        /// HttpListener (TestServer) answers 400 to a Host header it does not serve.
        /// </summary>
        private string SendTo(TcpListener oServer, string sHost, out Session oS)
        {
            Task<string> tReceived = Task.Run(() =>
            {
                // Poll takes microseconds, so this waits up to ten seconds and returns null if no
                // request arrives, instead of blocking Accept forever.
                if (!oServer.Server.Poll(10000000, SelectMode.SelectRead)) return null;
                using (TcpClient oClient = oServer.AcceptTcpClient())
                {
                    // Header lines are read up to the blank line that ends the head; the GET
                    // carries no body.
                    StreamReader oReader = new StreamReader(oClient.GetStream(), Encoding.ASCII);
                    StringBuilder sbHead = new StringBuilder();
                    string sLine;
                    while (!String.IsNullOrEmpty(sLine = oReader.ReadLine())) sbHead.Append(sLine + "\r\n");
                    // A minimal 200 with a two-byte body lets the host complete the session, so
                    // Send's wait for Done returns.
                    byte[] arrResponse = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\n\r\nok");
                    oClient.GetStream().Write(arrResponse, 0, arrResponse.Length);
                    return sbHead.ToString();
                }
            });
            oS = Send(sHost);
            // Both the time limit and a null result fail the test when the request went somewhere
            // else.
            Assert.True(tReceived.Wait(10000) && tReceived.Result != null, "the request reached the server");
            return tReceived.Result;
        }

        [Fact]
        public void SaveReportsTheFirstBadLineUnlessAPathIsOnlyInAComment()
        {
            // Each pair is rules text and the number of the first bad line: a bare address with no
            // host after a comment and a blank line (3), host names carrying a path, query or
            // backslash, an upper-case scheme prefix, and a path after the host even with a
            // comment behind it.
            string[,] arrBad =
            {
                { "# comment\r\n\r\n127.0.0.1", "3" },
                { "127.0.0.1 a.test/path", "1" },
                { "127.0.0.1 a.test?q=1", "1" },
                { "127.0.0.1 a.test\\share", "1" },
                { "127.0.0.1 a.test\r\nHTTP://10.0.0.1 b.test", "2" },
                { "127.0.0.1 a.test # /p\r\n127.0.0.1 b.test/ # x", "2" },
            };
            Form oForm = OpenDialog();
            Host.Ui(() => Host.Find<CheckBox>(oForm, "cbEnable").Checked = true);
            // The dialog stays open after each rejection, so one instance serves every case, and
            // each synchronous Ui call finishes before i changes.
            for (int i = 0; i < arrBad.GetLength(0); i++)
            {
                Host.Ui(() => Host.Find<TextBox>(oForm, "txtHostList").Text = arrBad[i, 0]);
                Host.UiAsync(() => Host.Find<Button>(oForm, "btnOk").PerformClick());
                Assert.StartsWith("The rule on line #" + arrBad[i, 1] + " is invalid.", Host.DismissMessageBox("Invalid Rule"));
            }
            // Valid despite its URLs: a comment with leading spaces, a blank line, a tab
            // separator, a URL after #, and a host with a port plus the redirect kind.
            string sGood = "  # http://a.test/\r\n\r\n127.0.0.1\ta.test # see http://a.test/?q\r\n10.0.0.1 b.test:8080 redirect";
            Host.Ui(() =>
            {
                Host.Find<TextBox>(oForm, "txtHostList").Text = sGood;
                Host.Find<CheckBox>(oForm, "cbEnable").Checked = false;
                // No message box is expected, so OK is clicked synchronously; the file must then
                // match line for line, spacing and comments included.
                Host.Find<Button>(oForm, "btnOk").PerformClick();
            });
            Host.WaitFor(() => oForm.IsDisposed, "the dialog to close");
            Assert.Equal(sGood, String.Join("\r\n", File.ReadAllLines(sHostsFile)));
        }

        [Fact]
        public void RulesKeepTheFirstOfDuplicatesAndRerouteUnlessTheKindIsKnown()
        {
            TcpListener oServer = new TcpListener(IPAddress.Loopback, 0);
            oServer.Start();
            try
            {
                // dup.test has two redirect rules written in different case; the first, to
                // first.test, must win. Bogus is no known kind, so other.test is rerouted to the
                // listener with its Host kept.
                SaveRules("first.test DUP.test REDIRECT\r\nsecond.test dup.test redirect\r\n127.0.0.1:" + ((IPEndPoint)oServer.LocalEndpoint).Port + " other.test Bogus", true);
                Assert.Equal("http://first.test/p?q=1", Send("dup.test").oResponse.headers["Location"]);
                Session oS;
                Assert.Contains("\r\nHost: other.test\r\n", SendTo(oServer, "other.test", out oS));
            }
            finally
            {
                oServer.Stop();
            }
        }

        [Fact]
        public void RulesMatchExactHostThenTailThenHostAndPortThenTailAndPort()
        {
            // Traced: x.test:81 takes the exact-host rule before x.test:81; b.x.test:81 falls to
            // *x.test; y.test:81 has no host-only rule, so y.test:81 sends it to three:90 with
            // that rule's port; z.y.test:81 falls to *y.test:81.
            AssertRedirects("one x.test redirect\r\ntwo *x.test redirect\r\nfive x.test:81 redirect\r\nthree:90 y.test:81 redirect\r\nfour *y.test:81 redirect",
                "http x.test:81 http://one:81/p?q=1",
                "http b.x.test:81 http://two:81/p?q=1",
                "http y.test:81 http://three:90/p?q=1",
                "http z.y.test:81 http://four:81/p?q=1");
        }

        [Fact]
        public void RedirectsNameThePortOnlyWhenItIsNotTheSchemesDefault()
        {
            // With no port in the request, http, https and ftp redirects name none, while ws names
            // :80; an explicit port other than the scheme's default, as 8080, 80 under https or
            // 2121, is kept.
            AssertRedirects("new.test old.test redirect",
                "http old.test http://new.test/p?q=1",
                "http old.test:8080 http://new.test:8080/p?q=1",
                "https old.test https://new.test/p?q=1",
                "https old.test:80 https://new.test:80/p?q=1",
                "ftp old.test ftp://new.test/p?q=1",
                "ftp old.test:2121 ftp://new.test:2121/p?q=1",
                "ws old.test ws://new.test:80/p?q=1");
        }

        [Fact]
        public void AtTheNextStartRemappingIsOnWhenThePrefIsSetAndHostsTxtExists()
        {
            File.WriteAllText(sHostsFile, "next.test restart.test redirect\r\n");
            FiddlerApplication.Prefs.SetBoolPref(S_PREF, true);
            // A second plugin instance plays the next start: with the preference true and
            // HOSTS.txt present, OnLoad must add a checked Tools item and turn remapping on
            // without opening the dialog.
            HostsFile.HostsFile oNextStart = new HostsFile.HostsFile();
            Host.Ui(() => oNextStart.OnLoad());
            // The new item is taken from the end of Tools, where OnLoad added it.
            MenuItem miNew = Host.Ui(() => Host.UI.mnuTools.MenuItems[Host.UI.mnuTools.MenuItems.Count - 1]);
            try
            {
                Assert.True(Host.Ui(() => miNew.Checked));
                Assert.Equal("http://next.test/p?q=1", Send("restart.test").oResponse.headers["Location"]);
            }
            finally
            {
                // Unloading and removing the extra item leaves the shared host with a single HOSTS
                // item for later lookups by text.
                Host.Ui(() =>
                {
                    oNextStart.OnBeforeUnload();
                    Host.UI.mnuTools.MenuItems.Remove(miNew);
                });
            }
        }
    }
}
