using System;

namespace rad.ReplyAssistant.Core.Logging
{
    /// <summary>
    /// Announces exceptions that occurred within the core library and were not handled there.
    /// </summary>
    public static class ReplyAssistantClient
    {
        public static event EventHandler<DispatcherExceptionArgs> UnhandledException;

        /// <summary>
        /// Raises UnhandledException; true when a handler marked the exception handled.
        /// </summary>
        internal static bool OnUnhandledException(object sender, Exception exception)
        {
            EventHandler<DispatcherExceptionArgs> handler = UnhandledException;
            if (handler == null)
            {
                return false;
            }
            DispatcherExceptionArgs args = new DispatcherExceptionArgs(exception);
            handler(sender, args);
            return args.ExceptionHandled;
        }
    }
}
