using System;
using System.IO;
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
        internal static readonly string sRoot = Path.Combine(Path.GetTempPath(), "SimpleFilterTests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        private static readonly object oLock = new object();
        private static bool bStarted;

        internal static frmViewer UI
        {
            get
            {
                lock (oLock)
                {
                    if (!bStarted)
                    {
                        Environment.SetEnvironmentVariable("FIDDLER_ROOT", sRoot);
                        ManualResetEvent oReady = new ManualResetEvent(false);
                        Thread oThread = new Thread(() =>
                        {
                            FiddlerApplication.Startup(new string[] { typeof(SimpleFilter).Assembly.Location, typeof(Host).Assembly.Location });
                            FiddlerApplication.UI.Load += (o, e) => oReady.Set();
                            Application.Run(FiddlerApplication.UI);
                        }) { IsBackground = true };
                        oThread.SetApartmentState(ApartmentState.STA);
                        oThread.Start();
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
            return (T)UI.Invoke(oFunc);
        }

        internal static void Ui(Action oAction)
        {
            UI.Invoke(oAction);
        }

        /// <summary>Starts a step that may open a modal dialog, without waiting for it.</summary>
        internal static void UiAsync(Action oAction)
        {
            UI.BeginInvoke(oAction);
        }

        /// <summary>Waits until the condition holds on the UI thread; fails after ten seconds.</summary>
        internal static void WaitFor(Func<bool> oCondition, string sWhat)
        {
            DateTime dtEnd = DateTime.Now.AddSeconds(10);
            while (!Ui(oCondition))
            {
                Assert.True(DateTime.Now < dtEnd, "Timed out waiting for " + sWhat);
                Thread.Sleep(50);
            }
        }

        /// <summary>Finds a control by its Name under a root control.</summary>
        internal static T Find<T>(Control oRoot, string sName) where T : Control
        {
            Control[] arrFound = oRoot.Controls.Find(sName, true);
            Assert.True(arrFound.Length > 0, "No control named " + sName);
            return (T)arrFound[0];
        }

        /// <summary>Waits for an open form with the given title and returns it.</summary>
        internal static Form WaitForForm(string sTitle)
        {
            Form oFound = null;
            WaitFor(() =>
            {
                foreach (Form oForm in Application.OpenForms)
                {
                    if (oForm.Text.StartsWith(sTitle) && oForm.Visible) oFound = oForm;
                }
                return oFound != null;
            }, "a window titled " + sTitle);
            return oFound;
        }

        internal static MenuItem MenuItem(Menu oMenu, string sText)
        {
            foreach (MenuItem oItem in oMenu.MenuItems)
            {
                if (oItem.Text.Replace("&", "") == sText) return oItem;
                MenuItem oChild = MenuItem(oItem, sText);
                if (oChild != null) return oChild;
            }
            return null;
        }
    }
}
