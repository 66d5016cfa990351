// A stand-in for Fiddler, the host program that loads the extensions in src/: the helpers that
// the extensions call. Session archives (.saz) are plain zips: raw/NN_c.txt (the request),
// raw/NN_s.txt (the response) and raw/NN_m.xml (the flags). A password is not applied.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace Fiddler
{
    /// <summary>
    /// Holds the string, byte-array, host-name and body-decoding helpers, the WinForms dialog and
    /// font helpers, and a session archive writer and reader that the extensions call.
    /// WriteSessionArchive gives each session a 1-based entry number padded to at least two digits,
    /// or to the digit count of the session count. ReadSessionArchive finds sessions by their
    /// _c.txt entries and sorts those names ordinally, so the padding keeps the written order. It
    /// splits each stored message at its first CRLFCRLF with SplitMessage, parses the header text,
    /// restores flags and the two timers from the XML entry and marks each session Done.
    /// </summary>
    public static class Utilities
    {
        public static bool OICStartsWith(this string sString, string sPrefix)
        {
            return (sString != null) && sString.StartsWith(sPrefix, StringComparison.OrdinalIgnoreCase);
        }

        public static bool OICEquals(this string sString, string sOther)
        {
            return String.Equals(sString, sOther, StringComparison.OrdinalIgnoreCase);
        }

        public static bool OICContains(this string sString, string sPart)
        {
            return (sString != null) && (sString.IndexOf(sPart, StringComparison.OrdinalIgnoreCase) > -1);
        }

        /// <summary>The text before the first delimiter, or all of it.</summary>
        public static string TrimAfter(this string sString, string sDelim)
        {
            int iAt = sString.IndexOf(sDelim, StringComparison.Ordinal);
            return (iAt < 0) ? sString : sString.Substring(0, iAt);
        }

        public static string TrimAfter(this string sString, char chDelim)
        {
            return TrimAfter(sString, chDelim.ToString());
        }

        /// <summary>The text after the first delimiter, or all of it.</summary>
        public static string TrimBefore(this string sString, string sDelim)
        {
            int iAt = sString.IndexOf(sDelim, StringComparison.Ordinal);
            return (iAt < 0) ? sString : sString.Substring(iAt + sDelim.Length);
        }

        public static string TrimBefore(this string sString, char chDelim)
        {
            return TrimBefore(sString, chDelim.ToString());
        }

        public static byte[] Dupe(byte[] arrIn)
        {
            return (arrIn == null) ? new byte[0] : (byte[])arrIn.Clone();
        }

        internal static byte[] Concat(byte[] arrFirst, byte[] arrSecond)
        {
            arrSecond = arrSecond ?? new byte[0];
            byte[] arrAll = new byte[arrFirst.Length + arrSecond.Length];
            Buffer.BlockCopy(arrFirst, 0, arrAll, 0, arrFirst.Length);
            Buffer.BlockCopy(arrSecond, 0, arrAll, arrFirst.Length, arrSecond.Length);
            return arrAll;
        }

        /// <summary>Splits "host:port" (or "[v6]:port"); the port is left as it is when absent.</summary>
        public static void CrackHostAndPort(string sHostPort, out string sHostname, ref int iPort)
        {
            sHostname = sHostPort ?? String.Empty;
            int iColon = sHostname.LastIndexOf(':');
            if ((iColon < 0) || (sHostname.IndexOf(':') != iColon && !sHostname.Contains("]:"))) return;
            int iNewPort;
            if (int.TryParse(sHostname.Substring(iColon + 1), out iNewPort)) iPort = iNewPort;
            sHostname = sHostname.Substring(0, iColon);
        }

        public static string EnsurePathIsAbsolute(string sRootPath, string sFilename)
        {
            return Path.IsPathRooted(sFilename) ? sFilename : Path.Combine(sRootPath, sFilename);
        }

        /// <summary>Undoes chunked Transfer-Encoding, then gzip or deflate Content-Encoding.</summary>
        public static void utilDecodeHTTPBody(HTTPHeaders oHeaders, ref byte[] arrBody)
        {
            if (arrBody == null || arrBody.Length < 1) return;
            if (oHeaders.ExistsAndContains("Transfer-Encoding", "chunked")) arrBody = Dechunk(arrBody);
            string sEncoding = oHeaders["Content-Encoding"];
            if (sEncoding.OICContains("gzip") || sEncoding.OICContains("deflate"))
            {
                using (MemoryStream oIn = new MemoryStream(arrBody))
                using (Stream oZip = sEncoding.OICContains("gzip") ? (Stream)new GZipStream(oIn, CompressionMode.Decompress) : new DeflateStream(oIn, CompressionMode.Decompress))
                using (MemoryStream oOut = new MemoryStream())
                {
                    oZip.CopyTo(oOut);
                    arrBody = oOut.ToArray();
                }
            }
        }

        internal static byte[] Dechunk(byte[] arrBody)
        {
            MemoryStream oOut = new MemoryStream();
            int iAt = 0;
            while (iAt < arrBody.Length)
            {
                int iEol = Array.IndexOf(arrBody, (byte)'\n', iAt);
                if (iEol < 0) break;
                string sSize = Encoding.ASCII.GetString(arrBody, iAt, iEol - iAt).TrimAfter(';').Trim();
                int iSize = Convert.ToInt32(sSize, 16);
                if (iSize == 0) break;
                oOut.Write(arrBody, iEol + 1, Math.Min(iSize, arrBody.Length - iEol - 1));
                iAt = iEol + 1 + iSize + 2;
            }
            return oOut.ToArray();
        }

        public static void RecoverMemory()
        {
            GC.Collect();
        }

        /// <summary>There is no browser here: the address is logged.</summary>
        public static void LaunchHyperlink(string sUrl)
        {
            FiddlerApplication.Log.LogString("Launching hyperlink: " + sUrl);
        }

        /// <summary>Mono's TextBox has no cue banner, so the cue text is shown as a tooltip.</summary>
        public static void SetCueText(TextBox oTextBox, string sCueText)
        {
            new ToolTip().SetToolTip(oTextBox, sCueText);
        }

        public static void AdjustFontSize(Control oControl, float flSize, bool bBold)
        {
            oControl.Font = new Font(oControl.Font.FontFamily, flSize, bBold ? FontStyle.Bold : FontStyle.Regular);
        }

        /// <summary>Shows an open dialog; null when cancelled.</summary>
        public static string ObtainOpenFilename(string sDialogTitle, string sFilter, string sInitialDirectory = null)
        {
            return ObtainFilename(new OpenFileDialog(), sDialogTitle, sFilter, sInitialDirectory);
        }

        /// <summary>Shows a save dialog; null when cancelled.</summary>
        public static string ObtainSaveFilename(string sDialogTitle, string sFilter, string sInitialDirectory = null)
        {
            return ObtainFilename(new SaveFileDialog(), sDialogTitle, sFilter, sInitialDirectory);
        }

        private static string ObtainFilename(FileDialog dlgFile, string sDialogTitle, string sFilter, string sInitialDirectory)
        {
            using (dlgFile)
            {
                dlgFile.Title = sDialogTitle;
                dlgFile.Filter = sFilter;
                dlgFile.InitialDirectory = sInitialDirectory;
                return (dlgFile.ShowDialog(FiddlerApplication.UI) == DialogResult.OK) ? dlgFile.FileName : null;
            }
        }

        /// <summary>Writes the Sessions to a .saz archive. The password is not applied.</summary>
        public static bool WriteSessionArchive(string sFilename, Session[] arrSessions, string sPassword, bool bVerboseDialogs)
        {
            try
            {
                if (File.Exists(sFilename)) File.Delete(sFilename);
                string sFormat = "D" + Math.Max(2, arrSessions.Length.ToString().Length);
                using (ZipArchive oZip = ZipFile.Open(sFilename, ZipArchiveMode.Create))
                {
                    for (int i = 0; i < arrSessions.Length; i++)
                    {
                        Session oS = arrSessions[i];
                        string sName = "raw/" + (i + 1).ToString(sFormat);
                        WriteEntry(oZip, sName + "_c.txt", oS.ToRequestBytes(true));
                        WriteEntry(oZip, sName + "_s.txt", oS.ToResponseBytes());
                        MemoryStream oXml = new MemoryStream();
                        using (XmlWriter oWriter = XmlWriter.Create(oXml, new XmlWriterSettings { Indent = true }))
                        {
                            oWriter.WriteStartElement("Session");
                            oWriter.WriteStartElement("SessionFlags");
                            foreach (string sKey in oS.oFlags.Keys)
                            {
                                oWriter.WriteStartElement("SessionFlag");
                                oWriter.WriteAttributeString("N", sKey);
                                oWriter.WriteAttributeString("V", oS.oFlags[sKey]);
                                oWriter.WriteEndElement();
                            }
                            oWriter.WriteEndElement();
                            oWriter.WriteStartElement("SessionTimers");
                            oWriter.WriteAttributeString("FiddlerBeginRequest", XmlConvert.ToString(oS.Timers.FiddlerBeginRequest, XmlDateTimeSerializationMode.RoundtripKind));
                            oWriter.WriteAttributeString("ServerDoneResponse", XmlConvert.ToString(oS.Timers.ServerDoneResponse, XmlDateTimeSerializationMode.RoundtripKind));
                            oWriter.WriteEndElement();
                            oWriter.WriteEndElement();
                        }
                        WriteEntry(oZip, sName + "_m.xml", oXml.ToArray());
                    }
                }
                return true;
            }
            catch (Exception eX)
            {
                if (bVerboseDialogs) FiddlerApplication.ReportException(eX, "Save Failed");
                else FiddlerApplication.Log.LogString("Failed to write " + sFilename + ": " + eX.Message);
                return false;
            }
        }

        private static void WriteEntry(ZipArchive oZip, string sName, byte[] arrData)
        {
            using (Stream oStream = oZip.CreateEntry(sName).Open()) oStream.Write(arrData, 0, arrData.Length);
        }

        /// <summary>Reads the Sessions of a .saz archive; null when it cannot be read.</summary>
        public static Session[] ReadSessionArchive(string sFilename, bool bVerboseDialogs, string sContext = null)
        {
            try
            {
                List<Session> lstSessions = new List<Session>();
                using (ZipArchive oZip = ZipFile.OpenRead(sFilename))
                {
                    List<string> lstNames = new List<string>();
                    foreach (ZipArchiveEntry oEntry in oZip.Entries)
                    {
                        if (oEntry.FullName.StartsWith("raw/") && oEntry.FullName.EndsWith("_c.txt")) lstNames.Add(oEntry.FullName.Substring(0, oEntry.FullName.Length - 6));
                    }
                    lstNames.Sort(StringComparer.Ordinal);
                    foreach (string sName in lstNames)
                    {
                        byte[] arrBody;
                        string sHeaders = SplitMessage(ReadEntry(oZip, sName + "_c.txt"), out arrBody);
                        Session oS = new Session(HTTPRequestHeaders.Parse(sHeaders), arrBody);
                        byte[] arrResponse = ReadEntry(oZip, sName + "_s.txt");
                        if (arrResponse.Length > 0)
                        {
                            oS.oResponse.headers = HTTPResponseHeaders.Parse(SplitMessage(arrResponse, out arrBody));
                            oS.responseBodyBytes = arrBody;
                        }
                        byte[] arrMeta = ReadEntry(oZip, sName + "_m.xml");
                        if (arrMeta.Length > 0)
                        {
                            XmlDocument oDoc = new XmlDocument();
                            oDoc.Load(new MemoryStream(arrMeta));
                            foreach (XmlElement oFlag in oDoc.GetElementsByTagName("SessionFlag")) oS.oFlags[oFlag.GetAttribute("N")] = oFlag.GetAttribute("V");
                            foreach (XmlElement oTimers in oDoc.GetElementsByTagName("SessionTimers"))
                            {
                                oS.Timers.FiddlerBeginRequest = XmlConvert.ToDateTime(oTimers.GetAttribute("FiddlerBeginRequest"), XmlDateTimeSerializationMode.RoundtripKind);
                                oS.Timers.ServerDoneResponse = XmlConvert.ToDateTime(oTimers.GetAttribute("ServerDoneResponse"), XmlDateTimeSerializationMode.RoundtripKind);
                            }
                        }
                        oS.state = SessionStates.Done;
                        lstSessions.Add(oS);
                    }
                }
                return lstSessions.ToArray();
            }
            catch (Exception eX)
            {
                if (bVerboseDialogs) MessageBox.Show("The archive " + sFilename + " could not be read.\n\n" + eX.Message, sContext ?? "Load Failed");
                else FiddlerApplication.Log.LogString("Failed to read " + sFilename + ": " + eX.Message);
                return null;
            }
        }

        private static byte[] ReadEntry(ZipArchive oZip, string sName)
        {
            ZipArchiveEntry oEntry = oZip.GetEntry(sName);
            if (oEntry == null) return new byte[0];
            using (Stream oStream = oEntry.Open())
            using (MemoryStream oOut = new MemoryStream())
            {
                oStream.CopyTo(oOut);
                return oOut.ToArray();
            }
        }

        /// <summary>Returns the header block of a raw HTTP message and puts what follows the blank line into arrBody.</summary>
        internal static string SplitMessage(byte[] arrMessage, out byte[] arrBody)
        {
            int iEnd = IndexOfBlankLine(arrMessage);
            int iHeaders = (iEnd < 0) ? arrMessage.Length : iEnd;
            arrBody = new byte[(iEnd < 0) ? 0 : arrMessage.Length - iEnd - 4];
            Buffer.BlockCopy(arrMessage, arrMessage.Length - arrBody.Length, arrBody, 0, arrBody.Length);
            return Encoding.UTF8.GetString(arrMessage, 0, iHeaders);
        }

        internal static int IndexOfBlankLine(byte[] arrData)
        {
            for (int i = 0; i + 3 < arrData.Length; i++)
            {
                if (arrData[i] == '\r' && arrData[i + 1] == '\n' && arrData[i + 2] == '\r' && arrData[i + 3] == '\n') return i;
            }
            return -1;
        }
    }
}
