using System.Windows;

namespace rad.ReplyAssistant.Core.UI.Components
{
    /// <summary>
    /// The base of the add-in's windows.
    /// </summary>
    public class WindowBase : Window
    {
        #region Ctor

        /// <summary>
        /// The WPF application (its resources and theme) is made ready before any window is built,
        /// as UserControlBase does for the controls.
        /// </summary>
        public WindowBase()
        {
            ApplicationManager.Current.EnsureWPFInitialized();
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
