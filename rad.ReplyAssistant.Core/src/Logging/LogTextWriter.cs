using System;
using System.IO;
using System.Text;
using NLog;
using NLog.Targets;
using LogLevel = NLog.LogLevel;

namespace rad.ReplyAssistant.Core.Logging
{
    /// <summary>
    /// Specialized text writer to catch console output and redirects it to the log.
    /// </summary>
    public class LogTextWriter : System.IO.TextWriter
    {
        private readonly Logger logger;
        private readonly LogLevel logLevel;
        private readonly StringBuilder buffer = new StringBuilder();

        /// <summary>
        /// Constructor to set a permanent logger and log level.
        /// </summary>
        public LogTextWriter(Logger logger, LogLevel logLevel)
        {
            this.logger = logger;
            this.logLevel = logLevel;
        }
        /// <summary>
        /// Get the encoding.
        /// </summary>
        public override Encoding Encoding
        {
            // Encoding.Default is the system ANSI code page; the text goes to the logger, so this
            // only matters to callers that read it.
            get { return Encoding.Default; }
        }

        /// <summary>
        /// Collect written characters until the line is completed.
        /// </summary>
        public override void Write(char value)
        {
            buffer.Append(value);
        }

        /// <summary>
        /// Write a line using the predefined log level.
        /// </summary>
        public override void WriteLine(string format, params Object[] arg)
        {
            // Checked first so nothing reaches the logger when this writer's level is turned off.
            if (logger.IsEnabled(logLevel))
            {
                // Format and arguments are passed on to the logger as they are, not formatted
                // here.
                logger.Log(logLevel, format, arg);
            }
        }
        /// <summary>
        /// Write a line using the predefined log level.
        /// </summary>
        public override void WriteLine()
        {
            string text = buffer.ToString();
            buffer.Clear();
            if (logger.IsEnabled(logLevel))
            {
                // A bare WriteLine logs the collected text, or one empty log entry if there is none.
                logger.Log(logLevel, text);
            }
        }
        /// <summary>
        /// Write a line using the predefined log level.
        /// </summary>
        public override void WriteLine(string value)
        {
            string text = buffer.ToString() + value;
            buffer.Clear();
            if (logger.IsEnabled(logLevel))
            {
                logger.Log(logLevel, text);
            }
        }
    }
}
