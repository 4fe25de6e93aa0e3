using System;
using Licensing;

namespace rad.ReplyAssistant.Core.Localization
{
    /// <summary>
    /// Represents a <see cref="string"/> that is localized automatically
    /// according to the current culture.
    /// </summary>
    public abstract class LocalizedStringBase
    {
        #region Constructors

        protected LocalizedStringBase()
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The text returned when neither the current culture, its parent nor the fallback
        /// culture gives a localized value.
        /// </summary>
        public string DefaultValue { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// string.Format throws FormatException when the template names an index beyond the
        /// supplied arguments, such as {1} with one argument. The report is followed by a rethrow
        /// that keeps the original stack trace.
        /// </summary>
        public string Format(object arg0)
        {
            try
            {
                return string.Format(this.GetLocalizedValue(), arg0);
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportLoadException(ex, this, arg0);
                throw;
            }
        }

        public string Format(object arg0, object arg1)
        {
            try
            {
                return string.Format(this.GetLocalizedValue(), arg0, arg1);
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportEventException(ex, this, arg0, arg1);
                throw;
            }
        }

        public string Format(object arg0, object arg1, object arg2)
        {
            try
            {
                return string.Format(this.GetLocalizedValue(), arg0, arg1, arg2);
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportException(ex, this, arg0, arg1, arg2);
                throw;
            }
        }

        public string Format(params object[] arguments)
        {
            try
            {
                // A null array reaches string.Format and throws ArgumentNullException.
                return string.Format(this.GetLocalizedValue(), arguments);
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportLoadException(ex, this, arguments);
                throw;
            }
        }

        public string Format(IFormatProvider formatProvider, params object[] arguments)
        {
            try
            {
                return string.Format(formatProvider, this.GetLocalizedValue(), arguments);
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportEventException(ex, this, formatProvider, arguments);
                throw;
            }
        }

        /// <summary>
        /// Returns the localized value for the current culture.
        /// If no localized value can be determined, the value for the fallback culture is returned instead.
        /// </summary>
        /// <returns></returns>
        public virtual string GetLocalizedValue()
        {
            // These are declared outside the try so the catch can report how far the lookup got.
            // Both stay null if the first call fails.
            System.Globalization.CultureInfo currentCulture = null;
            string localizedString = null;

            try
            {
                currentCulture = LocalizationManager.Current.CurrentCulture;

                // get localized value for current culture
                localizedString = ManagedValue(currentCulture);

                // if no localized value could be found for the current culture and the current culture
                // is not neutral, get localized value for its parent culture
                if (localizedString == null && !currentCulture.IsNeutralCulture)
                {
                    // A neutral culture's Parent is the invariant culture, so only specific
                    // cultures take this step; de-AT, for example, falls back to de.
                    localizedString = ManagedValue(currentCulture.Parent);
                }

                // no localized value found; try to get localized value for the fallback culture
                if (localizedString == null)
                {
                    localizedString = ManagedValue(LocalizationManager.Current.FallbackCulture);
                }

                // as a last resort return the default value
                if (localizedString == null)
                {
                    // This is reached only after the current, parent and fallback cultures all
                    // gave null.
                    return this.DefaultValue;
                }

                // return localized value
                return localizedString;
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportEventException(ex, this, currentCulture, localizedString);
                throw;
            }
        }

        public override string ToString()
        {
            try
            {
                return this.GetLocalizedValue();
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportDisposeFailure(ex, this);
                throw;
            }
        }

        private string ManagedValue(System.Globalization.CultureInfo culture)
        {
            string dictionaryName = null;
            string cultureManagedDictionary = null;

            try
            {
                dictionaryName = LocalizationManager.GetCultureResourceDictionaryName(culture);

                // The as cast turns a non-string result into null, which sends GetLocalizedValue
                // on to the next fallback instead of throwing.
                cultureManagedDictionary = ReflectionHelper.GetPropertyValue(this, dictionaryName) as string;

                return cultureManagedDictionary;
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportException(ex, this, culture, dictionaryName, cultureManagedDictionary);
                throw;
            }
        }

        #endregion Methods

        #region Operators

        public static implicit operator string(LocalizedStringBase localizedString)
        {
            try
            {
                // A null operand throws NullReferenceException, which is reported and rethrown.
                return localizedString.GetLocalizedValue();
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportDisposeFailure(ex, localizedString);
                throw;
            }
        }

        #endregion Operators
    }
}
