using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using rad.ReplyAssistant.Core.UI.Components;
using rad.ReplyAssistant.Core.Templating;
using rad.ReplyAssistant.Core.Extensions;
using Microsoft.Office.Interop.Outlook;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Localization;
using AddinExpress.OL;
using Telerik.Windows;
using Telerik.Windows.Controls;


namespace rad.ReplyAssistant.Core.UI.Inspector
{
#if NLOG
    using NLog;
#endif

    /// <summary>
    /// Interaction logic for MailInspectorForm.xaml
    /// </summary>
    public partial class MailInspectorForm : UserControlBase
    {
        #region non-public methods

        private void UpdateGreetingTooltip()
        {
            switch (greetingForm)
            {
                case GreetingForm.Unknown:
                case GreetingForm.Formal:
                    GreetingButton.Icon = formalIcon;
                    var toolTip = new LocString();
                    toolTip.DefaultValue = "SwitchSalutationMenu_Formal";
                    toolTip.Key = "SwitchSalutationMenu_Formal";
                    GreetingButton.ToolTip = toolTip;
                    break;
                case GreetingForm.Informal:
                    GreetingButton.Icon = informalIcon;
                    var toolTip2 = new LocString();
                    toolTip2.DefaultValue = "SwitchSalutationMenu_Informal";
                    toolTip2.Key = "SwitchSalutationMenu_Informal";
                    GreetingButton.ToolTip = toolTip2;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void InsertGreeting()
        {
            var mailItem = MailItem;
            var isNewMail = mailItem.IsNewMail();

            if (isNewMail)
            {
                Recipients recipients = null;
                try
                {
                    recipients = mailItem.Recipients;
                    if (recipients.Count == 0)
                    {
                        CurrentGreetingForm = GreetingForm.Informal;
                        return;
                    }
                }
                finally
                {
                    if (recipients != null)
                    {
                        Marshal.ReleaseComObject(recipients);
                    }
                }
            }

            var message = BuildMailMessage(true);
            message.Culture = culture;

            var templateModel = EmailService.CreateEmailTemplateModel(message, true, !isNewMail, null);

            var form = Email.GreetingHelper.GetBasicGreetingForm(templateModel.GreetingForm);
            CurrentGreetingForm = form != GreetingForm.Unknown ? form : GreetingForm.Informal;
        }

        private void HelpButton_OnClick(object sender, RoutedEventArgs e)
        {
            HelpManager.ShowHelp("https://docs.example/ReplyAssistant/README.md#implemented-email-templates");
        }

        private void SalutationMenu_OnOpening(object sender, RadRoutedEventArgs e)
        {
            RefreshTemplatePreviews();
        }

        private void MinimizeButton_OnClick(object sender, RoutedEventArgs e)
        {
            Form.RegionState = ADXRegionState.xrsCollapsed;
        }

        private void ShowTopTemplatesMenuItem_OnChecked(object sender, RoutedEventArgs e)
        {
            SettingsService.SetSettingValue("ShowTopTemplates", true);
        }

        private void ShowTopTemplatesMenuItem_OnUnchecked(object sender, RoutedEventArgs e)
        {
            SettingsService.SetSettingValue("ShowTopTemplates", false);
        }

        #endregion
    }
}
