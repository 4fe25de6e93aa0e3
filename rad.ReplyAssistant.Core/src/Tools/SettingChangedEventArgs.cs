/*
 * Carries the name of a changed setting to event handlers. The name is fixed at construction and
 * is read-only afterwards.
 */
namespace rad.ReplyAssistant.Core.Tools
{
    #region NameSpace Imports

    using System;

    #endregion

    public class SettingChangedEventArgs : EventArgs
    {
        #region Fields

        private string _settingName;

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// The name is stored as given; null or empty names are not rejected.
        /// </summary>
        public SettingChangedEventArgs(String settingName)
        {
            this.SettingName = settingName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// string SettingName
        /// </summary>
        public string SettingName
        {
            get
            {
                return _settingName;
            }
            private set
            {
                _settingName = value;
            }
        }

        #endregion
    }
}
