using rad.ReplyAssistant.Core.Tools;

namespace rad.ReplyAssistant.Core.UI.Templating
{
	/// <summary>
	/// The user settings the sample text of a new template depends on (EditEmailTemplateWindowModel
	/// .SampleSettings), read through the settings service. As a format argument it gives the
	/// user's display name.
	/// </summary>
	public class TemplateSampleSettings
	{
		readonly ISettingsService settingsService;

		public TemplateSampleSettings(ISettingsService settingsService)
		{
			this.settingsService=settingsService;
		}

		/// <summary>
		/// Whether a new template starts with the default greeting; off while the setting is unset.
		/// </summary>
		public bool GreetingEnabled
		{
			get
			{
				return this.settingsService.GetSettingValue<bool>("GreetingEnabled");
			}
		}

		/// <summary>
		/// The user's full name, under the key the settings window writes.
		/// </summary>
		public string UserDisplayName
		{
			get
			{
				return this.settingsService.GetSettingValue<string>("User.Fullname");
			}
		}

		public override string ToString()
		{
			return this.UserDisplayName;
		}
	}
}
