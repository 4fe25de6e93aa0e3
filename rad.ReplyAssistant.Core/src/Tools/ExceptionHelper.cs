using System;
using Licensing;
using rad.ReplyAssistant.Core.Logging;
using rad.ReplyAssistant.Core.UI;

namespace rad.ReplyAssistant.Core.Tools
{
    /// <summary>
    /// A helper to help handle exceptions.
    /// </summary>
    public class ExceptionHelper
    {
        // Singleton helper
        private static readonly object LockObject = new object();
        /// <summary>
        /// Volatile so the double-checked lock in Current never returns a partly constructed helper
        /// to another thread.
        /// </summary>
        private static volatile ExceptionHelper _exceptionHelper;
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ExceptionHelper));

        /// <summary>
        /// A helper to help handle exceptions.
        /// </summary>
        public static ExceptionHelper Current
        {
            get
            {
                if (_exceptionHelper == null)
                {
                    lock (LockObject)
                    {
                        // Checked again under the lock so two threads that both passed the first
                        // check create only one helper.
                        if (_exceptionHelper == null)
                        {
                            _exceptionHelper = new ExceptionHelper();
                        }
                    }
                }
                return _exceptionHelper;
            }
        }

        /// <summary>
        /// Initializes the handler.
        /// </summary>
        public void Initialize()
        {
            // First hook into the unhandled exception event.
            AppDomain.CurrentDomain.UnhandledException += HandleUnhandledException;

            // Second hook into ReplyAssistantClient to catch exceptions.
            ReplyAssistantClient.UnhandledException += ReplyAssistantUnhandledException;
        }

        /// <summary>
        /// Handles an unhandled exception.
        /// </summary>
        /// <param name="sender">The sender of the exception.</param>
        /// <param name="e">The exception.</param>
        private void HandleUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception;
            // Thrown objects that are not Exception instances are skipped and never logged.
            if (exception == null) return;

            // If we are handling an unhandled exception, log it!
            LogException(exception);
        }

        /// <summary>
        /// Handles an unhandled exception occurring within the core library.
        /// </summary>
        /// <param name="sender">The sender of the exception.</param>
        /// <param name="e">The exception.</param>
        void ReplyAssistantUnhandledException(object sender, DispatcherExceptionArgs e)
        {
            // Log, since this is a caught exception this isn't a reliable source for a full exception stack!
            LogException(e.GetSourceException());

            // Marked handled here, so on this path the exception is only logged and no dialog is
            // shown.
            e.ExceptionHandled = true;
        }

        /// <summary>
        /// Writes an exception to the log only.
        /// </summary>
        public void LogException(Exception exception)
        {
            // Both lines are skipped when Error is off, so the exception text is never built for
            // nothing.
            if (!Logger.IsEnabled(NLog.LogLevel.Error)) return;
            Logger.Log(NLog.LogLevel.Error, "An unhandled exception occurred!");
            Logger.Log(NLog.LogLevel.Error, exception.ToString());
        }

        /// <summary>
        /// Logs and then shows the exception to the user.
        /// </summary>
        public void HandleException(Exception exception)
        {
            // Log it!
            LogException(exception);

            // Show it!
            ReplyAssistantContext.Current.GetUiSynchronize().BeginInvoke(new Action(() =>
            {
                // The dialog is created inside the posted action on the UI synchronizer, and
                // HandleException returns before it appears.
                var dialog = new ExceptionDialog(exception);
                dialog.ShowDialog();
            }), new object[0]);
        }
    }
}
