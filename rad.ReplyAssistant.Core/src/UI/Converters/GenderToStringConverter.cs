/*
 * A one-way binding converter that turns a Gender value into a LocString holding the matching UI
 * label, so the displayed text comes from the localization dictionaries. Each call builds a fresh
 * LocString; other value types pass through untouched and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Model;

namespace rad.ReplyAssistant.Core.UI.Converters;

public class GenderToStringConverter : IValueConverter
{
    public GenderToStringConverter()
    {
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is Gender gender)
        {
            switch (gender)
            {
                case Gender.Unknown:
                    var unkownString = new LocString();
                    // Each case follows the same order: import the UI dictionary, then add the
                    // single label for that gender.
                    unkownString.Import(LocDictionaries.UI);
                    unkownString.AddLabel(UILabels.GenderEditor_NotSpecified);
                    return unkownString;
                
                case Gender.Male:
                    var maleString = new LocString();
                    maleString.Import(LocDictionaries.UI);
                    maleString.AddLabel(UILabels.GenderEditor_Male);
                    return maleString;
                
                case Gender.Female:
                    var femaleString = new LocString();
                    femaleString.Import(LocDictionaries.UI);
                    femaleString.AddLabel(UILabels.GenderEditor_Female);
                    return femaleString;
                
                default:
                    // A Gender value other than Unknown, Male or Female, such as an integer cast
                    // to the enum, throws instead of falling back to a default label.
                    throw new ArgumentOutOfRangeException();
            }
        }

        return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
