/*
 * Gives template code the values of an email template model's fields, looked up by name and type,
 * and carries out template directives that change the Outlook mail item. Each typed getter picks
 * the first field of the requested type whose name matches. When no field matches, it returns a
 * default (the current time, zero, false or localized text) instead of failing. Formatted
 * overloads turn a value into text with the given format and return "" for a field that exists but
 * has no value. The attachment methods do nothing on a read-only model and release every COM
 * object they obtain.
 */
#pragma warning disable CA1062 // Validate arguments of public methods
using System;
using System.Linq;
using System.Runtime.InteropServices;
using rad.ReplyAssistant.Core.Templating;
using rad.ReplyAssistant.Core.Templating.Fields;

namespace rad.ReplyAssistant.Core.PublicApi.Templating
{
    public partial class TemplateApi
    {
        /// <summary>
        /// The only state: every member reads the fields, mail item, read-only flag and received
        /// date through it.
        /// </summary>
        private readonly EmailTemplateModel _model;

        public TemplateApi(EmailTemplateModel model)
        {
            _model = model;
        }

        /// <summary>
        /// Gates both attachment paths, and DirectivesDisabled publishes the same flag.
        /// </summary>
        bool IsReadOnly => _model.IsReadOnly;

        /// <summary>
        /// Returned as is, outside the read-only check that the attachment methods apply.
        /// </summary>
        public Microsoft.Office.Interop.Outlook.MailItem MailItem => _model.MailItem;

        /// <summary>
        /// The template directives change the mail, so on a read-only model they do nothing.
        /// </summary>
        public bool DirectivesDisabled => IsReadOnly;

        /// <summary>
        /// Passing null makes the attachment, and the returned text, use the chosen file's name.
        /// </summary>
        public string AddAttachment(string fileDialogTitle)
        {
            return AddAttachment(fileDialogTitle, null);
        }

        /// <summary>
        /// Lets the user pick a file and attaches it. Gives the attachment's display name, so
        /// the template can name it; "" when the model is read-only or the user cancels.
        /// </summary>
        public string AddAttachment(string fileDialogTitle, string attachmentDisplayName)
        {
            if (IsReadOnly)
                return string.Empty;

            // The using block disposes the dialog on each return path, cancel included.
            using (var dialog = new System.Windows.Forms.OpenFileDialog { Title = fileDialogTitle })
            {
                // Any result other than OK, such as Cancel, returns "" without attaching anything.
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return string.Empty;

                AddAttachmentFromFile(dialog.FileName, attachmentDisplayName);
                // Returns the same name AddAttachmentFromFile used: picking C:\docs\report.pdf
                // with no display name attaches it and returns "report.pdf".
                return attachmentDisplayName ?? System.IO.Path.GetFileName(dialog.FileName);
            }
        }

        public void AddAttachmentFromFile(string filePath)
        {
            AddAttachmentFromFile(filePath, null);
        }

        public void AddAttachmentFromFile(string filePath, string attachmentDisplayName)
        {
            if (IsReadOnly)
                return;

            // Declared outside the try so the finally block can release whichever COM objects were
            // obtained, even if Add throws.
            Microsoft.Office.Interop.Outlook.Attachments attach = null;
            Microsoft.Office.Interop.Outlook.Attachment attachment = null;
            try
            {
                // With no display name, only the file name part of the path is used, so
                // "C:\a\b.txt" becomes "b.txt".
                if (attachmentDisplayName == null)
                    attachmentDisplayName = System.IO.Path.GetFileName(filePath);

                attach = _model.MailItem.Attachments;
                // The attachment type and position arguments come from ConstantTable lookups, and
                // the display name is passed last.
                attachment = attach.Add(filePath, (Microsoft.Office.Interop.Outlook.OlAttachmentType)Licensing.ConstantTable.GetInt(5132), Licensing.ConstantTable.GetInt(5136), attachmentDisplayName);
            }
            finally
            {
                // Released in reverse order of acquisition; if Add throws, attachment stays null
                // and only the collection is released.
                if (attachment != null) Marshal.ReleaseComObject(attachment);
                if (attach != null) Marshal.ReleaseComObject(attach);
            }
        }

        /// <summary>
        /// A null value gives "". An unknown name gives a localized notice built from two resource
        /// strings instead of throwing.
        /// </summary>
        public string ChoiceField(string name, params string[] choices)
        {
            var field = _model.Fields.OfType<ChoiceTemplateField>().FirstOrDefault(d => d.Name == name);
            if (field != null)
                return (string)field.Value ?? string.Empty;

            var missingFieldText = new Localization.LocString();
            missingFieldText.Append("LS_SB_CHECK_SPELLING");
            missingFieldText.Append("LS_SB_USING_EXISTING_CONTENT");
            return missingFieldText.ToString();
        }

        /// <summary>
        /// A field with no value gives null. With no matching date field, the result is the current
        /// date and time, not just the date.
        /// </summary>
        public DateTime? DateField(string name)
        {
            var field = _model.Fields.OfType<DateTemplateField>().FirstOrDefault(d => d.Name == name);
            if (field != null)
                return (DateTime?)field.Value;

            return DateTime.Now;
        }

