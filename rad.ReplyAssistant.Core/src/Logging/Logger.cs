using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using NLog;

namespace rad.ReplyAssistant.Core.Logging
{
    /// <summary>
    /// The project's logger: a front-end over one NLog logger of the same name. Which entries are
    /// written where is decided by the NLog configuration (see ApplicationManager.InitializeLogging).
    /// </summary>
    public class Logger
    {
        private readonly NLog.Logger logger;

        /// <summary>
        /// Creates a logger for the given category name; LogManager.GetLogger does the same.
        /// </summary>
        public Logger(string name)
        {
            logger = NLog.LogManager.GetLogger(name);
        }

        #region Level checks

        public bool IsTraceEnabled
        {
            get { return logger.IsTraceEnabled; }
        }

        public bool IsWarnEnabled
        {
            get { return logger.IsWarnEnabled; }
        }

        public bool IsErrorEnabled
        {
            get { return logger.IsErrorEnabled; }
        }

        public bool IsEnabled(LogLevel level)
        {
            return logger.IsEnabled(level);
        }

        #endregion

        #region Writing

        /// <summary>
        /// Writes a message; the arguments fill its placeholders. An exception given as the last
        /// argument is also attached to the entry.
        /// </summary>
        public void Log(LogLevel level, string message, params object[] args)
        {
            Write(level, message, args);
        }

        /// <summary>
        /// Traces the entry into the calling method.
        /// </summary>
        public void Trace()
        {
            if (logger.IsTraceEnabled)
            {
                // Frame 1 is the caller of this method.
                Trace(new System.Diagnostics.StackFrame(1, false).GetMethod());
            }
        }

        /// <summary>
        /// Traces the entry into the given method.
        /// </summary>
        public void Trace(MethodBase method)
        {
            if (logger.IsTraceEnabled && method != null)
            {
                Write(LogLevel.Trace, "Entry: " + (method.DeclaringType == null ? "" : method.DeclaringType.FullName + ".") + method.Name, null);
            }
        }

        public void Trace(string message, params object[] args)
        {
            Write(LogLevel.Trace, message, args);
        }

        public void Debug(string message, params object[] args)
        {
            Write(LogLevel.Debug, message, args);
        }

        public void Info(string message, params object[] args)
        {
            Write(LogLevel.Info, message, args);
        }

        public void Warn(string message, params object[] args)
        {
            Write(LogLevel.Warn, message, args);
        }

        public void WarnException(string message, Exception exception)
        {
            Write(LogLevel.Warn, message, new object[] { exception });
        }

        public void Error(string message, params object[] args)
        {
            Write(LogLevel.Error, message, args);
        }

        /// <summary>
        /// Writes an exception with a message whose placeholders the arguments fill.
        /// </summary>
        public void Error(Exception exception, string message, params object[] args)
        {
            if (logger.IsErrorEnabled)
            {
                logger.Log(typeof(Logger), new LogEventInfo(LogLevel.Error, logger.Name, CultureInfo.InvariantCulture, message, args, exception));
            }
        }

        /// <summary>
        /// Writes an exception caught in <paramref name="context" /> (the object, or null in static
        /// code) together with the values of the locals at the point of failure.
        /// </summary>
        public void Error(Exception exception, object context, params object[] locals)
        {
            WriteException(LogLevel.Error, exception, context, locals);
        }

        /// <summary>
        /// As <see cref="Error(Exception, object, object[])" />, at level Fatal.
        /// </summary>
        public void Fatal(Exception exception, object context, params object[] locals)
        {
            WriteException(LogLevel.Fatal, exception, context, locals);
        }

        private void Write(LogLevel level, string message, object[] args)
        {
            if (!logger.IsEnabled(level))
            {
                return;
            }
            Exception exception = args != null && args.Length > 0 ? args[args.Length - 1] as Exception : null;
            logger.Log(typeof(Logger), new LogEventInfo(level, logger.Name, CultureInfo.InvariantCulture, message, args, exception));
        }

        private void WriteException(LogLevel level, Exception exception, object context, object[] locals)
        {
            if (!logger.IsEnabled(level))
            {
                return;
            }
            StringBuilder text = new StringBuilder("Exception");
            if (context != null)
            {
                text.Append(" in ").Append(context.GetType().FullName);
            }
            if (locals != null && locals.Length > 0)
            {
                text.Append("; locals:");
                for (int i = 0; i < locals.Length; i++)
                {
                    text.Append(i == 0 ? " [" : ", [").Append(i).Append("] ").Append(Describe(locals[i]));
                }
            }
            // No parameters are given, so braces in the values are not read as placeholders.
            logger.Log(typeof(Logger), new LogEventInfo(level, logger.Name, CultureInfo.InvariantCulture, text.ToString(), null, exception));
        }

        /// <summary>
        /// The text of one value; logging is called from catch blocks that rethrow, so a value whose
        /// ToString fails (a disposed object, a UI object on another thread) must not throw here.
        /// </summary>
        private static string Describe(object value)
        {
            if (value == null)
            {
                return "null";
            }
            try
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return "(" + value.GetType().FullName + ")";
            }
        }

        #endregion
    }
}
