/*
 * Keeps template-driven text in the open Outlook mail in step with a template model built from
 * that mail, and sets up the inspector pane around it. The salutation and closing refresh methods
 * look for the text inserted last, render a fresh version and swap it in through
 * SetMailTemplateText. They then remember the new text as the marker for the next refresh.
 * ApplyEmailTemplate renders a whole template variant, sets subject and recipients, inserts the
 * body and records the template's use. Every method that reads the MailItem property releases that
 * COM object with Marshal.ReleaseComObject in a finally block, even when a step throws.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using AddinExpress.OL;
using Microsoft.Office.Interop.Outlook;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Logging;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.UI.Components;
using rad.ReplyAssistant.Core.Templating;
using Telerik.Windows.Controls;
using NLog;
using Unity;

namespace rad.ReplyAssistant.Core.UI.Inspector
{
    public partial class MailInspectorForm : UserControlBase
    {
        private void RefreshClosingText()
        {
            // A null closingText means no closing is tracked, so the method returns before any COM
            // object is taken and nothing needs releasing.
            if (closingText == null) return;

            MailItem mail = null;

            try
            {
                mail = MailItem;
                string mailText = mail.Body;

                // An empty closingText gets past the null check above but does nothing here; the
                // mail is still released in the finally block.
                if (!String.IsNullOrEmpty(closingText))
                {
                    // If the user edited or deleted the closing in the body, Contains fails,
                    // nothing is replaced and closingText keeps its old value.
                    if (!String.IsNullOrWhiteSpace(mailText) && mailText.Contains(closingText))
                    {
                        string replacedContent;
                        // The model is disposed at the end of the using block, so its CultureId is
                        // copied to DetectedLanguage before that happens.
                        using (var templateModel = BuildEmailTemplateModel(true))
                        {
                            replacedContent = EmailService.GetClosingText(templateModel);
                            DetectedLanguage = templateModel.CultureId;
                        }
                        
                        // An empty render leaves both the mail body and the remembered marker as
                        // they were.
                        if (!string.IsNullOrEmpty(replacedContent))
                        {
                            // closingText then holds the rendered text, so the next call looks for
                            // that text in the mail instead of the old marker.
                            this.SetMailTemplateText(closingText, replacedContent);
                            closingText = replacedContent;
                        }
                    }
                }
            }
            finally
            {
                // Released only if the MailItem getter succeeded; a failure on Body still reaches
                // this line.
                if (mail != null) Marshal.ReleaseComObject(mail);
            }
        }

        private void RefreshSalutationText()
        {
            if (logger.IsTraceEnabled) logger.Trace("LoadBodyTemplate: _bodyTemplateName={0}", salutationText);

            // Null returns early, before the mail is read; an empty string instead falls through
            // to the else branch and logs there.
            if (salutationText == null)
            {
                if (logger.IsTraceEnabled) logger.Trace("LoadBodyTemplate: _bodyTemplateName==null", new object[0]);
                return;
            }

            MailItem mail = null;

            try
            {
                mail = MailItem;
                string mailText = mail.Body;

                // All three checks must pass. For example, with salutationText "Dear Ms Smith,"
                // and a body still holding that line, a fresh salutation is rendered; an empty
                // body or an edited greeting goes to the else branch.
                if (!String.IsNullOrEmpty(salutationText) && !String.IsNullOrWhiteSpace(mailText) && mailText.Contains(salutationText))
                {
                    string replacedContent;
                    using (var templateModel = BuildEmailTemplateModel(true))
                    {
                        replacedContent = EmailService.GetSalutationText(templateModel);
                        DetectedLanguage = templateModel.CultureId;
                    }

                    if (logger.IsTraceEnabled)
                    {
                        logger.Trace("LoadBodyTemplate: replacedContent={0}", replacedContent);
                    }

                    if (!String.IsNullOrEmpty(replacedContent))
                    {
                        if (logger.IsTraceEnabled)
                        {
                            logger.Trace("LoadBodyTemplate: about to call ReplaceMailBodyTemplateName");
                        }
                        // The marker is updated only after the replacement call returns, so the
                        // next refresh searches for the text now in the body.
                        this.SetMailTemplateText(salutationText, replacedContent);
                        salutationText = replacedContent;
                    }
                }
                else
                {
                    if (logger.IsTraceEnabled)
                    {
                        logger.Trace("LoadBodyTemplate: rawContent not given: _bodyTemplateName={0}", salutationText);
                    }
                }
            }
            finally
            {
                if (mail != null) Marshal.ReleaseComObject(mail);
            }
        }

        private void SetMailTemplateText(string oldText, string newText)
        {
            // The inspector-based replacement is tried first; only when it returns false is the
            // MailItem fetched for the second overload. That second call's result is ignored.
            if (EmailService.ReplaceTextInMailBody(OutlookInspector, oldText, newText)) return;

            MailItem mail = null;

            try
            {
                mail = MailItem;
                EmailService.ReplaceTextInMailBody(mail, oldText, newText);
            }
            finally
            {
                if (mail != null) Marshal.ReleaseComObject(mail);
            }
        }

        /// <summary>
        /// Renders the variant of the template that fits the mail's language and greeting form and
        /// inserts its text like a salutation; a subject or recipients the template gives replace
        /// the mail's own.
        /// </summary>
        private void ApplyEmailTemplate(long templateId)
        {
            RenderedEmailTemplate renderedTemplate;
            // The model decides which variant GetTemplateVariant picks, and it is rendered as
            // plain text with the form's culture field.
            using (var templateModel = BuildEmailTemplateModel(true))
            {
                renderedTemplate = TemplateService.RenderEmailTemplate(GetTemplateVariant(templateId, templateModel), templateModel, Database.TextFormat.PlainText, culture);
            }

            // A canceled render leaves the mail untouched and skips the usage update at the end.
            if (renderedTemplate.IsCanceled) return;

            MailItem mail = null;

            try
            {
                mail = MailItem;
                // An empty rendered Subject or To keeps the mail's current value instead of
                // clearing it.
                if (!string.IsNullOrEmpty(renderedTemplate.Subject)) mail.Subject = renderedTemplate.Subject;
                if (!string.IsNullOrEmpty(renderedTemplate.To)) mail.To = renderedTemplate.To;
            }
            finally
            {
                if (mail != null) Marshal.ReleaseComObject(mail);
            }

            // The body is inserted after the mail object has been released; InsertBody gets only
            // the rendered string.
            if (!string.IsNullOrEmpty(renderedTemplate.Body)) InsertBody(renderedTemplate.Body);

            // Usage is counted for each non-canceled application, even if the template had no
            // body, subject or recipients.
            using (var context = Tools.DependencyManager.Container.Resolve<Database.IDatabaseContext>()) context.UpdateTemplateUsage(templateId);
        }

        #region Event handler

        private void TemplatesTreeView_OnTemplateDoubleClicked(object sender, TemplateEventArgs e)
        {
            // In read mode a double-click is ignored, so a template is never applied to a mail
            // being read.
            if (isInReadMode) return;

            ApplyEmailTemplate(e.TemplateId);
        }

        #endregion

        private void RefreshTemplatePreviews()
        {
            using (var templateModel = BuildEmailTemplateModel(true))
            {
                // Four lookups share the model's culture name, gender and IsNameKnown flag and
                // differ only in kind (salutation or closing) and form (formal or informal).
                string firstGreeting = GreetingHelper.GetSalutationTemplate(templateModel.CultureId.Name, GreetingForm.Formal, templateModel.Gender, templateModel.IsNameKnown, false);
                string secondGreeting = GreetingHelper.GetSalutationTemplate(templateModel.CultureId.Name, GreetingForm.Informal, templateModel.Gender, templateModel.IsNameKnown, false);
                string firstClosing = GreetingHelper.GetClosingTemplate(templateModel.CultureId.Name, GreetingForm.Formal, templateModel.Gender, templateModel.IsNameKnown, false);
                string secondClosing = GreetingHelper.GetClosingTemplate(templateModel.CultureId.Name, GreetingForm.Informal, templateModel.Gender, templateModel.IsNameKnown, false);

                // Rendering against the same model as the lookups lets the previews show the
                // recipient's actual data rather than raw template text.
                firstGreeting = TemplateService.RenderTemplate(firstGreeting, templateModel, false).RenderedTemplate;
                secondGreeting = TemplateService.RenderTemplate(secondGreeting, templateModel, false).RenderedTemplate;
                firstClosing = TemplateService.RenderTemplate(firstClosing, templateModel, false).RenderedTemplate;
                secondClosing = TemplateService.RenderTemplate(secondClosing, templateModel, false).RenderedTemplate;

                // The header is the rendered text with Environment.NewLine removed and passed
                // through Truncate(50, ""); the tooltip keeps the full single-line text.
                salutationItemOne.Header = firstGreeting.Replace(Environment.NewLine, "").Truncate(50, "");
                salutationItemOne.ToolTip = firstGreeting.Replace(Environment.NewLine, "");
                salutationItemTwo.Header = secondGreeting.Replace(Environment.NewLine, "").Truncate(50, "");
                salutationItemTwo.ToolTip = secondGreeting.Replace(Environment.NewLine, "");
                closingItemOne.Header = firstClosing.Replace(Environment.NewLine, "").Truncate(50, "");
                closingItemOne.ToolTip = firstClosing.Replace(Environment.NewLine, "");
                closingItemTwo.Header = secondClosing.Replace(Environment.NewLine, "").Truncate(50, "");
                closingItemTwo.ToolTip = secondClosing.Replace(Environment.NewLine, "");
            }
        }

        /// <summary>
        /// Shows or hides the compose-only controls by isInReadMode, loads the stored notes and
        /// syncs the layout menu checks and icon with the reply form item.
        /// </summary>
        private void UpdateInspectorControls()
        {
            MailItem mail = null;
            Recipients recipients = null;
            Recipient firstRecipient = null;

            try
            {
                mail = MailItem;
                recipients = mail.Recipients;

                if (!isInReadMode)
                {
                    // Editing the salutation needs at least one recipient, because it depends on
                    // who the mail is addressed to.
                    editSalutationMenuItem.IsEnabled = recipients.Count > 0;
                    forwardButton.Visibility = System.Windows.Visibility.Visible;
                    GreetingButton.Visibility = System.Windows.Visibility.Visible;
                    LanguageButton.Visibility = System.Windows.Visibility.Visible;
                    bodyTab.Visibility = System.Windows.Visibility.Visible;
                    // The close button gets a right border only in compose mode and none in read
                    // mode.
                    closeButton.BorderThickness = new System.Windows.Thickness(0, 0, 1, 0);
                }
                else
                {
                    forwardButton.Visibility = System.Windows.Visibility.Collapsed;
                    GreetingButton.Visibility = System.Windows.Visibility.Collapsed;
                    LanguageButton.Visibility = System.Windows.Visibility.Collapsed;
                    bodyTab.Visibility = System.Windows.Visibility.Collapsed;
                    closeButton.BorderThickness = new System.Windows.Thickness(0, 0, 0, 0);
                }

                // The conversation box is enabled only when the mail has a ConversationIndex, the
                // key its note is saved under.
                ConversationTextBox.IsEnabled = !String.IsNullOrEmpty(mail.ConversationIndex);
                // A contact note needs an address to be keyed by, so the box stays disabled with
                // no recipients.
                contactNoteTextBox.IsEnabled = recipients.Count > 0;

                // The stored notes are shown under the keys Save writes them with: the conversation
                // id, and the lower-case address of the sender (read mode) or the first recipient.
                string conversationId = EmailService.GetConversationId(mail);
                // Outlook collections are 1-based, so index 1 is the first recipient; in read mode
                // no recipient is fetched at all.
                firstRecipient = !isInReadMode && recipients.Count > 0 ? recipients[1] : null;
                // The null-conditional operators give a null address when there is no sender or
                // recipient; the note query then simply matches on null.
                string address = (isInReadMode ? mail.SenderEmailAddress : firstRecipient?.Address)?.ToLower();
                using (var context = Tools.DependencyManager.Current.Resolve<Database.IDatabaseContext>())
                {
                    // FirstOrDefault leaves the box empty when no note exists for the key.
                    ConversationTextBox.Text = context.ConversationNotes.Where(x => x.ConversationId == conversationId).Select(x => x.Note).FirstOrDefault();
                    contactNoteTextBox.Text = context.ContactNotes.Where(x => x.ContactEmailAddress == address).Select(x => x.Note).FirstOrDefault();
                }

                // First throws if no forms-manager item passes IsReplyFormCollectionItem; the
                // finally block still releases the COM objects.
                var item = Form.FormsManager.Items.OfType<ADXOlFormsCollectionItem>().First(IsReplyFormCollectionItem);

                // isSyncingLocationChecks is true while the menu checks are set from the current layout and
                // setting, and false again afterwards, so the location handlers, which return
                // while it is set, can tell these changes from user clicks.
                isSyncingLocationChecks = true;
                FormLocationTopMenuItem.IsChecked = item.InspectorLayout == ADXOlInspectorLayout.TopSubpane;
                FormLocationBottomMenuItem.IsChecked = item.InspectorLayout == ADXOlInspectorLayout.BottomSubpane;
                showTopTemplatesMenuItem.IsChecked = SettingsService.GetSettingValue<bool>("ShowTopTemplates");
                isSyncingLocationChecks = false;

                // Only the top and bottom subpane layouts change the icon; any other layout leaves
                // the icon as it was.
                switch (item.InspectorLayout)
                {
                    case ADXOlInspectorLayout.TopSubpane:
                        layoutIcon.SetValue(IconButton.IconProperty, new BitmapImage(new Uri("/rad.ReplyAssistant.Core;component/Images/layout_leftright.png", UriKind.Relative)));
                        break;
                    case ADXOlInspectorLayout.BottomSubpane:
                        layoutIcon.SetValue(IconButton.IconProperty, new BitmapImage(new Uri("/rad.ReplyAssistant.Core;component/Images/layout_topbottom.png", UriKind.Relative)));
                        break;
                }
            }
            finally
            {
                // The first recipient came from Recipients and Recipients from mail, so they are
                // released in that order; the null checks cover a failure before any was obtained.
                if (firstRecipient != null) Marshal.ReleaseComObject(firstRecipient);
                // Released after the recipient taken from it and before the mail it came from.
                if (recipients != null) Marshal.ReleaseComObject(recipients);
                if (mail != null) Marshal.ReleaseComObject(mail);
            }

        }
    }
}
