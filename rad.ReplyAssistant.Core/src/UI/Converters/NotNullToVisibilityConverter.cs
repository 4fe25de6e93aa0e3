/*
 * One-way binding converter that collapses an element for a null value and shows it for any
 * non-null value, so 0 or false still give Visible. The target type, parameter and culture are
 * ignored.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Licensing;

namespace rad.ReplyAssistant.Core.UI.Converters
{
    public class NotNullToVisibilityConverter : IValueConverter
    {
        public NotNullToVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            try
            {
                return (value == null
                        ? Visibility.Collapsed
                        : Visibility.Visible
                    );
            }
            catch (Exception e)
            {
                ExceptionReporter.ReportSubscriptionFailure(e, this, value, targetType, parameter, culture);
                throw;
            }
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            try
            {
                // Converting back is never supported, so a binding that writes back through this
                // converter throws after the exception is reported.
                throw new NotSupportedException();
            }
            catch (Exception e)
            {
                ExceptionReporter.ReportSubscriptionFailure(e, this, value, targetType, parameter, culture);
                throw;
            }
        }
    }
}
