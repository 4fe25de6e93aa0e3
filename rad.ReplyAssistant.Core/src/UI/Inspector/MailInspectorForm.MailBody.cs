using Licensing;
using rad.ReplyAssistant.Core;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Templating;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.UI;
using rad.ReplyAssistant.Core.UI.Components;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Markup;
using Microsoft.Office.Interop.Outlook;
using Unity;
using Telerik.Windows.Controls;
using MailMessage = rad.ReplyAssistant.Core.Model.MailMessage;
using Telerik.Windows;

namespace rad.ReplyAssistant.Core.UI.Inspector
{
    /// <summary>
    ///     <see cref="UserControlBase" />, welcher die Antwortvorschläge anzeigt und die Vorschläge in die Antwort einfügt.
    /// </summary>
    public partial class MailInspectorForm : UserControlBase
    {
        #region Dependencies

        [Dependency]
        public OfficeHelper OfficeHelper
        {
            get { return officeHelper; }
            set { officeHelper = value; }
        }

        #endregion

        #region Methods

        private EmailTemplateVariant GetTemplateVariant(long templateId,
            EmailTemplateModel model)
        {
            using (var context = DependencyManager.Container.Resolve<IDatabaseContext>())
            {
                var variants = context.EmailTemplateVariants
                    .Where(variant => variant.EmailTemplateId == templateId).ToList();

                var result = variants.FirstOrDefault(variant => variant.Language == model.CultureId.Name && variant.GreetingFormAsEnum == model.GreetingForm) ??
                             variants.FirstOrDefault(variant => variant.Language == model.CultureId.Name && variant.GreetingFormAsEnum == null) ??
                             variants.FirstOrDefault(MatchesPrimaryTemplate) ??
                             variants.FirstOrDefault(MatchesAlternateTemplate);

                return result ?? variants.First();
            }
        }

        private MailMessage BuildMailMessage(bool fromConversation = false)
        {
            MailItem mailItem = null;
            NameSpace nameSpace = null;
            MailItem conversationItem = null;
            Recipients recipients = null;
            Recipient recipient = null;

            try
            {
                var message = new MailMessage();

                mailItem = MailItem;

                if (isInReadMode)
                {
                    message.Subject = mailItem.Subject;
                    message.Body = mailItem.Body;
                    message.FromEmailAddress = mailItem.SenderEmailAddress;
                    message.FromName = mailItem.SenderName;
                    message.ReceivedDate = mailItem.ReceivedTime;
                }
                else
                {
                    recipients = mailItem.Recipients;

                    if (fromConversation &&
                        MailItemTracker.ExistsReplyTracking(mailItem.ConversationIndex))
                    {
                        var entryId = MailItemTracker.GetOriginalMailItemEntryId(
                            mailItem.ConversationIndex);

                        nameSpace = OutlookInspector.Application.GetNamespace(StringTable.ReadString(76098));

                        conversationItem = nameSpace.GetItemFromID(entryId, Type.Missing) as MailItem;

                        if (conversationItem != null)
                        {
                            message.Subject = conversationItem.Subject;
                            message.Body = conversationItem.Body;
                            message.FromEmailAddress = conversationItem.SenderEmailAddress;
                            message.FromName = conversationItem.SenderName;
                            message.ReceivedDate = conversationItem.ReceivedTime;
                        }
                        else
                        {
                            message.Subject = mailItem.Subject;
                            message.Body = mailItem.Body;
                            if (recipients.Count > ConstantTable.GetInt(12188))
                            {
                                recipient = recipients[ConstantTable.GetInt(12192)];
                            }

                            if (recipient != null)
                            {
                                if (!string.IsNullOrEmpty(recipient.Address))
                                {
                                    message.FromEmailAddress = recipient.Address;
                                    message.FromName = recipient.Name;
                                }
                                else
                                {
                                    message.FromEmailAddress = mailItem.To;
                                }
                            }
                            else
                            {
                                message.FromEmailAddress = mailItem.To;
                            }
                        }
                    }
                    else
                    {
                        message.Subject = mailItem.Subject;
                        message.Body = mailItem.Body;

                        if (recipients.Count > ConstantTable.GetInt(12196))
                        {
                            recipient = recipients[ConstantTable.GetInt(12200)];
                        }

                        if (recipient != null)
                        {
                            if (!string.IsNullOrEmpty(recipient.Address))
                            {
                                message.FromEmailAddress = recipient.Address;
                                message.FromName = recipient.Name;
                            }
                            else
                            {
                                message.FromEmailAddress = mailItem.To;
                            }
                        }
                        else
                        {
                            message.FromEmailAddress = mailItem.To;
                        }
                    }
                }

                if (mailItem.IsNewMail())
                {
                    message.Culture =
                        ApplicationManager.Current.CurrentCulture;
                }
                else
                {
                    message.Culture =
                        EmailAnalyzer.AnalyzeEmail(message);
                }

                return message;
            }
            finally
            {
                if (recipient != null)
                {
                    Marshal.ReleaseComObject(recipient);
                }

                if (recipients != null)
                {
                    Marshal.ReleaseComObject(recipients);
                }

                if (conversationItem != null)
                {
                    Marshal.ReleaseComObject(conversationItem);
                }

                if (nameSpace != null)
                {
                    Marshal.ReleaseComObject(nameSpace);
                }

                if (mailItem != null)
                {
                    Marshal.ReleaseComObject(mailItem);
                }
            }
        }

