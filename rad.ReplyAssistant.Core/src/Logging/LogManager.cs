using System;

namespace rad.ReplyAssistant.Core.Logging
{
    /// <summary>
    /// Hands out the project's loggers. NLog itself keeps one NLog logger per name.
    /// </summary>
    public static class LogManager
    {
        public static Logger GetLogger(string name)
        {
            return new Logger(name);
        }

        /// <summary>
        /// The logger named after the full name of <paramref name="type" />.
        /// </summary>
        public static Logger GetLogger(Type type)
        {
            return new Logger(type.FullName);
        }
    }
}
