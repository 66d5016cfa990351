using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Fiddler;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SimpleFilter.Tests
{
    /// <summary>
    /// Starts the stand-in host once, as its Main does, on a UI thread of its own, with the
    /// real SimpleFilter.dll, and runs test steps on that thread.
    /// </summary>
    internal static class Host
    {
        /// <summary>
        /// Each run gets its own folder under the temp path, so files from earlier runs never show
        /// up. It ends with a separator because file names are appended to it directly, as in
        /// CONFIG.GetPath("Root") + "HOSTS.txt".
        /// </summary>
        internal static readonly string sRoot = Path.Combine(Path.GetTempPath(), "SimpleFilterTests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        private static readonly object oLock = new object();
        private static bool bStarted;

        internal static frmViewer UI
        {
            get
            {
                // The lock makes concurrent first callers wait, so the host starts only once.
                // bStarted is set only after the form has loaded.
                lock (oLock)
                {
                    if (!bStarted)
                    {
                        // Set before the thread starts, so Startup already sees the test root.
                        Environment.SetEnvironmentVariable("FIDDLER_ROOT", sRoot);
                        ManualResetEvent oReady = new ManualResetEvent(false);
                        Thread oThread = new Thread(() =>
                        {
                            FiddlerApplication.Startup(new string[] { typeof(SimpleFilter).Assembly.Location, typeof(Host).Assembly.Location });
                            // Subscribed before Application.Run shows the form, so Load cannot
                            // fire unseen. Until it fires the form may have no handle, and Invoke
                            // on it would throw.
                            FiddlerApplication.UI.Load += (o, e) => oReady.Set();
                            Application.Run(FiddlerApplication.UI);
                        }) { IsBackground = true };
                        // WinForms dialogs, drag and drop and the clipboard need an STA thread.
                        // The apartment can only be set before Start.
                        oThread.SetApartmentState(ApartmentState.STA);
                        oThread.Start();
                        // The caller blocks here, inside the lock, until the form's Load has run.
                        oReady.WaitOne();
                        bStarted = true;
                    }
                }
                return FiddlerApplication.UI;
            }
        }

        /// <summary>Runs a step on the UI thread and returns its result.</summary>
        internal static T Ui<T>(Func<T> oFunc)
        {
            // Invoke blocks until the step has run and returns its result boxed. An exception
            // thrown by the step surfaces here, so asserts inside a step fail the test. A step
            // that opens a modal dialog would block here until the dialog closes; use UiAsync for
            // those.
            return (T)UI.Invoke(oFunc);
        }

        internal static void Ui(Action oAction)
        {
            UI.Invoke(oAction);
        }

        /// <summary>
        /// Starts a step that may open a modal dialog, without waiting for it. The step runs from a
        /// timer tick on the UI thread, as a user's click would.
        /// </summary>
        internal static void UiAsync(Action oAction)
        {
            // The timer is started inside Ui, so this returns at once and the caller is free to
            // answer the dialog the step opens.
            Ui(() =>
            {
                System.Windows.Forms.Timer oTimer = new System.Windows.Forms.Timer { Interval = 1 };
                oTimer.Tick += (o, e) =>
                {
                    // Disposed before the step runs. A modal dialog pumps messages, and a live
                    // timer would tick again and run the step twice.
                    oTimer.Dispose();
                    oAction();
                };
                oTimer.Start();
            });
        }

        /// <summary>Waits until the condition holds on the UI thread; fails after ten seconds.</summary>
        internal static void WaitFor(Func<bool> oCondition, string sWhat, bool bOnUIThread = true)
        {
            // Polled every 50 ms, and ten seconds is the limit for every wait.
            DateTime dtEnd = DateTime.Now.AddSeconds(10);
            // With bOnUIThread false the condition runs on the calling thread. Pass false for
            // conditions that call Ui themselves or that read state not owned by the UI thread.
            while (!(bOnUIThread ? Ui(oCondition) : oCondition()))
            {
                Assert.True(DateTime.Now < dtEnd, "Timed out waiting for " + sWhat);
                Thread.Sleep(50);
            }
        }

        /// <summary>Finds a control by its Name under a root control.</summary>
        internal static T Find<T>(Control oRoot, string sName) where T : Control
        {
            // Searches all descendants. When several controls share a name, the first one found is
            // used.
            Control[] arrFound = oRoot.Controls.Find(sName, true);
            Assert.True(arrFound.Length > 0, "No control named " + sName);
            return (T)arrFound[0];
        }

        /// <summary>
        /// Waits for a shown form whose title starts with sTitle and returns it. Mono does not always
        /// list modal forms in Application.OpenForms, so its window table is searched too.
        /// </summary>
        internal static Form WaitForForm(string sTitle)
        {
            Form oFound = null;
            // Mono's private table of all native windows. Its values are Hwnd objects that each
            // have a Handle.
            Hashtable htWindows = (Hashtable)typeof(Form).Assembly.GetType("System.Windows.Forms.Hwnd").GetField("windows", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            WaitFor(() =>
            {
                object[] arrHwnds;
                // Copied under the table's lock, because the UI thread adds and removes entries as
                // windows open and close. Enumerating a Hashtable while it changes throws.
                lock (htWindows) arrHwnds = htWindows.Values.Cast<object>().ToArray();
                // FromHandle gives null for windows that belong to no control. Those nulls, and
                // controls that are not forms, are skipped below.
                IEnumerable<Form> oForms = arrHwnds.Select(oHwnd => Control.FromHandle((IntPtr)oHwnd.GetType().GetProperty("Handle").GetValue(oHwnd)) as Form);
                // A prefix match, so a title with extra text after sTitle is found. The first
                // visible match wins.
                oFound = oForms.Concat(Application.OpenForms.Cast<Form>()).FirstOrDefault(oForm => oForm != null && oForm.Visible && oForm.Text.StartsWith(sTitle));
                return oFound != null;
            }, "a window titled " + sTitle, false);
            return oFound;
        }

        /// <summary>Answers the open or save dialog titled sTitle with a path, or cancels it when sPath is null.</summary>
        internal static void AnswerFileDialog(string sTitle, string sPath)
        {
            Form oDialog = WaitForForm(sTitle);
            Ui(() =>
            {
                Control[] arrControls = oDialog.Controls.Cast<Control>().ToArray();
                // The editable ComboBox of exactly that type is taken as the file name box.
                // Drop-down-list combos and subclasses are passed over.
                ComboBox cbxFilename = arrControls.OfType<ComboBox>().First(oCombo => oCombo.GetType() == typeof(ComboBox) && oCombo.DropDownStyle != ComboBoxStyle.DropDownList);
                cbxFilename.Text = sPath ?? String.Empty;
                // Clicks Cancel when sPath is null. Otherwise it clicks whichever of Save or Open
                // the dialog shows.
                arrControls.OfType<Button>().First(oButton => oButton.Text == ((sPath == null) ? "Cancel" : (oButton.Text == "Save") ? "Save" : "Open")).PerformClick();
            });
        }

        /// <summary>Answers the prompt (frmPrompt, or a file name prompt) titled sTitle, or cancels it when sText is null.</summary>
        internal static void AnswerPrompt(string sTitle, string sText)
        {
            Form oPrompt = WaitForForm(sTitle);
            Ui(() =>
            {
                if (sText != null) Find<TextBox>(oPrompt, "txtUserResponse").Text = sText;
                Find<Button>(oPrompt, (sText == null) ? "btnCancel" : "btnOK").PerformClick();
            });
        }

        /// <summary>Closes the message box titled sTitle, waits until its Show has returned, and returns its text.</summary>
        internal static string DismissMessageBox(string sTitle)
        {
            Form oBox = WaitForForm(sTitle);
            string sMessage = Ui(() =>
            {
                // Mono keeps the message box's text in this private field.
                string sText = (string)oBox.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(oBox);
                oBox.Close();
                return sText;
            });
            // is_modal stays true until ShowDialog has returned. After this wait, the code
            // following the message box has resumed.
            FieldInfo fiModal = typeof(Form).GetField("is_modal", BindingFlags.NonPublic | BindingFlags.Instance);
            WaitFor(() => !(bool)fiModal.GetValue(oBox), "the message box to return", false);
            return sMessage;
        }

        /// <summary>Raises a control's event as WinForms does, through its protected On... method; call it on the UI thread.</summary>
        internal static void Raise(Control oControl, string sMethod, EventArgs oArgs)
        {
            oControl.GetType().GetMethod(sMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oControl, new object[] { oArgs });
        }

        /// <summary>Selects exactly the rows at the given indexes, as a user's clicks do.</summary>
        internal static ListView Select(ListView lvList, params int[] arrIndexes)
        {
            Ui(() =>
            {
                // Every row is set, so rows not named are deselected. With no indexes, nothing
                // stays selected.
                foreach (ListViewItem oLVI in lvList.Items) oLVI.Selected = arrIndexes.Contains(oLVI.Index);
            });
            return lvList;
        }

        internal static MenuItem MenuItem(Menu oMenu, string sText)
        {
            foreach (MenuItem oItem in oMenu.MenuItems)
            {
                // Mnemonic markers are dropped, so "New Session Clip&board..." matches "New
                // Session Clipboard...". The search is depth first and returns null when nothing
                // matches.
                if (oItem.Text.Replace("&", "") == sText) return oItem;
                MenuItem oChild = MenuItem(oItem, sText);
                if (oChild != null) return oChild;
            }
            return null;
        }
    }

    /// <summary>
    /// A small HTTP server on 127.0.0.1 whose answer the test sets: each request is recorded
    /// and answered with iStatus, sContentType and sBody (and the extra headers).
    /// </summary>
    internal class TestServer : IDisposable
    {
        private readonly HttpListener oListener = new HttpListener();
        internal readonly int iPort;
        internal int iStatus = 200;
        internal string sContentType = "text/plain";
        internal string sBody = "hello";
        internal WebHeaderCollection oExtraHeaders = new WebHeaderCollection();
        internal readonly System.Collections.Concurrent.ConcurrentQueue<HttpListenerRequest> queRequests = new System.Collections.Concurrent.ConcurrentQueue<HttpListenerRequest>();

        internal TestServer()
        {
            // HttpListener needs a fixed port in its prefix. A free port is found by binding port
            // 0 and releasing it.
            System.Net.Sockets.TcpListener oProbe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            oProbe.Start();
            iPort = ((IPEndPoint)oProbe.LocalEndpoint).Port;
            oProbe.Stop();
            oListener.Prefixes.Add("http://127.0.0.1:" + iPort + "/");
            oListener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (oListener.IsListening)
            {
                HttpListenerContext oContext;
                // GetContext throws once Dispose has closed the listener, which ends this thread.
                try { oContext = oListener.GetContext(); }
                catch (Exception) { return; }
                // Recorded before the answer is written, so once a session is done its request is
                // already in the queue.
                queRequests.Enqueue(oContext.Request);
                // The answer fields are read for each request, so a test may change them between
                // requests.
                byte[] arrBody = Encoding.UTF8.GetBytes(sBody);
                oContext.Response.StatusCode = iStatus;
                oContext.Response.ContentType = sContentType;
                foreach (string sName in oExtraHeaders.AllKeys) oContext.Response.AddHeader(sName, oExtraHeaders[sName]);
                // The length is set before the body is written, since headers cannot change once
                // output starts.
                oContext.Response.ContentLength64 = arrBody.Length;
                oContext.Response.OutputStream.Write(arrBody, 0, arrBody.Length);
                oContext.Response.Close();
            }
        }

        public void Dispose()
        {
            oListener.Close();
        }
    }
}
