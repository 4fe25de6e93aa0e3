/*
 * Holds an English and a German text for a localization markup extension, each exposed as a
 * read-write property over its own private field.
 */
namespace rad.ReplyAssistant.Core.Localization
{
    public class LocTextExtension : LocalizationMarkupExtensionBase
    {
        private string english;

        private string german;

        public string English
        {
            get
            {
                return this.english;
            }
            set
            {
                this.english = value;
            }
        }

        public string German
        {
            get
            {
                return this.german;
            }
            set
            {
                this.german = value;
            }
        }
    }
}
