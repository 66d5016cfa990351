// A stand-in for Fiddler, the host program that loads the extensions in src/: it does not capture
// outside traffic; it sends the requests that the host itself makes (SendRequest) over plain TCP,
// passing each through the extensions as Fiddler's pipeline does.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Fiddler
{
    public class Proxy
    {
        /// <summary>Makes a new Session with the flags, returns it at once and runs it on a worker thread.</summary>
        public Session SendRequest(HTTPRequestHeaders oHeaders, byte[] arrRequestBody, StringDictionary oNewFlags)
        {
            Session oS = new Session(oHeaders.Clone(), Utilities.Dupe(arrRequestBody));
            if (oNewFlags != null)
            {
                foreach (string sKey in oNewFlags.Keys) oS.oFlags[sKey] = oNewFlags[sKey];
            }
            new Thread(() => RunPipeline(oS)) { IsBackground = true }.Start();
            return oS;
        }

        internal static void RunPipeline(Session oS)
        {
            oS.Timers.FiddlerBeginRequest = DateTime.Now;
            oS.state = SessionStates.SendingRequest;
            FiddlerApplication.RaiseBeforeRequest(oS);
            ForEachTamper<IAutoTamper3>(oExt => oExt.OnPeekAtRequestHeaders(oS));
            // Fiddler runs the FiddlerScript OnBeforeRequest handler between
            // AutoTamperRequestBefore and AutoTamperRequestAfter, and OnBeforeResponse between the
            // two response calls; this pipeline never calls scriptRules.
            ForEachTamper<IAutoTamper>(oExt => oExt.AutoTamperRequestBefore(oS));
            bool bFailed = false;
            if (!oS.bBypassServer)
            {
                try
                {
                    Exchange(oS);
                }
                catch (Exception eX)
                {
                    bFailed = true;
                    oS.oResponse.headers = new HTTPResponseHeaders();
                    oS.oResponse.headers.SetStatus(502, "Fiddler - Connection Failed");
                    oS.oResponse.headers["Content-Type"] = "text/plain; charset=UTF-8";
                    oS.utilSetResponseBody("[Fiddler] The connection to '" + oS.host + "' failed. " + eX.Message);
                }
            }
            oS.Timers.ServerDoneResponse = DateTime.Now;
            if (bFailed)
            {
                ForEachTamper<IAutoTamper>(oExt => oExt.OnBeforeReturningError(oS));
            }
            else
            {
                // Fiddler calls AutoTamperRequestAfter before the request is sent. Here it comes
                // only after Exchange has read the response, and not at all when the connection
                // failed.
                ForEachTamper<IAutoTamper>(oExt => oExt.AutoTamperRequestAfter(oS));
                ForEachTamper<IAutoTamper2>(oExt => oExt.OnPeekAtResponseHeaders(oS));
                // There is no client here: an unbuffered response counts as streamed to it.
                if (!oS.bBufferResponse) oS.UNSTABLE_SetBitFlag(SessionFlags.ResponseStreamed, true);
                ForEachTamper<IAutoTamper>(oExt => oExt.AutoTamperResponseBefore(oS));
                ForEachTamper<IAutoTamper>(oExt => oExt.AutoTamperResponseAfter(oS));
            }
            if (FiddlerApplication.UI != null) FiddlerApplication.UI.AddSessions(new Session[] { oS });
            oS.FinishTransaction();
        }

        private static void ForEachTamper<T>(Action<T> oAction)
        {
            foreach (IFiddlerExtension oExt in FiddlerApplication.lstExtensions.ToArray())
            {
                if (oExt is T)
                {
                    try
                    {
                        oAction((T)oExt);
                    }
                    catch (Exception eX)
                    {
                        FiddlerApplication.Log.LogString("Extension " + oExt.GetType().Name + " failed: " + eX.Message);
                    }
                }
            }
        }

        /// <summary>Sends the request to the x-overrideHost, x-overrideHostname or its own host, and reads the response.</summary>
        private static void Exchange(Session oS)
        {
            string sHostname;
            int iPort = oS.port;
            Utilities.CrackHostAndPort(oS.oFlags["x-overrideHost"] ?? oS.oFlags["x-overrideHostname"] ?? oS.host, out sHostname, ref iPort);
            using (TcpClient oClient = new TcpClient())
            {
                oClient.Connect(sHostname.Trim('[', ']'), iPort);
                NetworkStream oStream = oClient.GetStream();
                if (oS.requestBodyBytes.Length > 0 && !oS.oRequest.headers.Exists("Transfer-Encoding"))
                {
                    oS.oRequest.headers["Content-Length"] = oS.requestBodyBytes.Length.ToString();
                }
                byte[] arrRequest = oS.ToRequestBytes(false);
                oStream.Write(arrRequest, 0, arrRequest.Length);
                oS.state = SessionStates.ReadingResponse;

                MemoryStream oRead = new MemoryStream();
                byte[] arrBuffer = new byte[8192];
                int iHeadersEnd = -1;
                int iRead;
                while (iHeadersEnd < 0 && (iRead = oStream.Read(arrBuffer, 0, arrBuffer.Length)) > 0)
                {
                    oRead.Write(arrBuffer, 0, iRead);
                    iHeadersEnd = Utilities.IndexOfBlankLine(oRead.ToArray());
                }
                if (iHeadersEnd < 0) throw new IOException("The server closed the connection without a response.");
                byte[] arrBody;
                oS.oResponse.headers = HTTPResponseHeaders.Parse(Utilities.SplitMessage(oRead.ToArray(), out arrBody));
                MemoryStream oBody = new MemoryStream();
                oBody.Write(arrBody, 0, arrBody.Length);

                int iCode = oS.responseCode;
                bool bNoBody = oS.HTTPMethodIs("HEAD") || iCode == 204 || iCode == 304 || (iCode >= 100 && iCode < 200);
                int iLength;
                bool bChunked = oS.oResponse.headers.ExistsAndContains("Transfer-Encoding", "chunked");
                bool bHasLength = int.TryParse(oS.oResponse.headers["Content-Length"], out iLength);
                while (!bNoBody && !(bHasLength && oBody.Length >= iLength) && !(bChunked && EndsChunks(oBody))
                    && (iRead = oStream.Read(arrBuffer, 0, arrBuffer.Length)) > 0)
                {
                    oBody.Write(arrBuffer, 0, iRead);
                }
                oS.responseBodyBytes = bNoBody ? new byte[0] : oBody.ToArray();
            }
        }

        private static bool EndsChunks(MemoryStream oBody)
        {
            string sTail = Encoding.ASCII.GetString(oBody.GetBuffer(), (int)Math.Max(0, oBody.Length - 7), (int)Math.Min(7, oBody.Length));
            return sTail.EndsWith("\r\n0\r\n\r\n") || (oBody.Length == 5 && sTail == "0\r\n\r\n");
        }
    }
}