        private void InsertBody(string
            text)
        {
            MailItem mailItem = null;
            try
            {
                mailItem = MailItem;
                var format = EmailService.GetBodyFormat(mailItem);

                switch (format)
                {
                    case TextFormat.PlainText:
                        if (!EmailService.InsertTextToMailBody(
                            OutlookInspector, text))
                        {
                            text = text.Replace(StringTable.ReadString(12253),
                                string.Empty);
                            EmailService.InsertTextToMailBody(
                                mailItem, text);
                        }

                        break;
                    case TextFormat.Html:
                        text = HtmlTools.ConvertTextToHtml(text);

                        if (!text.Contains(StringTable.ReadString(76107)))
                        {
                            string style;
                            if (mailItem.IsNewMail())
                            {
                                style = OfficeHelper.GetOutlookComposeStyle();
                            }
                            else
                            {
                                style = OfficeHelper.GetOutlookReplyStyle();
                            }

                            if (!string.IsNullOrEmpty(style))
                            {
                                text = string.Format(StringTable.ReadString(19209),
                                    style, text);
                            }
                        }

                        if (!EmailService.InsertHtmlToMailBody(
                            OutlookInspector, text))
                        {
                            text = text.Replace(StringTable.ReadString(12253),
                                string.Empty);

                            EmailService.InsertTextToMailBody(
                                mailItem, HtmlTools.ConvertHtmlToText(text));
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            finally
            {
                if (mailItem != null)
                {
                    Marshal.ReleaseComObject(mailItem);
                }
            }
        }

        private void InsertClosingMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            var radMenuItem = sender as RadMenuItem;
            if (radMenuItem == null)
                return;

            GreetingForm greetingForm;
            if (radMenuItem == closingItemOne)
            {
                greetingForm = GreetingForm.Formal;
            }
            else if (radMenuItem == closingItemTwo)
            {
                greetingForm = GreetingForm.Informal;
            }
            else
            {
                return;
            }

            string text;
            using (var emailTemplateModel = BuildEmailTemplateModel(true))
            {
                text = GreetingHelper.GetClosingTemplate(
                    emailTemplateModel.CultureId.Name,
                    greetingForm,
                    emailTemplateModel.Gender,
                    emailTemplateModel.IsNameKnown,
                    true);

                text = TemplateService.RenderTemplate(
                    text,
                    emailTemplateModel, true).RenderedTemplate;
            }

            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            MailItem mailItem = null;
            try
            {
                mailItem = MailItem;
                var body = mailItem.Body;

                if (!string.IsNullOrEmpty(closingText) && !string.IsNullOrEmpty(body) &&
                    body.Contains(closingText))
                {
                    SetMailTemplateText(closingText, text);
                }
                else
                {
                    InsertBody(text);
                }
            }
            finally
            {
                if (mailItem != null)
                {
                    Marshal.ReleaseComObject(mailItem);
                }
            }

            closingText = text;

            UpdateContactRecord(null, greetingForm);
        }

        #endregion

        private void InsertSalutationMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            var radMenuItem = sender as RadMenuItem;
            if (radMenuItem == null) return;

            GreetingForm greetingForm;
            if (radMenuItem == salutationItemOne)
            {
                greetingForm = GreetingForm.Formal;
            }
            else if (radMenuItem == salutationItemTwo)
            {
                greetingForm = GreetingForm.Informal;
            }
            else
            {
                return;
            }

            string text;
            using (var emailTemplateModel = BuildEmailTemplateModel(true))
            {
                text = GreetingHelper.GetSalutationTemplate(
                    emailTemplateModel.CultureId.Name,
                    greetingForm,
                    emailTemplateModel.Gender,
                    emailTemplateModel.IsNameKnown,
                    true);

                text = TemplateService.RenderTemplate(
                    text,
                    emailTemplateModel, true).RenderedTemplate;
            }

            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            MailItem mailItem = null;
            try
            {
                mailItem = MailItem;
                var body = mailItem.Body;

                if (!string.IsNullOrEmpty(salutationText) && !string.IsNullOrEmpty(body) &&
                    body.Contains(salutationText))
                {
                    SetMailTemplateText(salutationText, text);
                }
                else
                {
                    InsertBody(text);
                }
            }
            finally
            {
                if (mailItem != null)
                {
                    Marshal.ReleaseComObject(mailItem);
                }
            }

            CurrentGreetingForm = greetingForm;
            salutationText = text;

            UpdateContactRecord(null, greetingForm);
        }
    }
}
