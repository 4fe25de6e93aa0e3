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
        /// (ApplicationManager.UiDispatcher).
        /// </summary>
        public Dispatcher GetUiSynchronize()
        {
            return ApplicationManager.Current.UiDispatcher;
        }
    }
}
