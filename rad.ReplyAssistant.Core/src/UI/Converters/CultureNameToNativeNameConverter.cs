/*
 * Turns a culture name into that culture's native display name for one-way bindings, for example
 * "de-DE" into "Deutsch (Deutschland)". Anything that is not a string, including null, passes
 * through unchanged, and ConvertBack always throws NotSupportedException.
 */
namespace rad.ReplyAssistant.Core.UI.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class CultureNameToNativeNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string valueString = default(string);

            try
            {
                valueString = value as string;
                if (valueString != null)
                {
                    // A name that .NET does not recognize throws CultureNotFoundException, which
                    // is logged with the input and rethrown rather than passed through.
                    return new CultureInfo(valueString).NativeName;
                }

                return value;
            }
            catch (Exception ex)
            {
                LogEx.Error(ex, this, value, targetType, parameter, culture, valueString);
                throw;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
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
