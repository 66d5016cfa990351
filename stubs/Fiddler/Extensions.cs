// A stand-in for Fiddler, the host program that loads the extensions in src/: the
// extension interfaces and small types that they use, written from those callers.
using System;

namespace Fiddler
{
    public interface IFiddlerExtension
    {
        void OnLoad();
        void OnBeforeUnload();
    }

    public interface IAutoTamper : IFiddlerExtension
    {
        void AutoTamperRequestBefore(Session oSession);
        void AutoTamperRequestAfter(Session oSession);
        void AutoTamperResponseBefore(Session oSession);
        void AutoTamperResponseAfter(Session oSession);
        void OnBeforeReturningError(Session oSession);
    }

    public interface IAutoTamper2 : IAutoTamper
    {
        void OnPeekAtResponseHeaders(Session oSession);
    }

    public interface IAutoTamper3 : IAutoTamper2
    {
        void OnPeekAtRequestHeaders(Session oSession);
    }

    public delegate void SessionStateHandler(Session oSession);

    /// <summary>
    /// Fiddler's SessionStates has more members, such as ReadingRequest and SendingResponse; this
    /// stub keeps only five.
    /// </summary>
    public enum SessionStates
    {
        Created,
        SendingRequest,
        ReadingResponse,
        Done,
        Aborted
    }

    [Flags]
    public enum SessionFlags
    {
        None = 0,
        ResponseStreamed = 1,
        RequestBodyDropped = 2,
        ResponseBodyDropped = 4
    }

    public class PrefChangeEventArgs : EventArgs
    {
        public readonly string PrefName;
        public readonly string ValueString;

        public PrefChangeEventArgs(string sPrefName, string sValue)
        {
            PrefName = sPrefName;
            ValueString = sValue;
        }

        public bool ValueBool
        {
            get { return bool.TrueString.Equals(ValueString, StringComparison.OrdinalIgnoreCase); }
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class CodeDescriptionAttribute : Attribute
    {
        public readonly string sDescription;

        public CodeDescriptionAttribute(string sDescription)
        {
            this.sDescription = sDescription;
        }
    }

    public class SessionTimers
    {
        public DateTime FiddlerBeginRequest;
        public DateTime ServerDoneResponse;
    }

    public class TestListResult
    {
        public Session oBaseline;
        public Session oResult;
        public bool bPassed;
    }

    /// <summary>The results of an API test run, handed to the script's AfterTestList.</summary>
    public class TestListResults : System.Collections.Generic.List<TestListResult>
    {
        public void Add(Session oBaseline, Session oResult, bool bPassed)
        {
            lock (this)
            {
                Add(new TestListResult { oBaseline = oBaseline, oResult = oResult, bPassed = bPassed });
            }
        }
    }
}
