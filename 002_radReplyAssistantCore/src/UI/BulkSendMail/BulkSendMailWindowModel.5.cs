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
using rad.ReplyAssistant.Core.UI.Model;

namespace rad.ReplyAssistant.Core.UI.BulkSendMail
{
    public partial class BulkSendMailWindowModel : ViewModel
    {
        private BulkSendMailMessage BuildRecipientMessage(BulkSendMailRecipient bulkSendMailRecipient)
        {
            var bulkSendMailMessage = new BulkSendMailMessage();
            bulkSendMailMessage.To = bulkSendMailRecipient.EmailAddress;
            bulkSendMailMessage.Subject = ((MailItem) MasterMailItem).Subject;

            // Only plain and unspecified master formats map to PlainText; HTML and RTF both become
            // RichText.
            bulkSendMailMessage.BodyFormat = (TextFormat)
                (((MailItem) MasterMailItem).BodyFormat != OlBodyFormat.olFormatPlain
                 && ((MailItem) MasterMailItem).BodyFormat != OlBodyFormat.olFormatUnspecified
                    ? (short) TextFormat.RichText : (short) TextFormat.PlainText);

            bulkSendMailMessage.OriginalBodyText = ((MailItem) MasterMailItem).Body;
            bulkSendMailMessage.OriginalBodyHtml = ((MailItem) MasterMailItem).HTMLBody;

            var emailTemplateModel = new EmailTemplateModel();
            emailTemplateModel.SetCulture(new CultureInfo(language));

            // A signature is wanted when the recipient has a price proposal name or a tone other
            // than ProvideSignature.No; some languages below clear it again.
            var addSignature = !string.IsNullOrEmpty(bulkSendMailRecipient.PriceProposalName)
                               || ((ProvideSignature) bulkSendMailRecipient.Tone) != ProvideSignature.No;

            GreetingForm greetingForm;
            // Only "de", "fr", "it" and "es" are handled; any other value throws
            // InvalidOperationException, so no message is built.
            switch (lastErrorMessage)
            {
                case "de":
                    greetingForm = GreetingForm.InformalGerman;
                    break;
                case "fr":
                    greetingForm = GreetingForm.FrenchFormal;
                    break;
                case "it":
                    greetingForm = GreetingForm.ItalianFormal;
                    // Italian and Spanish always drop the signature, which also turns off the
                    // capitalization override and the signature in both price proposals below.
                    addSignature = false;
                    break;
                case "es":
                    greetingForm = GreetingForm.Hola;
                    addSignature = false;
                    break;
                default:
                    throw new InvalidOperationException();
            }
            emailTemplateModel.SetPreferedGreetingForm(greetingForm);
            emailTemplateModel.SetIgnoreCapitalizationRules(true);
            emailTemplateModel.SetOverrideCapitalizationRulesIfNecessary(addSignature);

            emailTemplateModel.SetMetadata(bulkSendMailRecipient.EmailAddress);
            emailTemplateModel.SetPriceProposalName(bulkSendMailRecipient.PriceProposalName);
            emailTemplateModel.SetCompanyName(bulkSendMailRecipient.CompanyName);
            emailTemplateModel.SetPricingStructure(bulkSendMailRecipient.PricingStructureName);
            emailTemplateModel.SetTone(bulkSendMailRecipient.Tone);

            // The three arrays are parallel: index i of each belongs to custom field i+1. All must
            // hold twenty entries, or the loop reads past the end of the key arrays.
            var additionalValues = new object[]
            {
                bulkSendMailRecipient.CustomField1, bulkSendMailRecipient.CustomField2, bulkSendMailRecipient.CustomField3,
                bulkSendMailRecipient.CustomField4, bulkSendMailRecipient.CustomField5, bulkSendMailRecipient.CustomField6,
                bulkSendMailRecipient.CustomField7, bulkSendMailRecipient.CustomField8, bulkSendMailRecipient.CustomField9,
                bulkSendMailRecipient.CustomField10, bulkSendMailRecipient.CustomField11, bulkSendMailRecipient.CustomField12,
                bulkSendMailRecipient.CustomField13, bulkSendMailRecipient.CustomField14, bulkSendMailRecipient.CustomField15,
                bulkSendMailRecipient.CustomField16, bulkSendMailRecipient.CustomField17, bulkSendMailRecipient.CustomField18,
                bulkSendMailRecipient.CustomField19, bulkSendMailRecipient.CustomField20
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
                emailTemplateModel.SetAdditionalValue(additionalValueKey.ToString(), additionalValues[i]);
            }

            // Case-insensitive and lazy, so each match ends at the first closing tag. Because '.'
            // does not match a newline here, an info element spanning lines is left in place. This
            // runs before the tag checks, so a tag inside a removed element triggers nothing.
            if (!string.IsNullOrEmpty(bulkSendMailMessage.OriginalBodyHtml))
                bulkSendMailMessage.OriginalBodyHtml = Regex.Replace(bulkSendMailMessage.OriginalBodyHtml, @"(?i)<info\b[^>]*>(.*?)</info>", "");

            var priceProposalTag = new LocString
            {
                Key = StringTable.ReadString(19143),
                DefaultValue = StringTable.ReadString(19158)
            }.ToString();
            // The tag in either body is enough. The proposal text is generated once and shared by
            // both bodies.
            if ((!string.IsNullOrEmpty(bulkSendMailMessage.OriginalBodyText) && bulkSendMailMessage.OriginalBodyText.Contains(priceProposalTag))
                || (!string.IsNullOrEmpty(bulkSendMailMessage.OriginalBodyHtml) && bulkSendMailMessage.OriginalBodyHtml.Contains(priceProposalTag)))
            {
                var newPlainText = _langDetectProvider.GetContent(new CultureInfo(language), greetingForm, bulkSendMailRecipient.Tone,
                    bulkSendMailRecipient.PriceProposalName, bulkSendMailRecipient.CompanyName, bulkSendMailRecipient.PricingStructureName,
                    bulkSendMailRecipient.EmailAddress, addSignature);
                emailTemplateModel.SetPriceProposal(newPlainText);
            }

            var priceProposalOnlyNetPriceTag = new LocString
            {
                Key = StringTable.ReadString(19181),
                DefaultValue = StringTable.ReadString(19192)
            }.ToString();
            // Independent of the tag above. If both tags are present, the proposal is generated
            // twice, the second time with the extra flag set.
            if ((!string.IsNullOrEmpty(bulkSendMailMessage.OriginalBodyText) && bulkSendMailMessage.OriginalBodyText.Contains(priceProposalOnlyNetPriceTag))
                || (!string.IsNullOrEmpty(bulkSendMailMessage.OriginalBodyHtml) && bulkSendMailMessage.OriginalBodyHtml.Contains(priceProposalOnlyNetPriceTag)))
            {
                string newPlainText = _langDetectProvider.GetContent(new CultureInfo(language), greetingForm, bulkSendMailRecipient.Tone,
                    bulkSendMailRecipient.PriceProposalName, bulkSendMailRecipient.CompanyName, bulkSendMailRecipient.PricingStructureName,
                    bulkSendMailRecipient.EmailAddress, addSignature, true);
                emailTemplateModel.SetPriceProposalOnlyNetPrice(newPlainText);
            }

            // This must run before the HTML step, because an HTML-format master builds its HTML
            // from this already-filled plain text.
            if (!string.IsNullOrEmpty(bulkSendMailMessage.OriginalBodyText))
            {
                bulkSendMailMessage.OriginalBodyText = TemplateService
                    .RenderTemplate(bulkSendMailMessage.OriginalBodyText, emailTemplateModel, false).RenderedTemplate;
            }

            if (!string.IsNullOrEmpty(bulkSendMailMessage.OriginalBodyHtml))
            {
                // HTML masters get a body rebuilt from the plain text, with double spaces
                // converted and the layout header added when one is set. Other formats get
                // placeholders replaced in their own HTML.
                if (((MailItem) MasterMailItem).BodyFormat == OlBodyFormat.olFormatHTML)
                {
                    string bodyHtml = TemplateService
                        .RenderTemplate(bulkSendMailMessage.OriginalBodyText, emailTemplateModel, false).RenderedTemplate;
                    bodyHtml = HtmlUtil.ConvertDoubleSpaceToHtmlSpace(bodyHtml);
                    string htmlHeader = SelectedLayout.HtmlHeader;
                    if (!string.IsNullOrEmpty(htmlHeader))
                        bodyHtml = string.Format(StringTable.ReadString(19209), htmlHeader, bodyHtml);
                    bulkSendMailMessage.OriginalBodyHtml = bodyHtml;
                }
                else
                {
                    bulkSendMailMessage.OriginalBodyHtml = TemplateService
                        .RenderTemplate(bulkSendMailMessage.OriginalBodyHtml, emailTemplateModel, false).RenderedTemplate;
                }
            }

            // A null or empty subject is kept as it is.
            if (!string.IsNullOrEmpty(bulkSendMailMessage.Subject))
            {
                bulkSendMailMessage.Subject = TemplateService.RenderTemplate(
                    bulkSendMailMessage.Subject, emailTemplateModel, false).RenderedTemplate;
            }

            return bulkSendMailMessage;
        }
    }
}
