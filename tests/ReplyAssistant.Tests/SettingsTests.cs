using System;
using System.Collections.Generic;
using rad.ReplyAssistant.Core.Tools;
using Unity;
using Xunit;

namespace ReplyAssistant.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ValuesAreReadBackTypedAndAMissingKeyGivesTheDefault()
        {
            using (new TestEnvironment())
            {
                var settings = DependencyManager.Container.Resolve<ISettingsService>();
                var changed = new List<string>();
                ((SettingsService)settings).SettingChanged += (s, e) => changed.Add(e.SettingName);

                var when = new DateTime(2024, 5, 17, 9, 30, 0);
                settings.SetSettingValue("Test.Flag", true);
                settings.SetSettingValue("Test.Count", 42L);
                settings.SetSettingValue("Test.Size", 11.5);
                settings.SetSettingValue("Test.When", when);
                settings.SetSettingValue("Test.Name", "Eva");
                settings.ResetCache();

                Assert.True(settings.GetSettingValue<bool>("Test.Flag"));
                Assert.Equal(42L, settings.GetSettingValue<long>("Test.Count"));
                Assert.Equal(42, settings.GetSettingValue<int?>("Test.Count"));
                Assert.Equal(11.5, settings.GetSettingValue<double>("Test.Size"));
                Assert.Equal(when, settings.GetSettingValue<DateTime>("Test.When"));
                Assert.Equal("Eva", settings.GetSettingValue<string>("Test.Name"));

                Assert.False(settings.GetSettingValue<bool>("No.Such.Setting"));
                Assert.Null(settings.GetSettingValue<long?>("No.Such.Setting"));
                Assert.Null(settings.GetSettingValue<string>("No.Such.Setting"));

                Assert.Equal(new[] { "Test.Flag", "Test.Count", "Test.Size", "Test.When", "Test.Name" }, changed);
            }
        }

        [Fact]
        public void AValueWrittenByAnotherInstanceIsSeenAfterResetCache()
        {
            using (new TestEnvironment())
            {
                var reader = new SettingsService();
                Assert.True(reader.GetSettingValue<bool>("CheckForUpdatesOnStartup"));

                new SettingsService().SetSettingValue("CheckForUpdatesOnStartup", false);
                Assert.True(reader.GetSettingValue<bool>("CheckForUpdatesOnStartup"));

                reader.ResetCache();
                Assert.False(reader.GetSettingValue<bool>("CheckForUpdatesOnStartup"));
            }
        }
    }
}
