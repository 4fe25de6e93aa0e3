using System.Windows.Threading;

namespace rad.ReplyAssistant.Core
{
    /// <summary>
    /// Access to the running add-in's shared context.
    /// </summary>
    public class ReplyAssistantContext
    {
        private static readonly ReplyAssistantContext current = new ReplyAssistantContext();

        private ReplyAssistantContext()
        {
        }

        public static ReplyAssistantContext Current
        {
            get { return current; }
        }

        /// <summary>
        /// The dispatcher of the UI thread, through which work is posted to it
        /// (ApplicationManager.UiDispatcher); before PreInitialize has set it, the current thread's
        /// dispatcher (the add-in's events come on Outlook's UI thread).
        /// </summary>
        public Dispatcher GetUiSynchronize()
        {
            return ApplicationManager.Current.UiDispatcher ?? Dispatcher.CurrentDispatcher;
        }
    }
}
