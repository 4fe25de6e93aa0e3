using System.Windows;

namespace rad.ReplyAssistant.Core.UI.Components
{
    /// <summary>
    /// The base of the add-in's windows.
    /// </summary>
    public class WindowBase : Window
    {
        #region Ctor

        public WindowBase()
        {
        }

        /// <summary>
        /// Opens the window at the given place.
        /// </summary>
        public WindowBase(WindowPlacement placement)
            : this()
        {
            if (placement == WindowPlacement.Center)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        #endregion
    }
}
