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
    /// open. Entering leaves LocalizationManager's culture as it is, so the window still loads the
    /// settings of the user's language; leaving ends the scope entered last.
    /// </summary>
    public class AddIn
    {
        #region Fields

        private static readonly AddIn instance = new AddIn();

        private readonly Stack<string> enteredScopes = new Stack<string>();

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
            this.enteredScopes.Push(language);
        }

        public void LeaveLanguageScope(string language)
        {
            if (this.enteredScopes.Count > 0)
            {
                this.enteredScopes.Pop();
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
