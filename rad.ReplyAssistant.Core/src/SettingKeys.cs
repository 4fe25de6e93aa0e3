namespace rad.ReplyAssistant.Core
{
    /// <summary>
    /// Names of Setting rows read at start-up.
    /// </summary>
    public static class SettingKeys
    {
        /// <summary>
        /// bool: the first start window is shown while this is true.
        /// </summary>
        public const string DisplayFirstStartWindow = "DisplayFirstStartWindow";

        /// <summary>
        /// string: the name of the ADXOlInspectorLayout the mail inspector pane was last put in.
        /// </summary>
        public const string InspectorLayout = "InspectorLayout";
    }

    public static class SettingsConstants
    {
        /// <summary>
        /// long?: id of the template last chosen from the inline response menu.
        /// </summary>
        public const string LastSelectedTemplateByIdSetting = "LastSelectedTemplateById";
    }

    public static class ApplicationSettings
    {
        /// <summary>
        /// bool: the same setting the settings window and the warning window write.
        /// </summary>
        public const string SendMail_CheckForMissingAttachmentOnEnabled = Constants.Settings.ShowMissingAttachmentWarning;

        public const string MailInspector_TemplatesTreeView_EnableInFocusBadge = "MailInspector.TemplatesTreeView.EnableInFocusBadge";
    }
}
