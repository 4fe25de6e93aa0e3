namespace rad.ReplyAssistant.Core.Localization
{
    /// <summary>
    /// Key-based front-end of the string table (keys LID_*).
    /// </summary>
    public class LocManager
    {
        #region Constructors

        private LocManager(LocString resource)
        {
            this.Resource = resource;
        }

        #endregion Constructors

        #region Properties

        public static LocManager Current { get; set; }

        /// <summary>
        /// The text the manager was loaded for.
        /// </summary>
        public LocString Resource { get; private set; }

        #endregion Properties

        #region Methods

        public static LocManager Load(LocString resource)
        {
            return new LocManager(resource);
        }

        /// <summary>
        /// The key's text in the current culture, else the fallback culture, else the key.
        /// </summary>
        public static string GetStringByKey(string key)
        {
            return LocalizationManager.Manager.GetString(key);
        }

        #endregion Methods
    }
}
