using System;
using rad.ReplyAssistant.Core.Logging;

namespace rad.ReplyAssistant.Core.UI
{
    /// <summary>
    /// Logs an exception caught in a UI class with the object and the locals at the point of
    /// failure; the same as Logger.Error(Exception, object, object[]).
    /// </summary>
    public static class LogEx
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(LogEx));

        public static void Error(Exception exception, object context, params object[] locals)
        {
            Logger.Error(exception, context, locals);
        }
    }
}
