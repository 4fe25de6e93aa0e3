/*
 * Turns GreetingForm and Gender values into LocString objects, so bindings can show localized
 * labels for these enums. Each member gets a LocString from Create, given its Locs key through Loc
 * and tagged through When with the LocContexts value that matches the enum type. Any other value
 * is returned as is, and ConvertBack always throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Model;

namespace rad.ReplyAssistant.Core.UI.Converters
{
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
                        // Loc receives the text key and When the Formality context before the
                        // object is returned. Unknown greeting form uses the general Unknown key,
                        // not a greeting-specific one, unlike Gender, which has its own
                        // Gender_Unknown key.
                        LocString unknownText = LocString.Create();
                        unknownText.Loc(Locs.General_Unknown);
                        unknownText.When(LocContexts.Formality);
                        return unknownText;
                    case GreetingForm.Formal:
                        LocString formalText = LocString.Create();
                        formalText.Loc(Locs.GreetingForm_Formal);
                        formalText.When(LocContexts.Formality);
                        return formalText;
                    case GreetingForm.Informal:
                        LocString informalText = LocString.Create();
                        informalText.Loc(Locs.GreetingForm_Informal);
                        informalText.When(LocContexts.Formality);
                        return informalText;
                    default:
                        // Reached only for a GreetingForm outside its named members, such as an
                        // integer cast to the enum. The Gender switch below does the same.
                        throw new ArgumentOutOfRangeException();
                }
            }
            // Gender follows the same pattern, each text tagged with LocContexts.Gender instead of
            // LocContexts.Formality.
            if (value is Gender)
            {
                var gender = ( Gender )value;

                switch (gender)
                {
                    case Gender.Unknown:
                        LocString genderUnknownText = LocString.Create();
                        genderUnknownText.Loc(Locs.Gender_Unknown);
                        genderUnknownText.When(LocContexts.Gender);
                        return genderUnknownText;
                    case Gender.Female:
                        LocString femaleText = LocString.Create();
                        femaleText.Loc(Locs.Gender_Female);
                        femaleText.When(LocContexts.Gender);
                        return femaleText;
                    case Gender.Male:
                        LocString maleText = LocString.Create();
                        maleText.Loc(Locs.Gender_Male);
                        maleText.When(LocContexts.Gender);
                        return maleText;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            // Values of any other type pass through unchanged, and so does null, because it
            // matches neither type test.
            return value;
        }

        /// <summary>
        /// Bindings that use this converter must not push target changes back to the source,
        /// because any call here throws.
        /// </summary>
        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
