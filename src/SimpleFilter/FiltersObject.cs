/*
 * Holds a set of filter settings in fields, converts its header and URL lists between text and
 * arrays, decides from a Session's URL whether to hide it, and saves or loads the whole set as
 * XML. The Assign and Get methods convert the lists, while ShouldHideByURL reads the URL arrays
 * through AnyURLMatches and writes the Session's ui-hide flag. SaveToFile and LoadFromFile both
 * walk GetSettings, which finds the instance fields by reflection. A new non-public instance field
 * is therefore saved and loaded with no further code, as long as LoadFromFile can convert its
 * type. Each field name is its XML element name, so renaming a field leaves its old saved value
 * unread.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using Fiddler;

namespace SimpleFilter
{
    /// <summary>
    /// The filter settings that the Filters tab edits and that SimpleFilter applies to each Session.
    /// </summary>
    internal class FiltersObject
    {
        internal bool Enabled;
        /// <summary>
        /// GetSettings leaves out this field, bShowOnlyPID and iShowOnlyPID, so none of the three
        /// is written to or read from a filterset file.
        /// </summary>
        internal bool _bFilterListIsDirty;

        internal HostList hlHosts;
        internal FilterActions iFilterActions;
        internal int iShowOnlyZone;
        internal int iResponseType;
        internal int iMinSize;
        internal int iMaxSize;
        internal int iShowOnlyPID;

        internal bool bShowOnlyPID, bHideSvcHost, bHideNonIE;
        internal bool bBreakPost, bBreakXHR, bBreakQueryString, bBreakContentType;
        internal bool bHideSuccess, bHideNon2xx, bHide304, bHideRedirects, bHide401;
        internal bool bBlockScript, bBlockImages, bBlockFlash, bBlockCSS;
        internal bool bUseMinSize, bUseMaxSize, bHeatMap, bFlagSetCookie;
        internal bool bFlagRequestHeader, bFlagResponseHeader, bDeleteRequestHeader, bDeleteResponseHeader;
        internal bool bSetRequestHeader, bSetResponseHeader, bShowOnlyIfURLContains, bHideIfURLContains;

        internal string sBreakContentType = String.Empty;
        internal string sSetRequestHeader = String.Empty;
        internal string sSetRequestHeaderValue = String.Empty;
        internal string sSetResponseHeader = String.Empty;
        internal string sSetResponseHeaderValue = String.Empty;

        /// <summary>
        /// Each list starts empty rather than null. The Assign methods and LoadFromFile replace it
        /// with a SplitList result, which is never null, so the Get methods and AnyURLMatches can
        /// join or iterate it as is.
        /// </summary>
        internal string[] arrFlagRequestHeaders = new string[0];
        internal string[] arrFlagResponseHeaders = new string[0];
        internal string[] arrDeleteRequestHeaders = new string[0];
        internal string[] arrDeleteResponseHeaders = new string[0];
        internal string[] arrURLShowOnly = new string[0];
        internal string[] arrURLHide = new string[0];

        /// <summary>
        /// A null list counts as empty, and runs of separators give no empty entries: "Cookie,
        /// ;X-Test" split on ' ', ',' and ';' gives ["Cookie", "X-Test"].
        /// </summary>
        private static string[] SplitList(string sList, params char[] arrSeparators)
        {
            return (sList ?? String.Empty).Split(arrSeparators, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Header lists accept a space, comma or semicolon between names, but the Get methods
        /// rejoin them with single spaces, so "A,B" is read back as "A B".
        /// </summary>
        internal void AssignFlagRequestHeadersList(string sList) { arrFlagRequestHeaders = SplitList(sList, ' ', ',', ';'); }
        internal void AssignFlagResponseHeadersList(string sList) { arrFlagResponseHeaders = SplitList(sList, ' ', ',', ';'); }
        internal void AssignDeleteRequestHeadersList(string sList) { arrDeleteRequestHeaders = SplitList(sList, ' ', ',', ';'); }
        internal void AssignDeleteResponseHeadersList(string sList) { arrDeleteResponseHeaders = SplitList(sList, ' ', ',', ';'); }
        /// <summary>
        /// URL lists split only on spaces, so a REGEX: or EXACT: entry may hold commas and
        /// semicolons but no space; joining with spaces and splitting again gives back the same
        /// array.
        /// </summary>
        internal void AssignURLShowOnlyList(string sList) { arrURLShowOnly = SplitList(sList, ' '); }
        internal void AssignURLHideList(string sList) { arrURLHide = SplitList(sList, ' '); }

        internal string GetFlagRequestHeadersList() { return String.Join(" ", arrFlagRequestHeaders); }
        internal string GetFlagResponseHeadersList() { return String.Join(" ", arrFlagResponseHeaders); }
        internal string GetDeleteRequestHeadersList() { return String.Join(" ", arrDeleteRequestHeaders); }
        internal string GetDeleteResponseHeadersList() { return String.Join(" ", arrDeleteResponseHeaders); }
        internal string GetURLShowOnlyList() { return String.Join(" ", arrURLShowOnly); }
        internal string GetURLHideList() { return String.Join(" ", arrURLHide); }

        /// <summary>
        /// An entry REGEX:x matches when x matches the full URL, EXACT:x when the full URL is x,
        /// any other entry when the URL contains it, ignoring case. A malformed REGEX: entry matches nothing.
        /// </summary>
        private static bool AnyURLMatches(string[] arrEntries, string sURL)
        {
            foreach (string sEntry in arrEntries)
            {
                // A malformed pattern makes Regex throw an ArgumentException; catching it inside
                // the loop lets the remaining entries still be tried.
                try
                {
                    if (sEntry.OICStartsWith("REGEX:") ? Regex.IsMatch(sURL, sEntry.Substring(6))
                        : sEntry.OICStartsWith("EXACT:") ? (sURL == sEntry.Substring(6))
                        : sURL.OICContains(sEntry))
                    {
                        return true;
                    }
                }
                catch (ArgumentException)
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Flags the Session ui-hide and returns true when it fails the URL show-only list or matches the URL hide list.
        /// </summary>
        internal bool ShouldHideByURL(Session oSession)
        {
            // The show-only list is checked first, so a URL that fails it is tagged ShowOnlyURL
            // even when it also matches the hide list. When neither test hides the Session,
            // ui-hide is left as it was, not cleared.
            if (bShowOnlyIfURLContains && !AnyURLMatches(arrURLShowOnly, oSession.fullUrl))
            {
                oSession["ui-hide"] = "FiltersTab>ShowOnlyURL";
                return true;
            }
            if (bHideIfURLContains && AnyURLMatches(arrURLHide, oSession.fullUrl))
            {
                oSession["ui-hide"] = "FiltersTab>HideURL";
                return true;
            }
            return false;
        }

        private FieldInfo[] GetSettings()
        {
            // Reflection counts internal fields as non-public, so Instance with NonPublic finds
            // them all. The order of the fields is not guaranteed, and nothing depends on it,
            // since LoadFromFile looks each element up by name.
            return Array.FindAll(GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic), oField => oField.Name != "_bFilterListIsDirty" && oField.Name != "bShowOnlyPID" && oField.Name != "iShowOnlyPID");
        }

        /// <summary>
        /// Writes the filterset as XML, one element per setting, creating the folder when it is missing.
        /// </summary>
        internal void SaveToFile(string sFilename)
        {
            // GetFullPath is needed because Path.GetDirectoryName of a bare name such as "x.xml"
            // is empty, and Directory.CreateDirectory throws on an empty path; with it, the folder
            // is the current directory, which already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(sFilename)));
            using (XmlWriter oWriter = XmlWriter.Create(sFilename, new XmlWriterSettings { Indent = true }))
            {
                oWriter.WriteStartElement("Filters");
                foreach (FieldInfo oField in GetSettings())
                {
                    object oValue = oField.GetValue(this);
                    // Arrays are joined with spaces to match the SplitList(' ') in LoadFromFile.
                    // Other values go through Convert.ToString with the invariant culture, so
                    // bools become True or False, numbers carry no culture-specific separators,
                    // and a HostList becomes its ToString text.
                    string sValue = (oValue is string[]) ? String.Join(" ", (string[])oValue) : Convert.ToString(oValue, CultureInfo.InvariantCulture);
                    oWriter.WriteElementString(oField.Name, sValue ?? String.Empty);
                }
                oWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads a filterset written by SaveToFile; a missing file leaves the settings as they are.
        /// </summary>
        internal void LoadFromFile(string sFilename)
        {
            // A missing file returns silently, but a file that isn't well-formed XML makes
            // oDoc.Load throw before any field changes.
            if (!File.Exists(sFilename)) return;
            XmlDocument oDoc = new XmlDocument();
            oDoc.Load(sFilename);
            foreach (FieldInfo oField in GetSettings())
            {
                // DocumentElement[name] gives the first child element with that name, or null. An
                // absent element leaves its field unchanged, so a file written before a field
                // existed still loads.
                XmlNode oNode = oDoc.DocumentElement[oField.Name];
                if (oNode == null) continue;
                string sValue = oNode.InnerText;
                Type oType = oField.FieldType;
                // A string[] goes through SplitList, a HostList through its string constructor, an
                // enum through Enum.Parse, and the rest through Convert.ChangeType with the
                // invariant culture, which reads what SaveToFile wrote. Text that doesn't parse
                // for its type, such as an empty iMinSize, throws out of this loop and leaves the
                // fields before it already changed.
                oField.SetValue(this, (oType == typeof(string[])) ? SplitList(sValue, ' ')
                    : (oType == typeof(HostList)) ? new HostList(sValue)
                    : oType.IsEnum ? Enum.Parse(oType, sValue)
                    : Convert.ChangeType(sValue, oType, CultureInfo.InvariantCulture));
            }
        }
    }
}
