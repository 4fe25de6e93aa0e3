using System;
using System.Globalization;
using System.Windows.Data;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Model;

namespace rad.ReplyAssistant.Core.UI.Converters
{
    /// <summary>
    /// Turns GreetingForm and Gender values into LocString texts for display; any other value is
    /// returned unchanged.
    /// </summary>
    public class EnumToTranslationConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            if (value is GreetingForm)
            {
                var greetingForm = ( GreetingForm )value;
                switch (greetingForm)
                {
                    case GreetingForm.Unknown:
                        LocString result = LocString.Create();
                        result.Loc(Locs.General_Unknown);
                        result.When(Gs.Formality);
                        return result;
                    case GreetingForm.Formal:
                        LocString result2 = LocString.Create();
                        result2.Loc(Locs.GreetingForm_Formal);
                        result2.When(Gs.Formality);
                        return result2;
                    case GreetingForm.Informal:
                        LocString result3 = LocString.Create();
                        result3.Loc(Locs.GreetingForm_Informal);
                        result3.When(Gs.Formality);
                        return result3;
                    default:
                        // A number outside the defined GreetingForm members throws rather than
                        // showing an empty text.
                        throw new ArgumentOutOfRangeException();
                }
            }
            // Gender follows the same pattern, each text tagged with Gs.Gender instead of
            // Gs.Formality.
            if (value is Gender)
            {
                var gender = ( Gender )value;

                switch (gender)
                {
                    case Gender.Unknown:
                        LocString result4 = LocString.Create();
                        result4.Loc(Locs.Gender_Unknown);
                        result4.When(Gs.Gender);
                        return result4;
                    case Gender.Female:
                        LocString result5 = LocString.Create();
                        result5.Loc(Locs.Gender_Female);
                        result5.When(Gs.Gender);
                        return result5;
                    case Gender.Male:
                        LocString result6 = LocString.Create();
                        result6.Loc(Locs.Gender_Male);
                        result6.When(Gs.Gender);
                        return result6;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            // Values of other types pass through, so the same converter can sit on mixed bindings.
            return value;
        }

        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            // One-way only: a TwoWay binding through this converter throws on write-back.
            throw new NotImplementedException();
        }

        #endregion
    }
}
