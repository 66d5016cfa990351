// A stand-in for Fiddler, the host program that loads the extensions in src/: a Session is one
// request and its response, with the flags and helpers that the extensions call.
using System;
using System.Collections.Specialized;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Fiddler
{
    public class ClientChatter
    {
        public HTTPRequestHeaders headers;

        public string this[string sName]
        {
            get { return headers[sName]; }
            set { headers[sName] = value; }
        }
    }

    public class ServerChatter
    {
        public HTTPResponseHeaders headers;

        public string this[string sName]
        {
            get { return headers[sName]; }
            set { headers[sName] = value; }
        }
    }

    public class Session
    {
        private static int iLastId;

        public readonly int id = Interlocked.Increment(ref iLastId);
        public ClientChatter oRequest = new ClientChatter();
        public ServerChatter oResponse = new ServerChatter();
        public StringDictionary oFlags = new StringDictionary();
        public byte[] requestBodyBytes;
        public byte[] responseBodyBytes;
        public SessionStates state = SessionStates.Created;
        public SessionTimers Timers = new SessionTimers();
        public bool bBufferResponse;
        internal bool bBypassServer;
        private SessionFlags _flagsBits;
        private EventHandler<EventArgs> _OnCompleteTransaction;

        public Session(HTTPRequestHeaders oRequestHeaders, byte[] arrRequestBody)
        {
            oRequest.headers = oRequestHeaders;
            requestBodyBytes = arrRequestBody ?? new byte[0];
        }

        /// <summary>Copies the request, the response and the flags of another Session.</summary>
        public Session(Session oSource)
            : this(oSource.oRequest.headers.Clone(), Utilities.Dupe(oSource.requestBodyBytes))
        {
            if (oSource.oResponse.headers != null) oResponse.headers = oSource.oResponse.headers.Clone();
            responseBodyBytes = Utilities.Dupe(oSource.responseBodyBytes);
            foreach (string sKey in oSource.oFlags.Keys) oFlags[sKey] = oSource.oFlags[sKey];
            state = oSource.state;
            Timers.FiddlerBeginRequest = oSource.Timers.FiddlerBeginRequest;
            Timers.ServerDoneResponse = oSource.Timers.ServerDoneResponse;
        }

        /// <summary>Fires when the Session is done; a handler added after that runs at once.</summary>
        public event EventHandler<EventArgs> OnCompleteTransaction
        {
            add
            {
                lock (this)
                {
                    if (state < SessionStates.Done)
                    {
                        _OnCompleteTransaction += value;
                        return;
                    }
                }
                value(this, EventArgs.Empty);
            }
            remove
            {
                lock (this) { _OnCompleteTransaction -= value; }
            }
        }

        internal void FinishTransaction()
        {
            EventHandler<EventArgs> oHandlers;
            lock (this)
            {
                state = SessionStates.Done;
                oHandlers = _OnCompleteTransaction;
                _OnCompleteTransaction = null;
            }
            if (oHandlers != null) oHandlers(this, EventArgs.Empty);
        }

        public string this[string sFlag]
        {
            get { return oFlags[sFlag]; }
            set
            {
                if (value == null) oFlags.Remove(sFlag);
                else oFlags[sFlag] = value;
            }
        }

        public HTTPRequestHeaders RequestHeaders
        {
            get { return oRequest.headers; }
        }

        public string RequestMethod
        {
            get { return oRequest.headers.HTTPMethod; }
        }

        public bool HTTPMethodIs(string sMethod)
        {
            return RequestMethod.OICEquals(sMethod);
        }

        /// <summary>The Host header: setting it changes where the request goes.</summary>
        public string host
        {
            get { return oRequest.headers["Host"]; }
            set { oRequest.headers["Host"] = value; }
        }

        public string hostname
        {
            get
            {
                string sHostname;
                int iPort = 0;
                Utilities.CrackHostAndPort(host, out sHostname, ref iPort);
                return sHostname;
            }
        }

        public int port
        {
            get
            {
                string sHostname;
                int iPort = isHTTPS ? 443 : oRequest.headers.UriScheme.OICEquals("ftp") ? 21 : 80;
                Utilities.CrackHostAndPort(host, out sHostname, ref iPort);
                return iPort;
            }
        }

        public bool isTunnel
        {
            get { return HTTPMethodIs("CONNECT"); }
        }

        public bool isHTTPS
        {
            get { return oRequest.headers.UriScheme.OICEquals("https"); }
        }

        public string PathAndQuery
        {
            get { return oRequest.headers.RequestPath; }
        }

        public string url
        {
            get { return host + PathAndQuery; }
        }

        public string fullUrl
        {
            get { return oRequest.headers.UriScheme + "://" + url; }
        }

        public int responseCode
        {
            get { return (oResponse.headers == null) ? 0 : oResponse.headers.HTTPResponseCode; }
        }

        /// <summary>The process id from the "x-ProcessInfo" flag ("name:pid"), else 0.</summary>
        public int LocalProcessID
        {
            get
            {
                int iPID;
                return (oFlags["x-ProcessInfo"] != null) && int.TryParse(oFlags["x-ProcessInfo"].TrimBefore(':'), out iPID) ? iPID : 0;
            }
        }

        public string LocalProcess
        {
            get { return (oFlags["x-ProcessInfo"] == null) ? String.Empty : oFlags["x-ProcessInfo"].TrimAfter(':'); }
        }

        /// <summary>
        /// This method and GetResponseBodyAsString always decode the body as UTF-8 and ignore any
        /// charset named in Content-Type, unlike Fiddler, which decodes with the charset the
        /// headers declare.
        /// </summary>
        public string GetRequestBodyAsString()
        {
            byte[] arrBody = Utilities.Dupe(requestBodyBytes);
            Utilities.utilDecodeHTTPBody(oRequest.headers, ref arrBody);
            return Encoding.UTF8.GetString(arrBody);
        }

        public string GetResponseBodyAsString()
        {
            byte[] arrBody = Utilities.Dupe(responseBodyBytes);
            if (oResponse.headers != null) Utilities.utilDecodeHTTPBody(oResponse.headers, ref arrBody);
            return Encoding.UTF8.GetString(arrBody);
        }

        /// <summary>Gives the Session an empty 200 response, so the host does not contact the server.</summary>
        public void utilCreateResponseAndBypassServer()
        {
            bBypassServer = true;
            oResponse.headers = new HTTPResponseHeaders();
            oResponse.headers["Content-Length"] = "0";
            responseBodyBytes = new byte[0];
        }

        public void utilSetResponseBody(string sBody)
        {
            responseBodyBytes = Encoding.UTF8.GetBytes(sBody ?? String.Empty);
            oResponse.headers.Remove("Transfer-Encoding");
            oResponse.headers.Remove("Content-Encoding");
            oResponse.headers["Content-Length"] = responseBodyBytes.Length.ToString();
        }

        public bool isFlagSet(SessionFlags oFlag)
        {
            return (_flagsBits & oFlag) == oFlag;
        }

        public void UNSTABLE_SetBitFlag(SessionFlags oFlag, bool bOn)
        {
            _flagsBits = bOn ? (_flagsBits | oFlag) : (_flagsBits & ~oFlag);
        }

        /// <summary>The request as sent: first line with the full URL, headers, blank line, body.</summary>
        internal byte[] ToRequestBytes(bool bFullUrl)
        {
            string sHeaders = oRequest.headers.ToString();
            if (bFullUrl) sHeaders = RequestMethod + " " + fullUrl + sHeaders.Substring(sHeaders.IndexOf(' ', RequestMethod.Length + 1));
            return Utilities.Concat(Encoding.UTF8.GetBytes(sHeaders), requestBodyBytes);
        }

        internal byte[] ToResponseBytes()
        {
            if (oResponse.headers == null) return new byte[0];
            return Utilities.Concat(Encoding.UTF8.GetBytes(oResponse.headers.ToString()), responseBodyBytes);
        }

        /// <summary>Opens a plain window with the raw request, the raw response and the flags.</summary>
        public void actInspectInNewWindow()
        {
            StringBuilder sbFlags = new StringBuilder();
            foreach (string sKey in oFlags.Keys) sbFlags.Append(sKey + ": " + oFlags[sKey] + "\r\n");
            Form oForm = new Form { Text = "Session #" + id + " - " + fullUrl, Width = 700, Height = 500, Name = "frmInspect" };
            TextBox txtRaw = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Name = "txtRaw" };
            txtRaw.Text = Encoding.UTF8.GetString(ToRequestBytes(true)) + "\r\n\r\n" + Encoding.UTF8.GetString(ToResponseBytes())
                + "\r\n\r\n--- Flags ---\r\n" + sbFlags;
            oForm.Controls.Add(txtRaw);
            oForm.Show();
        }
    }
}
