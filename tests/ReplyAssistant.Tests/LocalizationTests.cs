using System.Globalization;
using rad.ReplyAssistant.Core.Localization;
using Xunit;

namespace ReplyAssistant.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void KeyedTextsFollowTheCurrentCultureThenTheFallbackThenTheKey()
        {
            var manager = LocalizationManager.Current;
            var current = manager.CurrentCulture;
            var fallback = manager.FallbackCulture;
            try
            {
                manager.FallbackCulture = CultureInfo.GetCultureInfo("en");

                manager.CurrentCulture = CultureInfo.GetCultureInfo("de");
                Assert.Equal("Eingabe", LocManager.GetStringByKey("LID_PromptDefaultCaption"));

                manager.CurrentCulture = CultureInfo.GetCultureInfo("fr");
                Assert.Equal("Input", Localizer.Get("LID_PromptDefaultCaption"));

                Assert.Equal("No_Such_Key", Localizer.Get("No_Such_Key"));
            }
            finally
            {
                manager.CurrentCulture = current;
                manager.FallbackCulture = fallback;
            }
        }
    }
}
