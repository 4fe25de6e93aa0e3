using System;
using rad.ReplyAssistant.Core.Logging;

namespace rad.ReplyAssistant.Core.ExceptionHandling
{
    /// <summary>
    /// Logs an exception caught in a catch block, together with the locals at the point of failure.
    /// The caller rethrows; nothing here throws.
    /// </summary>
    public static class NLogger
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(NLogger));

        public static void HandleException(Exception exception, params object[] locals)
        {
            Logger.Error(exception, (object)null, locals);
        }
    }
}
