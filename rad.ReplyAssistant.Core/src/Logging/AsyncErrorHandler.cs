using System;

namespace rad.ReplyAssistant.Core.Logging
{
    /// <summary>
    /// Logs an exception that ended a background operation; the exception goes no further.
    /// </summary>
    public static class AsyncErrorHandler
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(AsyncErrorHandler));

        /// <param name="stackTrace">The stack where the exception was caught.</param>
        /// <param name="exception">The exception.</param>
        public static void HandleException(string stackTrace, Exception exception)
        {
            Logger.Error("Exception in a background operation, caught at: {0}", stackTrace, exception);
        }
    }
}
