// A stand-in for Fiddler, the host program that loads the extensions in src/: HTTP headers
// and host lists, written from the extensions' calls.
using System;
using System.Collections.Generic;
using System.Text;

namespace Fiddler
{
    public class HTTPHeaderItem
    {
        public string Name;
        public string Value;
    }

    public abstract class HTTPHeaders
    {
        protected List<HTTPHeaderItem> lstHeaders = new List<HTTPHeaderItem>();
        public string HTTPVersion = "HTTP/1.1";

        public string this[string sName]
        {
            get
            {
                HTTPHeaderItem oItem = lstHeaders.Find(oH => oH.Name.OICEquals(sName));
                return (oItem == null) ? String.Empty : oItem.Value;
            }
            set
            {
                int iAt = lstHeaders.FindIndex(oH => oH.Name.OICEquals(sName));
                Remove(sName);
                if (value == null) return;
                lstHeaders.Insert((iAt < 0) ? lstHeaders.Count : iAt, new HTTPHeaderItem { Name = sName, Value = value });
            }
        }

        public void Add(string sName, string sValue)
        {
            lstHeaders.Add(new HTTPHeaderItem { Name = sName, Value = sValue });
        }

        public void Remove(string sName)
        {
            lstHeaders.RemoveAll(oH => oH.Name.OICEquals(sName));
        }

        public void RemoveRange(IEnumerable<string> arrNames)
        {
            if (arrNames == null) return;
            foreach (string sName in arrNames) Remove(sName);
        }

        public bool Exists(string sName)
        {
            return lstHeaders.Exists(oH => oH.Name.OICEquals(sName));
        }

        public bool ExistsAny(IEnumerable<string> arrNames)
        {
            if (arrNames == null) return false;
            foreach (string sName in arrNames)
            {
                if (Exists(sName)) return true;
            }
            return false;
        }

        public bool ExistsAndContains(string sName, string sValue)
        {
            return lstHeaders.Exists(oH => oH.Name.OICEquals(sName) && oH.Value.OICContains(sValue));
        }

        public List<HTTPHeaderItem> Items()
        {
            return lstHeaders;
        }

        protected void CopyHeadersTo(HTTPHeaders oTarget)
        {
            oTarget.HTTPVersion = HTTPVersion;
            foreach (HTTPHeaderItem oH in lstHeaders) oTarget.Add(oH.Name, oH.Value);
        }

        protected abstract string FirstLine();

        /// <summary>The first line and the headers as they go on the wire, ending with the blank line.</summary>
        public override string ToString()
        {
            StringBuilder sbHeaders = new StringBuilder(FirstLine() + "\r\n");
            foreach (HTTPHeaderItem oH in lstHeaders) sbHeaders.Append(oH.Name + ": " + oH.Value + "\r\n");
            return sbHeaders.Append("\r\n").ToString();
        }

        /// <summary>Reads header lines (after the first line) up to the blank line.</summary>
        internal void ParseHeaderLines(string[] arrLines)
        {
            for (int i = 1; i < arrLines.Length; i++)
            {
                int iColon = arrLines[i].IndexOf(':');
                if (iColon > 0) Add(arrLines[i].Substring(0, iColon).Trim(), arrLines[i].Substring(iColon + 1).Trim());
            }
        }
    }

    public class HTTPRequestHeaders : HTTPHeaders
    {
        public string HTTPMethod = "GET";
        public string RequestPath = "/";
        public string UriScheme = "http";

        public HTTPRequestHeaders Clone()
        {
            HTTPRequestHeaders oClone = new HTTPRequestHeaders { HTTPMethod = HTTPMethod, RequestPath = RequestPath, UriScheme = UriScheme };
            CopyHeadersTo(oClone);
            return oClone;
        }

        protected override string FirstLine()
        {
            return HTTPMethod + " " + RequestPath + " " + HTTPVersion;
        }

