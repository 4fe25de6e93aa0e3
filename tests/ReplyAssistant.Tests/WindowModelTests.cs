using System.Globalization;
using System.Linq;
using rad.ReplyAssistant.Core;
using rad.ReplyAssistant.Core.Email;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.UI;
using rad.ReplyAssistant.Core.UI.Settings;
using Xunit;

namespace ReplyAssistant.Tests
{
    // The models behind the WPF windows; the windows themselves don't run under Mono. The template
    // editor's model is not among them: its sample texts and syntax-check model are LocStrings, which
    // resolve through the hidden tables (Localization/ReflectionHelper).
    public class WindowModelTests
    {
        [Fact]
        public void TheSettingsWindowSavesTheUserSettingsDefaultTemplatesAndGreetingsForTheOthersToRead()
        {
            using (var env = new TestEnvironment())
            {
                var settings = env.Resolve<SettingsWindowModel>();
                settings.BootstrapSettings();
                Assert.True(settings.CheckForUpdatesOnStartup);
                Assert.Null(settings.StandardReplyMailTemplateId);
                Assert.Equal(env.Database.GetDatabaseFilePath(), settings.DatabaseEntry);

                settings.UserFullname = "Eva Example";
                settings.StandardReplyMailTemplateId = 2;
                settings.CheckForUpdatesOnStartup = false;
                settings.UserFirstname = "Eva";
                settings.StandardForwardMailTemplateId = 1;
                settings.StandardNewMailTemplateId = 2;
                settings.ShowMissingAttachmentWarning = false;
                settings.RemoveRedundantReplyPrefixes = false;
                var greetings = settings.SalutationsSettingsModel;
                greetings.Language = "en-US";
                greetings.IsNameDetected = true;
                greetings.SalutationFormalFemale = "Dear Mrs. $model.Lastname,";
                greetings.Language = "fr-FR";
                greetings.SalutationFormalFemale = "Chère Madame $model.Lastname,";
                settings.Save();

                var service = env.Resolve<ISettingsService>();
                // The templates tree takes the concrete SettingsService: the same one instance.
                var treeService = env.Resolve<SettingsService>();
                Assert.Same(service, treeService);
                service.ResetCache();
                Assert.Equal(2, service.GetSettingValue<long?>(Constants.Settings.Persistent.Reply));
                Assert.False(service.GetSettingValue<bool>(Constants.Setting_PerformUpdateCheckAtStartup));
                Assert.Equal("Eva", treeService.GetSettingValue<string>("User.Firstname"));
                Assert.Equal(1, treeService.GetSettingValue<long?>(Constants.Settings.Persistent.Forward));
                Assert.Equal(2, treeService.GetSettingValue<long?>("StandardNewMailTemplateId"));
                Assert.False(treeService.GetSettingValue<bool>(Constants.Settings.ShowMissingAttachmentWarning));
                Assert.False(treeService.GetSettingValue<bool>("RemoveRedundantReplyPrefixes"));
                var reloaded = env.Resolve<SettingsWindowModel>();
                reloaded.Load();
                Assert.Equal("Eva Example", reloaded.UserFullname);
                var helper = env.Resolve<GreetingHelper>();
                Assert.Equal("Dear Mrs. $model.Lastname,", helper.GetSalutationTemplate("en-US", GreetingForm.Formal, Gender.Female, true));
                Assert.Equal("Chère Madame $model.Lastname,", helper.GetGreeting("fr-FR", true).SalutationFormalFemale);

                // The settings window's language scope keeps the user's culture: its greetings load.
                var culture = LocalizationManager.Current.CurrentCulture;
                LocalizationManager.Current.CurrentCulture = CultureInfo.GetCultureInfo("fr-FR");
                AddIn.Instance.EnterLanguageScope(AddInConstants.Strings.Languages_GeneralLanguage);
                try
                {
                    var scoped = env.Resolve<SettingsWindowModel>();
                    scoped.Load();
                    Assert.Equal("Chère Madame $model.Lastname,", scoped.SalutationsSettingsModel.SalutationFormalFemale);
                }
                finally
                {
                    AddIn.Instance.LeaveLanguageScope(AddInConstants.Strings.Languages_GeneralLanguage);
                    LocalizationManager.Current.CurrentCulture = culture;
                }
            }
        }

        [Fact]
        public void TheFirstStartWizardStoresTheUserAndIsNotShownAgain()
        {
            using (var env = new TestEnvironment())
            {
                var wizard = env.Resolve<FirstStartWindowModel>();
                wizard.Load();
                wizard.UserFirstname = "Eva";
                wizard.UserLastname = "Example";
                wizard.Save();

                var service = env.Resolve<ISettingsService>();
                Assert.False(service.GetSettingValue<bool>(SettingKeys.DisplayFirstStartWindow));
                var settings = env.Resolve<SettingsWindowModel>();
                settings.Load();
                Assert.Equal("Eva", settings.UserFirstname);
                Assert.Equal("Example", settings.UserLastname);
            }
        }
    }
}
