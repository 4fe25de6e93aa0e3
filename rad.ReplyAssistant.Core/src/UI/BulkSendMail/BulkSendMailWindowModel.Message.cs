using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using Licensing;
using Microsoft.Office.Interop.Outlook;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Templating;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.UI.Model;

namespace rad.ReplyAssistant.Core.UI.BulkSendMail
{
    public partial class BulkSendMailWindowModel : ViewModel
    {
        private BulkSendMailMessage BuildRecipientMessage(BulkSendMailRecipient bulkSendMailRecipient)
        {
            var bulkSendMailMessage = new BulkSendMailMessage();
            bulkSendMailMessage.To = bulkSendMailRecipient.MailAddress;
            bulkSendMailMessage.Subject = MailItem.Subject;

            // Only plain and unspecified master formats map to PlainText; HTML and RTF both become
            // Html.
            bulkSendMailMessage.BodyFormat =
                MailItem.BodyFormat != OlBodyFormat.olFormatPlain
                && MailItem.BodyFormat != OlBodyFormat.olFormatUnspecified
                    ? TextFormat.Html : TextFormat.PlainText;

            bulkSendMailMessage.Body = MailItem.Body;
            bulkSendMailMessage.BodyHtml = MailItem.HTMLBody;

            var emailTemplateModel = new EmailTemplateModel();
            emailTemplateModel.CultureId = new CultureInfo(language);

            GreetingForm greetingForm;
            // "de", "fr", "it" and "es" have greeting forms of their own; any other language takes
            // the recipient's form.
            switch (language)
            {
                case "de":
                    greetingForm = GreetingForm.InformalGerman;
                    break;
                case "fr":
                    greetingForm = GreetingForm.FrenchFormal;
                    break;
                case "it":
                    greetingForm = GreetingForm.ItalianFormal;
                    break;
                case "es":
                    greetingForm = GreetingForm.Hola;
                    break;
                default:
                    greetingForm = bulkSendMailRecipient.GreetingForm;
                    break;
            }
            emailTemplateModel.GreetingForm = greetingForm;

            emailTemplateModel.MailReceiverAddress = bulkSendMailRecipient.MailAddress;
            emailTemplateModel.Firstname = bulkSendMailRecipient.Firstname;
            emailTemplateModel.Lastname = bulkSendMailRecipient.Lastname;
            emailTemplateModel.Fullname = bulkSendMailRecipient.Fullname;
            emailTemplateModel.Gender = bulkSendMailRecipient.Gender;
            emailTemplateModel.IsNameKnown = !string.IsNullOrEmpty(bulkSendMailRecipient.Lastname);
            // The company is the fifth custom value (see ReadRecipients).
            emailTemplateModel.Company = bulkSendMailRecipient.CustomValue5;
            // A salutation of the recipient's own is kept; otherwise the one for its language,
            // greeting form, gender and name is rendered.
            emailTemplateModel.Salutation = bulkSendMailRecipient.Salutation;
            emailTemplateModel.Salutation = EmailService.GetSalutationText(emailTemplateModel);

            // The three arrays are parallel: index i of each belongs to custom field i+1. All must
            // hold twenty entries, or the loop reads past the end of the key arrays.
            var additionalValues = new object[]
            {
                bulkSendMailRecipient.CustomValue1, bulkSendMailRecipient.CustomValue2, bulkSendMailRecipient.CustomValue3,
                bulkSendMailRecipient.CustomValue4, bulkSendMailRecipient.CustomValue5, bulkSendMailRecipient.CustomValue6,
                bulkSendMailRecipient.CustomValue7, bulkSendMailRecipient.CustomValue8, bulkSendMailRecipient.CustomValue9,
                bulkSendMailRecipient.CustomValue10, bulkSendMailRecipient.CustomValue11, bulkSendMailRecipient.CustomValue12,
                bulkSendMailRecipient.CustomValue13, bulkSendMailRecipient.CustomValue14, bulkSendMailRecipient.CustomValue15,
                bulkSendMailRecipient.CustomValue16, bulkSendMailRecipient.CustomValue17, bulkSendMailRecipient.CustomValue18,
                bulkSendMailRecipient.CustomValue19, bulkSendMailRecipient.CustomValue20
            };
            var additionalValueKeyIds = new[]
            {
                18833, 18844, 18855, 18866, 18877, 18888, 18899, 18910, 18921, 18932,
                18945, 18958, 18971, 18984, 18997, 19010, 19023, 19036, 19049, 19062
            };
            var additionalValueDefaultIds = new[]
            {
                14479, 14492, 14505, 14518, 14531, 14544, 14557, 14570, 14583, 14596,
                14611, 14626, 14641, 14656, 14671, 14686, 14701, 14716, 14731, 14746
            };
            for (var i = 0; i < additionalValues.Length; i++)
            {
                var additionalValueKey = new LocString
                {
                    Key = StringTable.ReadString(additionalValueKeyIds[i]),
                    DefaultValue = StringTable.ReadString(additionalValueDefaultIds[i])
                };
                // Each custom field is registered under its localized key; null field values are
                // passed on unchanged.
                emailTemplateModel.AdditionalValues[additionalValueKey.ToString()] = additionalValues[i];
            }

            // Case-insensitive and lazy, so each match ends at the first closing tag. Because '.'
            // matches a newline here too, an info element spanning lines is removed as well. This
            // runs before the tag checks, so a tag inside a removed element triggers nothing.
            if (!string.IsNullOrEmpty(bulkSendMailMessage.BodyHtml))
                bulkSendMailMessage.BodyHtml = Regex.Replace(bulkSendMailMessage.BodyHtml, @"(?is)<info\b[^>]*>(.*?)</info>", "");

            var closingTag = new LocString
            {
                Key = StringTable.ReadString(19143),
                DefaultValue = StringTable.ReadString(19158)
            }.ToString();
            // The closing tag (the placeholders menu's closing) in either body is enough. The
            // closing is rendered once and shared by both bodies.
            if ((!string.IsNullOrEmpty(bulkSendMailMessage.Body) && bulkSendMailMessage.Body.Contains(closingTag))
                || (!string.IsNullOrEmpty(bulkSendMailMessage.BodyHtml) && bulkSendMailMessage.BodyHtml.Contains(closingTag)))
            {
                emailTemplateModel.Closing = EmailService.GetClosingText(emailTemplateModel);
            }

            var signatureTag = new LocString
            {
                Key = StringTable.ReadString(19181),
                DefaultValue = StringTable.ReadString(19192)
            }.ToString();
            // Independent of the tag above: the signature tag takes the same closing, which is
            // rendered only once.
            if ((!string.IsNullOrEmpty(bulkSendMailMessage.Body) && bulkSendMailMessage.Body.Contains(signatureTag))
                || (!string.IsNullOrEmpty(bulkSendMailMessage.BodyHtml) && bulkSendMailMessage.BodyHtml.Contains(signatureTag)))
            {
                emailTemplateModel.Closing = EmailService.GetClosingText(emailTemplateModel);
            }

            // This must run before the HTML step, because an HTML-format master builds its HTML
            // from this already-filled plain text.
            if (!string.IsNullOrEmpty(bulkSendMailMessage.Body))
            {
                bulkSendMailMessage.Body = ReplaceBodyTextPlaceHolder(bulkSendMailMessage.Body, emailTemplateModel, false);
            }

            if (!string.IsNullOrEmpty(bulkSendMailMessage.BodyHtml))
            {
                // HTML masters get a body rebuilt from the plain text, with double spaces
                // converted and the layout header added when one is set. Other formats get
                // placeholders replaced in their own HTML.
                if (MailItem.BodyFormat == OlBodyFormat.olFormatHTML)
                {
                    string bodyHtml = ReplaceBodyTextPlaceHolder(bulkSendMailMessage.Body, emailTemplateModel, false);
                    bodyHtml = HtmlTools.ConvertTextToHtml(bodyHtml);
                    string htmlHeader = SelectedLayout.HtmlHeader;
                    if (!string.IsNullOrEmpty(htmlHeader))
                        bodyHtml = string.Format(StringTable.ReadString(19209), htmlHeader, bodyHtml);
                    bulkSendMailMessage.BodyHtml = bodyHtml;
                }
                else
                {
                    bulkSendMailMessage.BodyHtml = ReplaceBodyTextPlaceHolder(bulkSendMailMessage.BodyHtml, emailTemplateModel, false);
                }
            }

            // A null or empty subject is kept as it is.
            if (!string.IsNullOrEmpty(bulkSendMailMessage.Subject))
            {
                bulkSendMailMessage.Subject = ReplaceBodyTextPlaceHolder(bulkSendMailMessage.Subject, emailTemplateModel, false);
            }

            return bulkSendMailMessage;
        }

        /// <summary>
        /// Fills the placeholders of a master text for one recipient through the template service:
        /// the keywords of TemplateKeywords (%FirstName%, %Vorname%, ...), which the placeholders menu
        /// inserts, and the template code ($model.Salutation, $fullname, ...).
        /// </summary>
        private string ReplaceBodyTextPlaceHolder(string text, EmailTemplateModel model, bool showFieldsDialog)
        {
            return TemplateService.RenderTemplate(text, model, showFieldsDialog).RenderedTemplate;
        }
    }
}
