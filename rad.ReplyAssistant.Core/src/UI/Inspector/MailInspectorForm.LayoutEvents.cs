using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using NLog;
using Licensing;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Templating;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.UI.Templating;
using Unity;
using rad.ReplyAssistant.Core.UI.Components;
using AddinExpress.MSO;
using AddinExpress.OL;
using Microsoft.Office.Interop.Outlook;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RichTextBoxUI;
using Clipboard = System.Windows.Clipboard;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using ComboBox = System.Windows.Controls.ComboBox;
using Control = System.Windows.Controls.Control;
using DataFormats = System.Windows.DataFormats;
using DragDropEffects = System.Windows.DragDropEffects;
using RadWindow = Telerik.Windows.Controls.RadWindow;
using Rectangle = System.Drawing.Rectangle;

namespace rad.ReplyAssistant.Core.UI.Inspector
{
	/// <summary>
	/// Form class for the interface including data handling. Is linked to Outlooks ADXInspector.
	/// </summary>
	public partial class MailInspectorForm : UserControlBase
	{
		/// <summary>
		/// Attaches the event handlers of the layout's menus and menu items.
		/// </summary>
		private void AttachLayoutEvents()
		{
			// Each call adds another subscription to every event below, so this must run only once
			// per form or each handler fires repeatedly.
			salutationsContextMenu.Opening += SalutationMenu_OnOpening;
			editSalutationMenuItem.Click += EditGreetingMenuItem_OnClick;
			// Both salutation items share one handler, so that handler has to tell them apart by
			// its sender.
			salutationItemOne.Click += InsertSalutationMenuItem_OnClick;
			salutationItemTwo.Click += InsertSalutationMenuItem_OnClick;
			closingItemOne.Click += InsertClosingMenuItem_OnClick;
			closingItemTwo.Click += InsertClosingMenuItem_OnClick;

			// OfType skips separators and other non-RadMenuItem entries, and items added to
			// LanguageMenu later get no handler.
			foreach (RadMenuItem languageItem in LanguageMenu.Items.OfType<RadMenuItem>())
			{
				languageItem.Click += LanguageMenuItem_OnClick;
			}

			// Top and bottom share the same Checked and Unchecked handlers, which must read the
			// sender to know which location changed.
			FormLocationTopMenuItem.Checked += FormLocationMenuItem_OnCheckedChanged;
			FormLocationTopMenuItem.Unchecked += FormLocationMenuItem_OnUncheckedChanged;
			FormLocationBottomMenuItem.Checked += FormLocationMenuItem_OnCheckedChanged;
			FormLocationBottomMenuItem.Unchecked += FormLocationMenuItem_OnUncheckedChanged;
			editTemplateMenuItem.Click += OpenSettingsMenuItem_OnClick;
			showTopTemplatesMenuItem.Checked += ShowTopTemplatesMenuItem_OnChecked;
			showTopTemplatesMenuItem.Unchecked += ShowTopTemplatesMenuItem_OnUnchecked;
		}

		/// <summary>
		/// Lets the user edit the contact of the mail's counterpart (the first recipient, or the
		/// sender in read mode): its salutation, names and greeting form. A saved form becomes the
		/// pane's.
		/// </summary>
		private void EditGreetingMenuItem_OnClick(object sender, RadRoutedEventArgs e)
		{
			EditContactInfoWindow window = DependencyManager.Container.Resolve<EditContactInfoWindow>();
			window.EmailAddress = BuildMailMessage().FromEmailAddress;
			window.Culture = culture;
			window.SuggestedGreetingForm = greetingForm;
			if (window.ShowDialog() == true)
			{
				SetGreetingForm(window.ContactInfo.GreetingFormAsEnum);
			}
		}

		private static bool IsMailFormItem(ADXOlFormsCollectionItem item)
		{
			// The string comparison is ordinal and case-sensitive.
			return item.FormClassName == StringTable.ReadString(99194);
		}

		private static bool MatchesPrimaryTemplate(EmailTemplateVariant variant)
		{
			// LocalizationManager.Current is read on every call, so the result follows the current value
			// rather than a cached one.
			return variant.Language == LocalizationManager.Current.CurrentCulture.Name;
		}

		private static bool MatchesAlternateTemplate(EmailTemplateVariant variant)
		{
			return variant.Language == LocalizationManager.Current.FallbackCulture.Name;
		}

		private static bool IsReplyFormCollectionItem(ADXOlFormsCollectionItem item)
		{
			return item.FormClassName == StringTable.ReadString(99194);
		}
	}
}
