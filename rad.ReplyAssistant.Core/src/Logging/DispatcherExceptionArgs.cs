using System;

namespace rad.ReplyAssistant.Core.Logging
{
    /// <summary>
    /// An exception that reached the UI dispatcher unhandled; see ReplyAssistantClient.UnhandledException.
    /// </summary>
    public class DispatcherExceptionArgs : EventArgs
    {
        private readonly Exception sourceException;

        public DispatcherExceptionArgs(Exception sourceException)
        {
            this.sourceException = sourceException;
        }

        public Exception GetSourceException()
        {
            return sourceException;
        }

        /// <summary>
        /// Set by a handler that has dealt with the exception.
        /// </summary>
        public bool ExceptionHandled { get; set; }
    }
}
