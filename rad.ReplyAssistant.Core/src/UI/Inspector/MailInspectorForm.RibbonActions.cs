/*
 * Adds ribbon actions to an Outlook mail inspector: inserting localized text blocks and extraction
 * placeholders into the message, saving the receiver as a contact, and opening a bulk-send window.
 * Every ribbon handler first checks IsActiveInspector, so it does nothing unless this form's
 * inspector is the one Outlook reports as active. Most text goes through InsertText. InsertText
 * pastes through the clipboard when the foreground window belongs to the matching Outlook
 * executable and version, and otherwise writes through EmailService.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using AddinExpress.MSO;
using Licensing;
using Microsoft.Office.Interop.Outlook;
using Unity;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Email;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Templating;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.UI.BulkSendMail;
using rad.ReplyAssistant.Core.UI.Components;

using MailItem = Microsoft.Office.Interop.Outlook.MailItem;

namespace rad.ReplyAssistant.Core.UI.Inspector
{
    /// <summary>
    /// MailInspecorForm.xaml 的交互逻辑
    /// </summary>
    public partial class MailInspectorForm
    {
        /// <summary>
        /// Unity injects this through property injection. PasteText uses it without a null check,
        /// so the form must be built through the container before any paste happens.
        /// </summary>
        [Dependency]
        public ClipboardHelper ClipboardHelper
        {
            get { return clipboardHelper; }
            set { clipboardHelper = value; }
        }

        /// <summary>
        /// Rebuilds the dynamic menu each time it opens, after clearing it, so buttons don't pile
        /// up. The loop's start, end and step come from ConstantTable. Each value becomes both the
        /// localized caption argument and the EmailExtractionType that the button inserts.
        /// </summary>
        private void MailInspectorInsertAdditionalFieldMenuOnOnCreate(object sender, ADXRibbonCreateMenuEventArgs adxRibbonCreateMenuEventArgs)
        {
            int i = 0;
            ADXRibbonButton button = null;
            LocString insertAdditionalFieldkey = null;
            if (!IsActiveInspector())
                return;
            adxRibbonCreateMenuEventArgs.Clear();
            for ( i = ConstantTable.GetInt(12764); i <= ConstantTable.GetInt(12776); i = i + ConstantTable.GetInt(12772) )
            {
                // The handler must capture this per-iteration copy. The loop variable i is
                // declared outside the loop and is shared, so capturing it would make every button
                // insert the value i holds after the loop ends.
                var fieldType = i;

                button = new ADXRibbonButton
                {
                    Id = "myButton" + Guid.NewGuid().ToString().Replace("-", ""),
                };

                insertAdditionalFieldkey = new LocString();
                insertAdditionalFieldkey.SetKey("InspectorInsertAdditinalField");
                insertAdditionalFieldkey.SetComment("The description of the InsterAdditinalFiledMenu:");
                button.Caption = insertAdditionalFieldkey.LocalizedString(i.ToString());
                button.ImageList = ImageList;
                button.Image = ConstantTable.GetInt(12768);
                button.OnClick += delegate
                {
                    // Turns the chosen extraction type into its placeholder text, then inserts it
                    // like any other text.
                    string insertField = EmailExtraction.EnumToFormatString((EmailExtractionType)fieldType);
                    InsertText(insertField);
                };
                adxRibbonCreateMenuEventArgs.AddControl(button);
            }
        }

        /// <summary>
        /// Stores the mail's receiver as a new contact, unless there is no receiver address or the
        /// model already knows the contact.
        /// </summary>
        private void SaveSenderContact()
        {
            using (EmailTemplateModel model = BuildEmailTemplateModel(ConstantTable.GetInt(12780) != 0))
            {
                if (string.IsNullOrEmpty(model.MailReceiverAddress))
                    return;
                if (model.IsContactKnown)
                    return;

                using (IDatabaseContext context = DependencyManager.Container.Resolve<IDatabaseContext>())
                using (IDatabaseTransaction transaction = context.BeginTransaction(ConstantTable.GetInt(12784) != 0))
                {
                    // The address is lowercased both for the lookup and for the stored row. Two
                    // addresses that differ only in case therefore resolve to one contact.
                    string emailAddress = model.MailReceiverAddress.ToLower();
                    ContactInfo contact = context.ContactInfos.FirstOrDefault(c => c.EmailAddress == emailAddress);
                    if (contact == null)
                    {
                        contact = new ContactInfo();
                        contact.EmailAddress = emailAddress;
                        contact.GreetingFormAsEnum = model.GreetingForm;
                        // An unset greeting form falls back to Formal, so a new contact never
                        // keeps the enum's default value.
                        if (contact.GreetingFormAsEnum == default(GreetingForm))
                            contact.GreetingFormAsEnum = GreetingForm.Formal;
                        contact.Language = culture.Name;
                        contact.Firstname = model.Firstname;
                        contact.Lastname = model.Lastname;
                        contact.GenderAsEnum = model.Gender;
                        context.ContactInfos.InsertOnSubmit(contact);
                        context.SubmitChanges();
                        // The commit happens only on the insert path. When a matching contact
                        // already exists, the transaction is disposed without a commit.
                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Inserts the localized greeting text. The key and its comment come from StringTable.
        /// </summary>
        private void InsertGreeting(object sender, IRibbonControl e, bool pressed)
        {
            if (!IsActiveInspector())
                return;
            LocString locString = new LocString();
            locString.SetKey(StringTable.ReadString(97529));
            locString.SetComment(StringTable.ReadString(97560));
            InsertText(locString.LocalizedString());
        }

        /// <summary>
        /// The item is saved before anything else, so its subject and content are up to date for
        /// the check below and for the bulk-send window.
        /// </summary>
        private void OpenBulkSendMail(object sender, IRibbonControl e, bool pressed)
        {
            if (!IsActiveInspector())
                return;
            var mailItem = MailItem;
            mailItem.Save();
            if (string.IsNullOrEmpty(mailItem.Subject))
            {
                LocString messageLocString = new LocString();
                messageLocString.SetKey(StringTable.ReadString(97591));
                messageLocString.SetComment(StringTable.ReadString(97791));
                string message = messageLocString.LocalizedString();
                LocString captionLocString = new LocString();
                captionLocString.SetKey(StringTable.ReadString(97955));
                captionLocString.SetComment(StringTable.ReadString(97982));
                // Only an explicit Yes continues, because the dialog's default button is No. Any
                // other answer releases the COM item and aborts.
                if (System.Windows.MessageBox.Show(message, captionLocString.LocalizedString(), MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) != MessageBoxResult.Yes)
                {
                    if (mailItem != null)
                        Marshal.ReleaseComObject(mailItem);
                    return;
                }
            }
            // The window receives the live MailItem and runs modally, so this handler returns only
            // after the window closes.
            var bulkSendMailWindow = new BulkSendMailWindow();
            bulkSendMailWindow.MailItem = mailItem;
            bulkSendMailWindow.ShowDialog();
        }

        private void InsertSignature(object sender, IRibbonControl e, bool pressed)
        {
            if ( !IsActiveInspector() )
            {
                return;
            }
            LocString locString = new LocString();
            locString.SetKey(StringTable.ReadString(19181));
            locString.SetComment(StringTable.ReadString(19192));
            // Unlike the greeting handlers, this always writes through EmailService and never
            // pastes, whatever window is in the foreground.
            EmailService.InsertTextToMailBody(OutlookInspector, locString.LocalizedString());
        }

        private void InsertClosing(object sender, IRibbonControl e, bool pressed)
        {
            if (!IsActiveInspector())
                return;
            LocString locString = new LocString();
            locString.SetKey(StringTable.ReadString(19143));
            locString.SetComment(StringTable.ReadString(19158));
            // This also writes directly through EmailService, bypassing InsertText.
            EmailService.InsertTextToMailBody(OutlookInspector, locString.LocalizedString());
        }

        private void InsertSalutation(object sender, IRibbonControl e, bool pressed)
        {
            if (!IsActiveInspector())
                return;
            LocString locString = new LocString();
            locString.SetKey(StringTable.ReadString(98009));
            locString.SetComment(StringTable.ReadString(98024));
            InsertText(locString.LocalizedString());
        }

        private void InsertSignOff(object sender, IRibbonControl e, bool pressed)
        {
            if (!IsActiveInspector())
                return;
            LocString locString = new LocString();
            locString.SetKey(StringTable.ReadString(98047));
            locString.SetComment(StringTable.ReadString(98070));
            InsertText(locString.LocalizedString());
        }

        private void InsertIntroduction(object sender, IRibbonControl e, bool pressed)
        {
            if (!IsActiveInspector())
                return;
            LocString locString = new LocString();
            locString.SetKey(StringTable.ReadString(98093));
            locString.SetComment(StringTable.ReadString(98114));
            InsertText(locString.LocalizedString());
        }

        /// <summary>
        /// Pasting is used only when IsOutlookEditorActive confirms the foreground window. Any
        /// other case, including an exception during detection, uses EmailService.
        /// </summary>
        private void InsertText(string text)
        {
            if ( IsOutlookEditorActive() ) PasteText(text);
            else this.EmailService.InsertTextToMailBody(OutlookInspector, text);
        }

        /// <summary>
        /// The order matters here. SendWait blocks until the Ctrl+V keystroke is processed, and the
        /// user's clipboard is restored only after that, so the paste reads the inserted text
        /// rather than the restored contents.
        /// </summary>
        private void PasteText(string text)
        {
            ClipboardHelper.SaveClipboardData();
            ClipboardHelper.CopyTextToClipboard(text);
            SendKeys.SendWait("^v");
            ClipboardHelper.RestoreClipboardData();
        }

        /// <summary>
        /// Checks the module behind the foreground window. Path.GetFileName reduces a full path
        /// such as C:\Office\OUTLOOK.EXE to OUTLOOK.EXE, which matches outlook.exe because the
        /// comparison ignores case. The major version must also equal a value from ConstantTable.
        /// </summary>
        private bool IsOutlookEditorActive()
        {
            IntPtr handle;
            StringBuilder moduleFileName;
            string name;
            int version;
            try
            {
                handle = WinAPI.GetForegroundWindow();
                // The buffer capacity for the module path comes from ConstantTable.
                moduleFileName = new StringBuilder(ConstantTable.GetInt(12820));
                WinAPI.GetWindowModuleFileName( handle, moduleFileName, moduleFileName.Capacity );
                name = moduleFileName.ToString();
                version = GetAppVersion(handle);
                return string.Equals(System.IO.Path.GetFileName(name), "outlook.exe", StringComparison.OrdinalIgnoreCase) && version == ConstantTable.GetInt(12824);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The major file version of the program that created the window, 0 when its module isn't
        /// found.
        /// </summary>
        private static int GetAppVersion(IntPtr handle)
        {
            StringBuilder module = new StringBuilder(260);
            // A zero return means no path was written, so the method returns 0 instead of asking
            // FileVersionInfo about an empty path.
            if (WinAPI.GetWindowModuleFileName(handle, module, module.Capacity) == 0)
                return 0;
            return System.Diagnostics.FileVersionInfo.GetVersionInfo(module.ToString()).FileMajorPart;
        }

        private bool IsActiveInspector()
        {
            Microsoft.Office.Interop.Outlook.Application application = null;
            Microsoft.Office.Interop.Outlook.Inspector activeInspector = null;

            try
            {
                application = OutlookInspector.Application;
                activeInspector = application.ActiveInspector();

                // This compares the two COM references with ==. When no inspector is open,
                // ActiveInspector returns null and the method returns false.
                return activeInspector == OutlookInspector;
            }
            finally
            {
                if ( activeInspector != null )
                    Marshal.ReleaseComObject(activeInspector);

                if ( application != null )
                    Marshal.ReleaseComObject(application);
            }
        }
    }
}
