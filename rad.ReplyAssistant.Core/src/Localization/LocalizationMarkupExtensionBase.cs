using System;
using System.Globalization;
using System.Windows.Markup;

namespace rad.ReplyAssistant.Core.Localization
{
    /// <summary>
    /// Base of the XAML markup extensions that carry one text per culture in properties named as
    /// LocalizationManager.GetCultureResourceDictionaryName names them (German, English). The text
    /// is chosen as LocalizedStringBase.GetLocalizedValue chooses it: the current culture, its
    /// parent culture, then the fallback culture.
    /// </summary>
    public abstract class LocalizationMarkupExtensionBase : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            CultureInfo currentCulture = LocalizationManager.Current.CurrentCulture;
            string value = this.GetValue(currentCulture);

            if (value == null && !currentCulture.IsNeutralCulture)
            {
                value = this.GetValue(currentCulture.Parent);
            }

            if (value == null)
            {
                value = this.GetValue(LocalizationManager.Current.FallbackCulture);
            }

            return value;
        }

        private string GetValue(CultureInfo culture)
        {
            return ReflectionHelper.GetPropertyValue(this, LocalizationManager.GetCultureResourceDictionaryName(culture)) as string;
        }
    }
}
