using System;

namespace rad.ReplyAssistant.Core {
    /// <summary>
    /// Provides information why a <see cref="ReplyAssistant.BusinessLogic.CommandManagement.ICommandManager"/> instance raised a
    /// <see cref="ReplyAssistant.BusinessLogic.CommandManagement.ICommandManager.ShortcutExecution"/> event.
    /// </summary>
    public class KeyboardShortcutEventArgs : EventArgs {

        #region fields
        /// <summary>
        /// Starts false, so the shortcut counts as unhandled until a handler sets it.
        /// </summary>
        private bool _IsHandled;
        private string _ShortcutName;
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="KeyboardShortcutEventArgs"/> class.
        /// </summary>
        /// <param name="shortcutName"></param>
        public KeyboardShortcutEventArgs(string shortcutName) {
            // The name is stored as given, with no null or empty check.
            this.ShortcutName = shortcutName;
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets or sets a value indicating if the handler has handled the <see cref="ReplyAssistant.BusinessLogic.CommandManagement.ICommandManager.ShortcutExecution"/> event.
        /// </summary>
        /// <value>
        /// <c>true</c> if handled; otherwise, <c>false</c>.
        /// </value>
        public bool IsHandled {
            get { return this._IsHandled; }
            // Settable so a handler can claim the shortcut; when one instance reaches several
            // handlers, later ones see the flag set by earlier ones.
            set { this._IsHandled = value; }
        }

        /// <summary>
        /// Gets the name of the shortcut that should be executed.
        /// </summary>
        /// <value>
        /// The name of the shortcut.
        /// </value>
        public string ShortcutName {
            get { return this._ShortcutName; }
            // Private so handlers can read the name but never change it.
            private set { this._ShortcutName = value; }
        }
        #endregion

    }
}
