/*
 * Base for user controls that calls ApplicationManager.Current.EnsureWPFInitialized before any
 * derived constructor body runs.
 */
using System.Windows.Controls;

namespace rad.ReplyAssistant.Core.UI.Components
{
    public class UserControlBase : UserControl
    {
        #region Ctor

        public UserControlBase()
        {
            ApplicationManager.Current.EnsureWPFInitialized();
        }

        #endregion
    }
}
