using System;
using rad.ReplyAssistant.Core.Logging;

namespace Licensing
{
    /// <summary>
    /// The error-reporting hook of the protected code: every call sits in a catch block that
    /// rethrows, and logs the exception with its owner (the object, or a first value in static
    /// code) and the state at the point of failure. Nothing here throws.
    /// </summary>
    internal static class ExceptionReporter
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ExceptionReporter));

        /// <summary>
        /// Reports with the state only, no owner.
        /// </summary>
        public static void Report(Exception ex, params object[] stateAtFailure)
        {
            Logger.Error(ex, (object)null, stateAtFailure);
        }

        public static void LogFatalException(Exception ex, params object[] stateAtFailure)
        {
            Logger.Fatal(ex, null, stateAtFailure);
        }

        public static void ReportException(Exception ex, object owner, params object[] stateAtFailure)
        {
            Logger.Error(ex, owner, stateAtFailure);
        }

        public static void ReportDisposeFailure(Exception ex, object owner, params object[] stateAtFailure)
        {
            ReportException(ex, owner, stateAtFailure);
        }

        public static void ReportLoadException(Exception ex, object owner, params object[] stateAtFailure)
        {
            ReportException(ex, owner, stateAtFailure);
        }

        public static void ReportEventException(Exception ex, object owner, params object[] stateAtFailure)
        {
            ReportException(ex, owner, stateAtFailure);
        }

        public static void ReportSubscriptionFailure(Exception ex, object owner, params object[] stateAtFailure)
        {
            ReportException(ex, owner, stateAtFailure);
        }

        /// <summary>
        /// Called from static code: all values are state.
        /// </summary>
        public static void ReportFailure(Exception ex, params object[] stateAtFailure)
        {
            Report(ex, stateAtFailure);
        }

        /// <summary>
        /// Called from static code: all values are state.
        /// </summary>
        public static void ReportProbeException(Exception ex, params object[] stateAtFailure)
        {
            Report(ex, stateAtFailure);
        }

        public static void ReportHandlerFailure(Exception ex, object owner, params object[] stateAtFailure)
        {
            ReportException(ex, owner, stateAtFailure);
        }

        public static void ReportHandlerException(Exception ex, object owner, params object[] stateAtFailure)
        {
            ReportException(ex, owner, stateAtFailure);
        }

        public static void ReportExtendedException(Exception ex, object owner, params object[] stateAtFailure)
        {
            ReportException(ex, owner, stateAtFailure);
        }

        public static void ReportStateException(Exception ex, object owner, params object[] stateAtFailure)
        {
            ReportException(ex, owner, stateAtFailure);
        }

        public static void ReportOpenException(Exception ex, object owner, params object[] stateAtFailure)
        {
            ReportException(ex, owner, stateAtFailure);
        }
    }
}
