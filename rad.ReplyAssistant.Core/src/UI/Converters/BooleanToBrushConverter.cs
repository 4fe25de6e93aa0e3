/*
 * A one-way binding converter that maps true to a black brush and false to a gray one; values that
 * are not booleans pass through unchanged, and converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace rad.ReplyAssistant.Core.UI.Converters;

public class BooleanToBrushConverter : IValueConverter
{
    public BooleanToBrushConverter()
    {
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool b)
        {
            return b ? new SolidColorBrush(Colors.Black) : new SolidColorBrush(Colors.Gray);
        }

        return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