        /// <summary>Parses "METHOD url HTTP/1.1" and the header lines; an absolute url sets the scheme and Host.</summary>
        public static HTTPRequestHeaders Parse(string sHeaders)
        {
            string[] arrLines = sHeaders.Replace("\r\n", "\n").Split('\n');
            string[] arrFirst = arrLines[0].Split(' ');
            HTTPRequestHeaders oHeaders = new HTTPRequestHeaders { HTTPMethod = arrFirst[0] };
            if (arrFirst.Length > 2) oHeaders.HTTPVersion = arrFirst[2];
            oHeaders.ParseHeaderLines(arrLines);
            string sUrl = (arrFirst.Length > 1) ? arrFirst[1] : "/";
            int iScheme = sUrl.IndexOf("://", StringComparison.Ordinal);
            if (iScheme > 0)
            {
                oHeaders.UriScheme = sUrl.Substring(0, iScheme).ToLower();
                string sRest = sUrl.Substring(iScheme + 3);
                int iSlash = sRest.IndexOf('/');
                if (!oHeaders.Exists("Host")) oHeaders["Host"] = (iSlash < 0) ? sRest : sRest.Substring(0, iSlash);
                sUrl = (iSlash < 0) ? "/" : sRest.Substring(iSlash);
            }
            oHeaders.RequestPath = sUrl;
            return oHeaders;
        }
    }

    public class HTTPResponseHeaders : HTTPHeaders
    {
        public int HTTPResponseCode = 200;
        public string HTTPResponseStatus = "200 OK";

        public void SetStatus(int iCode, string sText)
        {
            HTTPResponseCode = iCode;
            HTTPResponseStatus = iCode + " " + sText;
        }

        public HTTPResponseHeaders Clone()
        {
            HTTPResponseHeaders oClone = new HTTPResponseHeaders { HTTPResponseCode = HTTPResponseCode, HTTPResponseStatus = HTTPResponseStatus };
            CopyHeadersTo(oClone);
            return oClone;
        }

        protected override string FirstLine()
        {
            return HTTPVersion + " " + HTTPResponseStatus;
        }

        /// <summary>Parses "HTTP/1.1 200 OK" and the header lines.</summary>
        public static HTTPResponseHeaders Parse(string sHeaders)
        {
            string[] arrLines = sHeaders.Replace("\r\n", "\n").Split('\n');
            string[] arrFirst = arrLines[0].Split(new char[] { ' ' }, 2);
            HTTPResponseHeaders oHeaders = new HTTPResponseHeaders { HTTPVersion = arrFirst[0] };
            if (arrFirst.Length > 1)
            {
                oHeaders.HTTPResponseStatus = arrFirst[1].Trim();
                int.TryParse(oHeaders.HTTPResponseStatus.TrimAfter(' '), out oHeaders.HTTPResponseCode);
            }
            oHeaders.ParseHeaderLines(arrLines);
            return oHeaders;
        }
    }

    /// <summary>A list of hosts such as "example.com; *.tools.example:8080".</summary>
    public class HostList
    {
        private readonly List<string> lstEntries = new List<string>();

        public HostList(string sList)
        {
            if (sList == null) return;
            foreach (string sEntry in sList.Split(new char[] { ';', ',', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                lstEntries.Add(sEntry.Trim().ToLower());
            }
        }

        /// <summary>
        /// Fiddler's HostList gives tokens such as &lt;local&gt; and &lt;loopback&gt; a special
        /// meaning; this stub compares them as plain hostnames.
        /// </summary>
        public bool ContainsHost(string sHostname, int iPort)
        {
            sHostname = (sHostname ?? String.Empty).ToLower();
            foreach (string sEntry in lstEntries)
            {
                string sHost = sEntry;
                int iEntryPort = -1;
                Utilities.CrackHostAndPort(sEntry, out sHost, ref iEntryPort);
                if ((iEntryPort != -1) && (iEntryPort != iPort)) continue;
                if (sHost.StartsWith("*.") ? sHostname.EndsWith(sHost.Substring(1)) : (sHost == sHostname)) return true;
            }
            return false;
        }

        public override string ToString()
        {
            return String.Join("; ", lstEntries);
        }
    }
}
