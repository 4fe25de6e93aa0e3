using System.Collections.Generic;
using System.Runtime.Serialization;

namespace rad.ReplyAssistant.Core.PublicApi.Export
{
    /// <summary>
    ///   Classed used during serialization and deserialization of email templates.
    /// </summary>
    [DataContract(
        Name = "Template",
        Namespace = "http://schemas.example/ReplyAssistant/Export/V1")]
    public class EmailTemplate
    {
        #region Fields

        /// <summary>
        /// Members are written in Order value, not field order: Title first, then Icon, Position,
        /// ShortcutText, SuggestionKeywords, Variants. Changing a Name, an Order or the contract
        /// namespace changes how older export files are read.
        /// </summary>
        private string _icon;
        /// <summary>
        /// Defaults to 0 when the file has no Position element.
        /// </summary>
        private int _position;
        private string _title;
        private string _shortcutText;
        private string _suggestionKeywords;
        private List<EmailTemplateVariant> _variants;

        #endregion

        #region Constructor

        /// <summary>
        ///   Initial constructor.
        /// </summary>
        public EmailTemplate()
        {
            // DataContractSerializer does not run this constructor; OnDeserialized gives Variants
            // a list when the file holds no Variants element.
            Variants = new List<EmailTemplateVariant>();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (Variants == null)
                Variants = new List<EmailTemplateVariant>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///   Returns the icon name.
        /// </summary>
        [DataMember(Name = "Icon", Order = 1)]
        public string Icon
        {
            get { return _icon; }
            set { _icon = value; }
        }

        /// <summary>
        ///   Returns the position for the template.
        /// </summary>
        [DataMember(Name = "Position", Order = 2)]
        public int Position
        {
            get { return _position; }
            set { _position = value; }
        }

        /// <summary>
        ///   Returns the template title.
        /// </summary>
        [DataMember(Name = "Title", Order = 0)]
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        ///   Returns the shortcut string for template suggestions.
        /// </summary>
        [DataMember(Name = "ShortcutText", Order = 3)]
        public string ShortcutText
        {
            get { return _shortcutText; }
            set { _shortcutText = value; }
        }

        [DataMember(Name = "SuggestionKeywords", Order = 4)]
        public string SuggestionKeywords
        {
            get { return _suggestionKeywords; }
            set { _suggestionKeywords = value; }
        }

        [DataMember(Name = "Variants", Order = 5)]
        public List<EmailTemplateVariant> Variants
        {
            get { return _variants; }
            set { _variants = value; }
        }

        #endregion
    }
}
