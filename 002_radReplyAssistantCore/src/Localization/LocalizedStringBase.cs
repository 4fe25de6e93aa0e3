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
                return string.Format(StringConverter.Invoke(this), arg0);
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
                return string.Format(StringConverter.Invoke(this), arg0, arg1);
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
                return string.Format(StringConverter.Invoke(this), arg0, arg1, arg2);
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
                return string.Format(StringConverter.Invoke(this), arguments);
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
                return string.Format(formatProvider, StringConverter.Invoke(this), arguments);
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
                currentCulture = InstanceHolder80.Invoke(SlateToken.Invoke());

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
                    localizedString = ManagedValue(FallbackCultureResolver.Invoke(SlateToken.Invoke()));
                }

                // as a last resort return the default value
                if (localizedString == null)
                {
                    // This is reached only after the current, parent and fallback cultures all
                    // gave null.
                    return DefaultValueProvider.Invoke(SlateToken.Invoke());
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
                return StringConverter.Invoke(this);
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
                cultureManagedDictionary = MotionCurve.Invoke(this, dictionaryName) as string;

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
                // A null operand is passed on unchanged, so its result depends on StringConverter.
                return StringConverter.Invoke(localizedString);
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
