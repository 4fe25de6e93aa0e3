using Unity;

namespace rad.ReplyAssistant.Core.Tools
{
    /// <summary>
    /// The editor font settings, read through the shared settings service. Both are null until
    /// set, and callers then use their own default font.
    /// </summary>
    public static class MainSettingsManager
    {
        public static string EditorFontFamilyName
        {
            get { return DependencyManager.Container.Resolve<ISettingsService>().GetSettingValue<string>("EditorFontFamilyName"); }
        }

        public static decimal? EditorFontSize
        {
            get { return DependencyManager.Container.Resolve<ISettingsService>().GetSettingValue<decimal?>("EditorFontSize"); }
        }
    }
}