        /// <summary>
        /// A field with no value gives "". With no matching field, today's date is formatted.
        /// </summary>
        public string DateField(string name, string format)
        {
            var field = _model.Fields.OfType<DateTemplateField>().FirstOrDefault(d => d.Name == name);
            if (field != null)
            {
                var val = (DateTime?)field.Value;
                return val.HasValue ? val.Value.ToString(format) : "";
            }

            // Date truncates to midnight, so a format such as "HH:mm" yields "00:00" here, while
            // DateTimeField shows the current time.
            return DateTime.Now.Date.ToString(format);
        }

        /// <summary>
        /// Same lookup as DateField, but the fallback for a missing field keeps the time of day.
        /// </summary>
        public string DateTimeField(string name, string format)
        {
            var field = _model.Fields.OfType<DateTimeTemplateField>().FirstOrDefault(d => d.Name == name);
            if (field != null)
            {
                var val = (DateTime?)field.Value;
                return val.HasValue ? val.Value.ToString(format) : "";
            }

            return DateTime.Now.ToString(format);
        }

        public DateTime? DateTimeField(string name)
        {
            var field = _model.Fields.OfType<DateTimeTemplateField>().FirstOrDefault(d => d.Name == name);
            if (field != null)
                return (DateTime?)field.Value;

            return DateTime.Now;
        }

        /// <summary>
        /// Matches a field of any type by name, and an unknown name gives null rather than a typed
        /// default.
        /// </summary>
        public object GetFieldValue(string name)
        {
            var field = _model.Fields.FirstOrDefault(d => d.Name == name);
            if (field != null)
                return field.Value;

            return null;
        }

        /// <summary>
        /// Formats with the current culture, as each ToString(format) call here does.
        /// </summary>
        public string Now(string format)
        {
            return DateTime.Now.ToString(format);
        }

        public DateTime Now()
        {
            return DateTime.Now;
        }

        public void AttachmentField(string name)
        {
        }

        /// <summary>
        /// Same behaviour as ChoiceField: "" for a null value and the localized notice for an
        /// unknown name.
        /// </summary>
        public string TextField(string name)
        {
            var field = _model.Fields.OfType<TextTemplateField>().FirstOrDefault(d => d.Name == name);
            if (field != null)
                return (string)field.Value ?? string.Empty;

            var missingFieldText = new Localization.LocString();
            missingFieldText.Append("LS_SB_CHECK_SPELLING");
            missingFieldText.Append("LS_SB_USING_EXISTING_CONTENT");
            return missingFieldText.ToString();
        }

        /// <summary>
        /// With no matching time field, the current date and time are returned.
        /// </summary>
        public DateTime? TimeField(string name)
        {
            var field = _model.Fields.OfType<TimeTemplateField>().FirstOrDefault(d => d.Name == name);
            if (field != null)
                return (DateTime?)field.Value;

            return DateTime.Now;
        }

        public string TimeField(string name, string format)
        {
            var field = _model.Fields.OfType<TimeTemplateField>().FirstOrDefault(d => d.Name == name);
            if (field != null)
            {
                var val = (DateTime?)field.Value;
                return val.HasValue ? val.Value.ToString(format) : "";
            }

            return DateTime.Now.ToString(format);
        }

        /// <summary>
        /// A missing field counts as false.
        /// </summary>
        public bool YesNoField(string name)
        {
            var field = _model.Fields.OfType<YesNoTemplateField>().FirstOrDefault(d => d.Name == name);
            if (field != null)
                return (bool)field.Value;

            return false;
        }

        /// <summary>
        /// A missing field gives 0.0, while an existing field with no value gives null.
        /// </summary>
        public double? NumericField(string name)
        {
            var field = _model.Fields.OfType<NumericTemplateField>().FirstOrDefault(d => d.Name == name);
            if (field != null)
                return (double?)field.Value;

            return 0.0;
        }

        /// <summary>
        /// With "N2", 1234.5 gives "1,234.50" under an en-US culture; a missing field formats 0.0,
        /// giving "0.00".
        /// </summary>
        public string NumericField(string name, string format)
        {
            var field = _model.Fields.OfType<NumericTemplateField>().FirstOrDefault(d => d.Name == name);
            if (field != null)
            {
                var val = (double?)field.Value;
                return val.HasValue ? val.Value.ToString(format) : "";
            }

            return 0.0.ToString(format);
        }

        /// <summary>
        /// Returns the same result as the two-argument overload for the same name and format.
        /// </summary>
        public string NumericField(string name, string format, string mask)
        {
            var field = _model.Fields.OfType<NumericTemplateField>().FirstOrDefault(d => d.Name == name);
            if (field != null)
            {
                var val = (double?)field.Value;
                return val.HasValue ? val.Value.ToString(format) : "";
            }

            return 0.0.ToString(format);
        }

        /// <summary>
        /// Null when the model has no received date.
        /// </summary>
        public DateTime? ReceivedDate()
        {
            return _model.ReceivedDate;
        }

        public string ReceivedDate(string format)
        {
            // With no received date, "" is returned rather than a formatted default.
            if (!_model.ReceivedDate.HasValue)
                return string.Empty;

            return _model.ReceivedDate.Value.ToString(format);
        }
    }
}
