using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Tools;

namespace rad.ReplyAssistant.Core.Localization
{
    /// <summary>
    /// The add-in's language scope and its templates per language. A window that works on the
    /// templates of every language (the settings window) enters the general language while it is
    /// open; the texts then come from the fallback culture. Leaving restores the culture before.
    /// </summary>
    public class AddIn
    {
        #region Fields

        private static readonly AddIn instance = new AddIn();

        private readonly Stack<CultureInfo> enteredFrom = new Stack<CultureInfo>();

        #endregion Fields

        #region Properties

        public static AddIn Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The number of templates per variant language.
        /// </summary>
        public IDictionary<string, int> AllTemplateCounts
        {
            get
            {
                using (IDatabaseContext databaseContext = DependencyManager.Current.Resolve<IDatabaseContext>())
                {
                    return databaseContext.EmailTemplateVariants
                        .AsEnumerable()
                        .GroupBy(variant => variant.Language)
                        .ToDictionary(group => group.Key, group => group.Select(variant => variant.EmailTemplateId).Distinct().Count());
                }
            }
        }

        #endregion Properties

        #region Methods

        public void EnterLanguageScope(string language)
        {
            this.enteredFrom.Push(LocalizationManager.Current.CurrentCulture);
            LocalizationManager.Current.CurrentCulture = CultureInfo.GetCultureInfo(language);
        }

        public void LeaveLanguageScope(string language)
        {
            if (this.enteredFrom.Count > 0)
            {
                LocalizationManager.Current.CurrentCulture = this.enteredFrom.Pop();
            }
        }

        #endregion Methods
    }

    public static class AddInConstants
    {
        public static class Strings
        {
            /// <summary>
            /// The general language: the invariant culture's name, for what holds in every language.
            /// </summary>
            public const string Languages_GeneralLanguage = "";
        }
    }
}
