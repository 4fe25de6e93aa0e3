/*
 * Holds the editable state of a date field dialog: a field name, a field type preset to the global
 * date field name, and a format preset to the current culture's short date pattern. Each setter
 * stores a new value and raises a property-changed notification only when the value differs, so
 * bound views do not refresh needlessly.
 */
namespace rad.ReplyAssistant.Core.UI.Templating.Fields
{
    using System.Globalization;

    using rad.ReplyAssistant.Core.UI.Model;

    public class EmailTemplateDateFieldDialogModel : ViewModel
    {
        public EmailTemplateDateFieldDialogModel()
        {
            this.fieldType = GlobalEmailTemplateFieldNames.Field_Date;
            // Read once at construction, so under en-US this is M/d/yyyy, and later culture
            // changes leave it as it is.
            this.format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        }

        public string FieldName
        {
            get
            {
                return this.fieldName;
            }

            set
            {
                // Ordinal string comparison, so assigning an equal string, or null over null,
                // raises no notification.
                if (value != this.fieldName)
                {
                    this.fieldName = value;
                    this.OnPropertyChanged(() => this.FieldName);
                }
            }
        }

        public string FieldType
        {
            get
            {
                return this.fieldType;
            }

            set
            {
                if (value != this.fieldType)
                {
                    this.fieldType = value;
                    this.OnPropertyChanged(() => this.FieldType);
                }
            }
        }

        public string Format
        {
            get
            {
                return this.format;
            }

            set
            {
                if (value != this.format)
                {
                    this.format = value;
                    this.OnPropertyChanged(() => this.Format);
                }
            }
        }

        private string fieldName;

        private string fieldType;

        private string format;
    }
}
