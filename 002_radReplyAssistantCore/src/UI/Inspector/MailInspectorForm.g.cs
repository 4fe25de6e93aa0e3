using Licensing;
using rad.ReplyAssistant.Core;
using rad.ReplyAssistant.Core.Database;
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
    public partial class MailInspectorForm : UserControlBase, IComponentConnector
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
            EmailTemplateModel template)
        {
            var closure = new GreetingMatchClosure();
            closure.TemplateId = templateId;
            closure.Template = template;

            using (var context = DependencyManager.Container.Resolve<IDatabaseContext>())
            {
                var variants = RatingScale.Invoke(context)
                    .Where(variant => variant.EmailTemplateId == templateId).ToList();

                var result = variants.FirstOrDefault(closure.MatchesGreetingForm) ??
                             variants.FirstOrDefault(closure.IsEmptyVariant) ??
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
                var message = MessageFactory.Invoke();

                mailItem = InstanceHolder06.Invoke(this);

                if (isInReadMode)
                {
                    AmberAnchor.Invoke(message, mailItem.Subject);
                    TundraToken.Invoke(message, mailItem.Body);
                    SlotHolder125.Invoke(message, mailItem.SenderEmailAddress);
                    SlotHolder056.Invoke(message, mailItem.SenderName);
                    FilterChain.Invoke(message, mailItem.ReceivedTime);
                }
                else
                {
                    recipients = mailItem.Recipients;

                    if (fromConversation &&
                        IconSheet.Invoke(InstanceHolder026.Invoke(this), mailItem.ConversationIndex))
                    {
                        var entryId = ConversationLookup.Invoke(InstanceHolder026.Invoke(this),
                            mailItem.ConversationIndex);

                        nameSpace = SlotHolder128.Invoke(this).Application.GetNamespace(StringTable.ReadString(76098));

                        conversationItem = nameSpace.GetItemFromID(entryId, Type.Missing) as MailItem;

                        if (conversationItem != null)
                        {
                            AmberAnchor.Invoke(message, conversationItem.Subject);
                            TundraToken.Invoke(message, conversationItem.Body);
                            SlotHolder125.Invoke(message, conversationItem.SenderEmailAddress);
                            SlotHolder056.Invoke(message, conversationItem.SenderName);
                            FilterChain.Invoke(message, conversationItem.ReceivedTime);
                        }
                        else
                        {
                            AmberAnchor.Invoke(message, mailItem.Subject);
                            TundraToken.Invoke(message, mailItem.Body);
                            if (recipients.Count > ConstantTable.GetInt(12188))
                            {
                                recipient = recipients[ConstantTable.GetInt(12192)];
                            }

                            if (recipient != null)
                            {
                                if (!StringChecks.ToBool(recipient.Address))
                                {
                                    SlotHolder125.Invoke(message, recipient.Address);
                                    SlotHolder056.Invoke(message, recipient.Name);
                                }
                                else
                                {
                                    SlotHolder125.Invoke(message, mailItem.To);
                                }
                            }
                            else
                            {
                                SlotHolder125.Invoke(message, mailItem.To);
                            }
                        }
                    }
                    else
                    {
                        AmberAnchor.Invoke(message, mailItem.Subject);
                        TundraToken.Invoke(message, mailItem.Body);

                        if (recipients.Count > ConstantTable.GetInt(12196))
                        {
                            recipient = recipients[ConstantTable.GetInt(12200)];
                        }

                        if (recipient != null)
                        {
                            if (!StringChecks.ToBool(recipient.Address))
                            {
                                SlotHolder125.Invoke(message, recipient.Address);
                                SlotHolder056.Invoke(message, recipient.Name);
                            }
                            else
                            {
                                SlotHolder125.Invoke(message, mailItem.To);
                            }
                        }
                        else
                        {
                            SlotHolder125.Invoke(message, mailItem.To);
                        }
                    }
                }

                if (InstanceHolder37.Invoke(mailItem))
                {
                    SingletonSlot15.Invoke(message,
                        SingletonSlot24.Invoke(DefaultContext.Invoke()));
                }
                else
                {
                    SingletonSlot15.Invoke(message,
                        MessageAnalyzer.Invoke(OutlineTree.Invoke(this), message));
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
                mailItem = InstanceHolder06.Invoke(this);
                var format = InstanceHolder058.Invoke(HelperAccessor.Invoke(this), mailItem);

                switch (format)
                {
                    case TextFormat.PlainText:
                        if (!PlainTextInserter.Invoke(
                            HelperAccessor.Invoke(this),
                            SlotHolder128.Invoke(this), text))
                        {
                            text = text.Replace(StringTable.ReadString(12253),
                                string.Empty);
                            BodyWriter.Invoke(
                                HelperAccessor.Invoke(this),
                                mailItem, text);
                        }

                        break;
                    case TextFormat.Html:
                        text = HtmlConverter.Invoke(text);

                        if (!text.Contains(StringTable.ReadString(76107)))
                        {
                            string style;
                            if (InstanceHolder37.Invoke(mailItem))
                            {
                                style = StaticHolder088.Invoke(
                                    StyleAccessor.Invoke(this));
                            }
                            else
                            {
                                style = InstanceHolder061.Invoke(
                                    StyleAccessor.Invoke(this));
                            }

                            if (!string.IsNullOrEmpty(style))
                            {
                                text = string.Format(StringTable.ReadString(19209),
                                    style, text);
                            }
                        }

                        if (!StaticHolder012.Invoke(
                            HelperAccessor.Invoke(this),
                            SlotHolder128.Invoke(this), text))
                        {
                            text = text.Replace(StringTable.ReadString(12253),
                                string.Empty);

                            BodyWriter.Invoke(
                                HelperAccessor.Invoke(this),
                                mailItem, SlotHolder009.Invoke(text));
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
                text = CommandPalette.Invoke(
                    TemplateServiceAccessor.Invoke(this),
                    TreeView.Invoke(emailTemplateModel).Name,
                    greetingForm,
                    StaticHolder104.Invoke(emailTemplateModel),
                    ModelAccessor.Invoke(emailTemplateModel),
                    true);

                text = TextPostProcessor.Invoke(TemplateRenderer.Invoke(
                    StaticHolder011.Invoke(this), text,
                    emailTemplateModel, true));
            }

            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            MailItem mailItem = null;
            try
            {
                mailItem = InstanceHolder06.Invoke(this);
                var body = BodyReader.Invoke(
                    HelperAccessor.Invoke(this), mailItem);

                if (!string.IsNullOrEmpty(firstText) && !StringChecks.ToBool(body) &&
                    TaskScheduler.Invoke(body, firstText))
                {
                    SetMailTemplateText(firstText, text);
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

            firstText = text;

            UpdateContactRecord(null, greetingForm);
        }

        #endregion

        private void InsertSalutationMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            var radMenuItem = sender as RadMenuItem;
            if (radMenuItem == null) return;

            GreetingForm greetingForm;
            if (radMenuItem == firstTemplateMenuItem)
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
                text = DropZone.Invoke(
                    TemplateServiceAccessor.Invoke(this),
                    TreeView.Invoke(emailTemplateModel).Name,
                    greetingForm,
                    StaticHolder104.Invoke(emailTemplateModel),
                    ModelAccessor.Invoke(emailTemplateModel),
                    true);

                text = TextPostProcessor.Invoke(TemplateRenderer.Invoke(
                    StaticHolder011.Invoke(this), text,
                    emailTemplateModel, true));
            }

            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            MailItem mailItem = null;
            try
            {
                mailItem = InstanceHolder06.Invoke(this);
                var body = BodyReader.Invoke(
                    HelperAccessor.Invoke(this), mailItem);

                if (!string.IsNullOrEmpty(bodyTemplate) && !StringChecks.ToBool(body) &&
                    TaskScheduler.Invoke(body, bodyTemplate))
                {
                    SetMailTemplateText(bodyTemplate, text);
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

            InstanceHolder094.Invoke(this, greetingForm);
            bodyTemplate = text;

            UpdateContactRecord(null, greetingForm);
        }
    }
}
