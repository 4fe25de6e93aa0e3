/*
 * Builds a display title for an EmailTemplateVariant from the native name of its Language and a
 * localized label for its greeting form. For example, it gives "Deutsch (Deutschland), " followed
 * by the text of Greeting.Formal. Values that are not variants, including null, are returned
 * unchanged, and ConvertBack always throws NotSupportedException.
 */
namespace rad.ReplyAssistant.Core.UI.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using rad.ReplyAssistant.Core.Database;
    using rad.ReplyAssistant.Core.Localization;
    using rad.ReplyAssistant.Core.Model;

    public class EmailTemplateVariantTitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            EmailTemplateVariant valueEmailTemplateVariant = default(EmailTemplateVariant);

            string greetingText = default(string);

            LocString greetingFormUnknownLocString = default(LocString);

            LocString greetingFormFormalLocString = default(LocString);

            LocString greetingFormInformalLocString = default(LocString);

            string cultureNameNative = default(string);

            try
            {
                valueEmailTemplateVariant = value as EmailTemplateVariant;

                if (valueEmailTemplateVariant != null)
                {
                    // A missing greeting form gets the same "Greeting.Unknown" label as an
                    // explicit GreetingForm.Unknown.
                    if (valueEmailTemplateVariant.GreetingFormAsEnum == null)
                    {
                        greetingFormUnknownLocString = new LocString();
                        greetingFormUnknownLocString.Id = "Greeting.Unknown";
                        greetingFormUnknownLocString.Comment = "Greeting Unknown";

                        // Assigning the LocString to a string uses LocString's own implicit
                        // conversion to produce the label text.
                        greetingText = greetingFormUnknownLocString;
                    }
                    else
                    {
                        // Each case builds a fresh LocString with its own Id. Only the one
                        // matching the form is created, so the other two locals stay null when
                        // logged.
                        switch (valueEmailTemplateVariant.GreetingFormAsEnum.Value)
                        {
                            case GreetingForm.Unknown:
                                greetingFormUnknownLocString = new LocString();
                                greetingFormUnknownLocString.Id = "Greeting.Unknown";
                                greetingFormUnknownLocString.Comment = "Greeting Unknown";

                                greetingText = greetingFormUnknownLocString;
                                break;

                            case GreetingForm.Formal:
                                greetingFormFormalLocString = new LocString();
                                greetingFormFormalLocString.Id = "Greeting.Formal";
                                greetingFormFormalLocString.Comment = "Greeting Formal";

                                greetingText = greetingFormFormalLocString;
                                break;

                            case GreetingForm.Informal:
                                greetingFormInformalLocString = new LocString();
                                greetingFormInformalLocString.Id = "Greeting.Informal";
                                greetingFormInformalLocString.Comment = "Greeting Informal";

                                greetingText = greetingFormInformalLocString;
                                break;

                            default:
                                // A value outside Unknown, Formal and Informal, such as an integer
                                // cast to GreetingForm, throws here and is logged and rethrown.
                                throw new ArgumentOutOfRangeException();
                        }
                    }

                    // A null or unknown Language throws from the CultureInfo constructor and is
                    // logged and rethrown. It never falls back to the raw name.
                    cultureNameNative = new CultureInfo(valueEmailTemplateVariant.Language).NativeName;
                    // Example: Language "fr-FR" with form Informal gives "français (France), "
                    // followed by the Greeting.Informal text.
                    return $"{cultureNameNative}, {greetingText}";
                }
                return value;
            }
            catch (Exception ex)
            {
                // The locals are declared before the try so that this call can record how far
                // Convert got. Any local still at its default value was not reached.
                LogEx.Error(
                    ex,
                    this,
                    value,
                    targetType,
                    parameter,
                    culture,
                    valueEmailTemplateVariant,
                    greetingText,
                    greetingFormUnknownLocString,
                    greetingFormFormalLocString,
                    greetingFormInformalLocString,
                    cultureNameNative);
                throw;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Titles are display-only: a two-way binding that reaches this method throws, and
                // the exception is logged before it is rethrown.
                throw new NotSupportedException();
            }
            catch (Exception ex)
            {
                LogEx.Error(ex, this, value, targetType, parameter, culture);
                throw;
            }
        }
    }
}
