namespace rad.ReplyAssistant.Core.Tools
{
    public interface ISettingsService
    {
        /// <summary>
        /// Clears the setting values that the service keeps cached.
        /// </summary>
        void ResetCache();
        
        T GetSettingValue<T>(string settingName);
        
        void SetSettingValue<T>(string settingName, T value);

        /// <summary>
        /// Whether template usage updates are committed with the change notification.
        /// </summary>
        bool VersioningFeature { get; }
    }
}
