using System;

namespace rad.ReplyAssistant.Core.Logging
{
    /// <summary>
    /// Receives the exceptions the WPF dispatcher did not handle (ApplicationManager marks them
    /// handled afterwards). They are passed to ReplyAssistantClient.UnhandledException, and logged
    /// here when no handler dealt with them.
    /// </summary>
    public class EventLogger
    {
        private static readonly EventLogger instance = new EventLogger();
        private static readonly Logger Logger = LogManager.GetLogger(typeof(EventLogger));

        private EventLogger()
        {
        }

        public static EventLogger Instance
        {
            get { return instance; }
        }

        public void LogException(Exception exception)
        {
            if (!ReplyAssistantClient.OnUnhandledException(this, exception))
            {
                Logger.Error(exception, this);
            }
        }
    }
}
