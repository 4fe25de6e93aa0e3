using System;
using rad.ReplyAssistant.Core.Logging;

namespace rad.ReplyAssistant.Core.Tools
{
    /// <summary>
    /// <c>catch (Exception e) { e.Log(locals); throw; }</c>: logs the exception with the locals at
    /// the point of failure. Nothing here throws.
    /// </summary>
    public static class ExceptionExtensions
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ExceptionExtensions));

        public static void Log(this Exception exception, params object[] locals)
        {
            Logger.Error(exception, (object)null, locals);
        }
    }
}
