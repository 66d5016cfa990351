// A stand-in for Fiddler, the host program that loads the extensions in src/: the application
// object, its settings and preferences, and Main, which loads the extensions and runs the window.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Fiddler
{
    public static class FiddlerApplication
    {
        public static frmViewer UI;
        public static readonly Preferences Prefs = new Preferences(CONFIG.GetPath("Root") + "Prefs.txt");
        public static readonly Logger Log = new Logger();
        public static readonly Telemetry oTelemetry = new Telemetry();
        public static readonly Proxy oProxy = new Proxy();
        public static FiddlerScript scriptRules;
        public static bool IsViewerMode = false;
        public static event SessionStateHandler BeforeRequest;
        internal static readonly List<IFiddlerExtension> lstExtensions = new List<IFiddlerExtension>();

        internal static void RaiseBeforeRequest(Session oS)
        {
            SessionStateHandler oHandlers = BeforeRequest;
            if (oHandlers != null) oHandlers(oS);
        }

        public static void ReportException(Exception eX, string sTitle, string sMessage = null)
        {
            MessageBox.Show((sMessage ?? String.Empty) + "\n\n" + eX.Message, sTitle);
        }

        /// <summary>Fiddler's Composer is not rebuilt: the cloned request is logged.</summary>
        public static void DoComposeByCloning(Session oS)
        {
            Log.LogString("Composer: cloned " + oS.RequestMethod + " " + oS.fullUrl);
        }

        /// <summary>Builds the main window, loads the extension assemblies and the .saz files named in arrArgs, and calls OnLoad.</summary>
        public static void Startup(string[] arrArgs)
        {
            Application.EnableVisualStyles();    // ListView groups show only with visual styles
            UI = new frmViewer();
            IntPtr hWnd = UI.Handle;
            List<string> lstFolders = new List<string>();
            AppDomain.CurrentDomain.AssemblyResolve += (o, e) =>
            {
                foreach (string sFolder in lstFolders)
                {
                    string sPath = Path.Combine(sFolder, new AssemblyName(e.Name).Name + ".dll");
                    if (File.Exists(sPath)) return Assembly.LoadFrom(sPath);
                }
                return null;
            };
            foreach (string sArg in arrArgs)
            {
                if (!sArg.OICContains(".dll") && !sArg.OICContains(".exe")) continue;
                Assembly oAssembly = Assembly.LoadFrom(sArg);
                lstFolders.Add(Path.GetDirectoryName(Path.GetFullPath(sArg)));
                foreach (Type oType in oAssembly.GetExportedTypes())
                {
                    if (oType.Name == "Handlers" && scriptRules == null) scriptRules = new FiddlerScript(oType);
                    if (!oType.IsAbstract && typeof(IFiddlerExtension).IsAssignableFrom(oType))
                    {
                        lstExtensions.Add((IFiddlerExtension)Activator.CreateInstance(oType));
                    }
                }
            }
            foreach (IFiddlerExtension oExt in lstExtensions)
            {
                oExt.OnLoad();
            }
            foreach (string sArg in arrArgs)
            {
                if (!sArg.OICContains(".saz")) continue;
                Session[] arrSessions = Utilities.ReadSessionArchive(sArg, true);
                if (arrSessions != null) UI.AddSessions(arrSessions);
            }
            UI.FormClosed += (o, e) => Shutdown();
        }

        /// <summary>Calls OnBeforeUnload on each extension and writes the preferences.</summary>
        public static void Shutdown()
        {
            foreach (IFiddlerExtension oExt in lstExtensions)
            {
                oExt.OnBeforeUnload();
            }
            lstExtensions.Clear();
            Prefs.Save();
        }

        [STAThread]
        public static void Main(string[] arrArgs)
        {
            Application.ThreadException += (o, e) => ReportException(e.Exception, "Extension Error");
            Startup(arrArgs);
            Application.Run(UI);
        }
    }

    public class Logger
    {
        public void LogString(string sMessage)
        {
            Console.WriteLine(sMessage);
            if (FiddlerApplication.UI != null) FiddlerApplication.UI.AppendLog(sMessage);
        }
    }

    /// <summary>Telemetry is not rebuilt: it records nothing.</summary>
    public class Telemetry
    {
        public void TrackFeature(string sCategory, string sFeature, string sValue)
        {
        }
    }

    public static class CONFIG
    {
        public static float flFontSize = 8.25f;

        /// <summary>"Root" is the folder in the FIDDLER_ROOT environment variable, else Documents/Fiddler2; Filters and Captures lie under it.</summary>
        public static string GetPath(string sName)
        {
            string sRoot = Environment.GetEnvironmentVariable("FIDDLER_ROOT");
            if (String.IsNullOrEmpty(sRoot)) sRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Fiddler2");
            sRoot = sRoot.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(sRoot);
            switch (sName)
            {
                case "Filters":
                case "Captures":
                    return sRoot + sName + Path.DirectorySeparatorChar;
                default:
                    return sRoot;
            }
        }

        public static string GetUrl(string sName)
        {
            return "https://docs.fiddler.example/" + sName + "/";
        }
    }

    /// <summary>Preferences kept as name=value lines in a file, read at start and written at exit.</summary>
    public class Preferences
    {
        private readonly string sFilename;
        private readonly Dictionary<string, string> dictPrefs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<KeyValuePair<string, EventHandler<PrefChangeEventArgs>>> lstWatchers = new List<KeyValuePair<string, EventHandler<PrefChangeEventArgs>>>();

        public Preferences(string sFilename)
        {
            this.sFilename = sFilename;
            if (!File.Exists(sFilename)) return;
            foreach (string sLine in File.ReadAllLines(sFilename))
            {
                if (sLine.Contains("=")) dictPrefs[sLine.TrimAfter('=')] = sLine.TrimBefore('=');
            }
        }

        public void Save()
        {
            List<string> lstLines = new List<string>();
            lock (dictPrefs)
            {
                foreach (KeyValuePair<string, string> kvp in dictPrefs) lstLines.Add(kvp.Key + "=" + kvp.Value);
            }
            File.WriteAllLines(sFilename, lstLines);
        }

        /// <summary>
        /// Fiddler's AddWatcher returns a PrefWatcher, which RemoveWatcher then takes. This stub
        /// returns nothing, and RemoveWatcher instead removes the entry with the same prefix and
        /// the same handler.
        /// </summary>
        public void AddWatcher(string sPrefix, EventHandler<PrefChangeEventArgs> oHandler)
        {
            lstWatchers.Add(new KeyValuePair<string, EventHandler<PrefChangeEventArgs>>(sPrefix, oHandler));
        }

        public void RemoveWatcher(string sPrefix, EventHandler<PrefChangeEventArgs> oHandler)
        {
            lstWatchers.Remove(new KeyValuePair<string, EventHandler<PrefChangeEventArgs>>(sPrefix, oHandler));
        }

        public string GetStringPref(string sName, string sDefault)
        {
            string sValue;
            lock (dictPrefs)
            {
                return dictPrefs.TryGetValue(sName, out sValue) ? sValue : sDefault;
            }
        }

        public bool GetBoolPref(string sName, bool bDefault)
        {
            bool bValue;
            return bool.TryParse(GetStringPref(sName, null), out bValue) ? bValue : bDefault;
        }

        public int GetInt32Pref(string sName, int iDefault)
        {
            int iValue;
            return int.TryParse(GetStringPref(sName, null), out iValue) ? iValue : iDefault;
        }

        public void SetStringPref(string sName, string sValue)
        {
            lock (dictPrefs)
            {
                string sOld;
                if (dictPrefs.TryGetValue(sName, out sOld) && sOld == sValue) return;
                dictPrefs[sName] = sValue;
            }
            foreach (KeyValuePair<string, EventHandler<PrefChangeEventArgs>> kvp in lstWatchers.ToArray())
            {
                if (sName.OICStartsWith(kvp.Key)) kvp.Value(this, new PrefChangeEventArgs(sName, sValue));
            }
        }

        public void SetBoolPref(string sName, bool bValue)
        {
            SetStringPref(sName, bValue.ToString());
        }

        public void SetInt32Pref(string sName, int iValue)
        {
            SetStringPref(sName, iValue.ToString());
        }
    }

    /// <summary>
    /// Fiddler compiles the user's FiddlerScript, whose class is Handlers; that engine is not rebuilt.
    /// This calls, by name, the public static methods of a class named Handlers that the host loaded.
    /// </summary>
    public class FiddlerScript
    {
        private readonly Type oHandlers;

        public FiddlerScript(Type oHandlers)
        {
            this.oHandlers = oHandlers;
        }

        public bool HasMethod(string sMethodName)
        {
            return oHandlers.GetMethod(sMethodName, BindingFlags.Public | BindingFlags.Static) != null;
        }

        public bool DoMethod(string sMethodName, object[] arrParams, out object oReturnValue)
        {
            oReturnValue = null;
            MethodInfo oMethod = oHandlers.GetMethod(sMethodName, BindingFlags.Public | BindingFlags.Static);
            if (oMethod == null) return false;
            oReturnValue = oMethod.Invoke(null, arrParams);
            return true;
        }

        public bool DoMethod(string sMethodName, object[] arrParams)
        {
            object oReturnValue;
            return DoMethod(sMethodName, arrParams, out oReturnValue);
        }
    }
}
