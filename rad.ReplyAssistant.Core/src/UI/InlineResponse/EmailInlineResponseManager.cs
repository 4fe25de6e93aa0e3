/*
 * Runs the add-in's template and greeting menus for replies written inline in the Outlook
 * explorer's reading pane. OnInlineResponseOpened registers a state object for the active
 * explorer, keyed by its window handle, and OnInlineResponseClosed removes it. That state holds
 * the reply culture and the last inserted salutation and closing. The culture and greeting
 * properties reach it through the active explorer, so they work only after an open has been
 * registered. Menus are filled in their OnCreate handlers, and a chosen template or greeting is
 * rendered from a model of the current mail and written into the inline Word editor, or into the
 * mail item's body when that fails. COM objects fetched along the way are released in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using Unity;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Email;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Logging;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Templating;
using rad.ReplyAssistant.Core.Templating.Fields;
using rad.ReplyAssistant.Core.Tools;
using Application = Microsoft.Office.Interop.Outlook.Application;
using Attachment = Microsoft.Office.Interop.Outlook.Attachment;
using Exception = System.Exception;

namespace rad.ReplyAssistant.Core.UI.InlineResponse
{
	public partial class EmailInlineResponseManager
	{
		private static readonly Logger Logger = LogManager.GetLogger(typeof(EmailInlineResponseManager));
		/// <summary>
		/// One state per open inline response. CurrentState matches entries by explorer window
		/// handle and takes the first match.
		/// </summary>
		private readonly List<EmailInlineResponseState> _openExplorers = new List<EmailInlineResponseState>();
		/// <summary>
		/// Kept from Connect. The OnCreate handlers that fill these menus are attached only when
		/// the environment supports inline responses.
		/// </summary>
		private ADXRibbonMenu _insertTemplateMenu;
		private ADXRibbonMenu _greetingMenu;

		/// <summary>
		/// Unity fills these properties by property injection when the instance is built up through
		/// the container.
		/// </summary>
		[Dependency]
		public ActionQueue ActionQueue { get; set; }

		[Dependency]
		public EmailAnalyzer EmailAnalyzer { get; set; }

		[Dependency]
		public EmailService EmailService { get; set; }

		[Dependency]
		public ImageList ImageList { get; set; }

		[Dependency]
		public MailItemTracker MailItemTracker { get; set; }

		[Dependency]
		public OfficeHelper OfficeHelper { get; set; }

		[Dependency]
		public Application OutlookApplication { get; set; }

		[Dependency]
		public GreetingHelper GreetingHelper { get; set; }

		[Dependency]
		public ISettingsService SettingsService { get; set; }

		[Dependency]
		public TemplateService TemplateService { get; set; }

		/// <summary>
		/// Reply culture, stored per inline response. It drives variant choice, model culture and
		/// rendering, is set from the analysed message on open, and is changed by the language
		/// menu.
		/// </summary>
		private CultureInfo UICulture
		{
			get { return CurrentState().CurrentCulture; }
			set { CurrentState().CurrentCulture = value; }
		}

		/// <summary>
		/// Exact salutation text last written into the body, used later to find and replace it. It
		/// stays null until a salutation is inserted.
		/// </summary>
		private string GreetingName
		{
			get { return CurrentState().LastInsertedSalutation; }
			set { CurrentState().LastInsertedSalutation = value; }
		}

		/// <summary>
		/// Exact closing text last written into the body, from the Default or FullDefault buttons
		/// or from a template. It is searched for before any replacement.
		/// </summary>
		private string AppendedGreetingName
		{
			get { return CurrentState().LastInsertedClosing; }
			set { CurrentState().LastInsertedClosing = value; }
		}

		/// <summary>
		/// Both menus are stored in every case, but their OnCreate events and the keyboard shortcut
		/// are hooked only when inline responses exist, so otherwise nothing in this class reacts
		/// to them.
		/// </summary>
		public void Connect(ADXRibbonMenu insertTemplateMenu, ADXRibbonMenu greetingMenu)
		{
			_insertTemplateMenu = insertTemplateMenu;
			_greetingMenu = greetingMenu;

			if (!OutlookEnvironment.Current.HasInlineResponse)
			{
				return;
			}

			_insertTemplateMenu.OnCreate += Outlook_OnTemplateMenuCreate;

			_greetingMenu.OnCreate += Outlook_OnGreetingMenuCreate;

			ApplicationManager.Current.KeyboardShortcutPressed += ApplicationManager_OnKeyboardShortcutPressed;
		}

		/// <summary>
		/// Ctrl+Space ("InsertTemplate") while an inline response is open in the active explorer
		/// inserts the template chosen last, as a new inline mail gets it when it opens. A
		/// shortcut another part has handled, or one without a template chosen yet, is left alone.
		/// </summary>
		private void ApplicationManager_OnKeyboardShortcutPressed(object sender, KeyboardShortcutEventArgs e)
		{
			if (e.IsHandled || e.ShortcutName != "InsertTemplate")
			{
				return;
			}

			Explorer explorer = null;
			try
			{
				// The shortcut counts only when the active explorer has an inline response
				// registered in the list.
				explorer = ((_Application)OutlookApplication).ActiveExplorer();
				var windowHandle = ADXAddinModule.CurrentInstance.GetOutlookWindowHandle(explorer);
				if (!_openExplorers.Any(t => t.ExplorerHandle == windowHandle))
				{
					return;
				}
			}
			finally
			{
				if (explorer != null)
				{
					Marshal.ReleaseComObject(explorer);
				}
			}

			var lastSelectedTemplateById = SettingsService.GetSettingValue<long?>(SettingsConstants.LastSelectedTemplateByIdSetting);
			if (lastSelectedTemplateById.HasValue)
			{
				// The event is marked handled before inserting, so later listeners can see the
				// press was taken. With no stored id, the event stays unhandled.
				e.IsHandled = true;
				ShowTemplateById(lastSelectedTemplateById.Value);
			}
		}

		/// <summary>
		/// The response is identified by the active explorer, so the state removed belongs to
		/// whichever explorer is active at the call. RemoveAll also drops any duplicate entries for
		/// that handle.
		/// </summary>
		public void OnInlineResponseClosed()
		{
			Explorer explorer = null;
			try
			{
				explorer = ((_Application)OutlookApplication).ActiveExplorer();
				var hWnd = ADXAddinModule.CurrentInstance.GetOutlookWindowHandle(explorer);
				_openExplorers.RemoveAll(t => t.ExplorerHandle == hWnd);
			}
			finally
			{
				if (explorer != null)
				{
					Marshal.ReleaseComObject(explorer);
				}
			}
		}

		/// <summary>
		/// Registers state, sets the reply culture, then inserts at most one template. A queued
		/// InsertTemplateAction wins; otherwise only new mail gets the remembered template, and
		/// replies get none.
		/// </summary>
		public void OnInlineResponseOpened()
		{
			IntPtr windowHandle;

			Explorer explorer = null;
			try
			{
				explorer = ((_Application)OutlookApplication).ActiveExplorer();
				windowHandle = ADXAddinModule.CurrentInstance.GetOutlookWindowHandle(explorer);
				// A new entry is added on each open without checking for an existing one with the
				// same handle.
				_openExplorers.Add(new EmailInlineResponseState(windowHandle));
			}
			finally
			{
				if (explorer != null)
				{
					Marshal.ReleaseComObject(explorer);
				}
			}

			// The state must exist before this line, because setting UICulture goes through
			// CurrentState. Passing true makes the culture come from the tracked original message
			// when there is one.
			var mailMessage = GetMessageFromOutlookItem(true);
			UICulture = mailMessage.Culture;

			// Dequeuing consumes the action, so a template requested before the response opened is
			// inserted once, and the remembered-template path below is skipped.
			var queuedAction = ActionQueue.Dequeue<InsertTemplateAction>();
			if (queuedAction != null)
			{
				ShowTemplateById(queuedAction.TemplateId);
				return;
			}

			MailItem mailItem = null;
			try
			{
				mailItem = GetInlineResponseMailItem();
				if (mailItem == null)
				{
					return;
				}

				// Only mail that IsNewMail reports as new gets the remembered template
				// automatically.
				if (mailItem.IsNewMail())
				{
					var lastSelectedTemplatyById = SettingsService.GetSettingValue<long?>(SettingsConstants.LastSelectedTemplateByIdSetting);
					if (lastSelectedTemplatyById.HasValue)
					{
						ShowTemplateById(lastSelectedTemplatyById.Value);
					}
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

		/// <summary>
		/// "Refresh salutation": the tracked salutation and closing are made again for the current
		/// recipient and replace the ones in the document.
		/// </summary>
		private void UpateGreetingButton_OnClick(object sender, IRibbonControl ctrl, bool pressed)
		{
			ReplaceAppendedGreetingName();
			ReplaceForcedGreetingName();
		}

		/// <summary>
		/// Custom and FullTitleDefault go through InsertGreetingName and the salutation slot.
		/// Default and FullDefault go through AppendGreetingToEmailBody and the closing slot.
		/// </summary>
		private void CustomGreetingButton_OnClick(object sender, IRibbonControl ctrl, bool pressed)
			=> InsertGreetingName(GreetingForm.Custom);

		private void DefaultGreetingButton_OnClick(object sender, IRibbonControl ctrl, bool pressed)
			=> AppendGreetingToEmailBody(GreetingForm.Default);

		private void FullDefaultGreetingButton_OnClick(object sender, IRibbonControl ctrl, bool pressed)
			=> AppendGreetingToEmailBody(GreetingForm.FullDefault);

		private void FullTitleDefaultGreetingButton_OnClick(object sender, IRibbonControl ctrl, bool pressed)
			=> InsertGreetingName(GreetingForm.FullTitleDefault);

		/// <summary>
		/// Builds a salutation in the given form for the current recipient and renders its fields
		/// against the mail model. If the previously inserted salutation is still in the document,
		/// it is replaced; otherwise the new one is inserted at the editor. The new text is then
		/// remembered and the form saved on the recipient's contact record.
		/// </summary>
		private void InsertGreetingName(GreetingForm greetingForm)
		{
			string greetingName;
			using (var emailTemplateModel = GetModel(true))
			{
				greetingName = GreetingHelper.CreateGreeting(
					emailTemplateModel.CultureId.Name,
					greetingForm,
					emailTemplateModel.Lastname,
					emailTemplateModel.Gender,
					true
				);

				greetingName = TemplateService.RenderTemplate(greetingName, emailTemplateModel, true).RenderedTemplate;
			}

			// An empty render ends the method before the document is touched, leaving GreetingName
			// and the contact record unchanged.
			if (string.IsNullOrEmpty(greetingName))
			{
				return;
			}

			Document wordDoc = null;
			try
			{
				wordDoc = GetInlineResponseDocument();
				if (wordDoc == null)
				{
					return;
				}

				// Replacement happens only if the remembered text is still found. If the user has
				// edited it away, the new salutation is inserted instead.
				if (!string.IsNullOrEmpty(GreetingName) &&
					EmailService.ContainsDocumentText(wordDoc, GreetingName))
				{
					ReplaceGreetingName(GreetingName, greetingName);
				}
				else
				{
					InsertText(greetingName);
				}
			}
			finally
			{
				if (wordDoc != null)
				{
					Marshal.ReleaseComObject(wordDoc);
				}
			}

			// Stored after writing, so the next call or refresh searches for exactly this text.
			GreetingName = greetingName;
			UpdateContactInfo(null, greetingForm);
		}

		/// <summary>
		/// The order matters. The culture is set first because both Replace methods build their
		/// models from UICulture, and the chosen language is then saved for the recipient.
		/// </summary>
		private void SetLanguage(CultureInfo cultureInfo)
		{
			UICulture = cultureInfo;
			ReplaceAppendedGreetingName();
			ReplaceForcedGreetingName();
			UpdateContactInfo(cultureInfo.Name);
		}

		/// <summary>
		/// Same flow as InsertGreetingName, but it uses CreateAppendedGreeting and tracks the
		/// result in AppendedGreetingName, the closing slot.
		/// </summary>
		private void AppendGreetingToEmailBody(GreetingForm greetingForm)
		{
			string greetingText;
			using (var emailTemplateModel = GetModel(true))
			{
				greetingText = GreetingHelper.CreateAppendedGreeting(
					emailTemplateModel.CultureId.Name,
					greetingForm,
					emailTemplateModel.Lastname,
					emailTemplateModel.Gender,
					true
				);

				greetingText = TemplateService.RenderTemplate(greetingText, emailTemplateModel, true).RenderedTemplate;
			}

			if (string.IsNullOrEmpty(greetingText))
			{
				return;
			}

			Document wordDoc = null;
			try
			{
				wordDoc = GetInlineResponseDocument();
				if (wordDoc == null)
				{
					return;
				}

				// If no closing was recorded, or its text is gone from the document, the new
				// closing is inserted at the editor rather than replacing anything.
				if (!string.IsNullOrEmpty(AppendedGreetingName) &&
					EmailService.ContainsDocumentText(wordDoc, AppendedGreetingName))
				{
					ReplaceGreetingName(AppendedGreetingName, greetingText);
				}
				else
				{
					InsertText(greetingText);
				}
			}
			finally
			{
				if (wordDoc != null)
				{
					Marshal.ReleaseComObject(wordDoc);
				}
			}

			// Remembered after writing, so refresh, language changes and template insertion can
			// find this closing later.
			AppendedGreetingName = greetingText;
			UpdateContactInfo(null, greetingForm);
		}

		/// <summary>
		/// Regenerates the closing for the current model and culture, and swaps it for the
		/// remembered one. Nothing happens if no closing was inserted, the old text is no longer in
		/// the document, or the new text is empty.
		/// </summary>
		private void ReplaceAppendedGreetingName()
		{
			// A null value means no closing has been recorded for this response.
			if (AppendedGreetingName == null)
			{
				return;
			}

			Document wordDoc = null;
			try
			{
				wordDoc = GetInlineResponseDocument();
				if (wordDoc == null)
				{
					return;
				}

				if (!string.IsNullOrEmpty(AppendedGreetingName) &&
					EmailService.ContainsDocumentText(wordDoc, AppendedGreetingName))
				{
					string greetingName;
					using (var emailTemplateModel = GetModel(true))
					{
						greetingName = EmailService.GetClosingText(emailTemplateModel);
					}

					if (!string.IsNullOrEmpty(greetingName))
					{
						ReplaceGreetingName(AppendedGreetingName, greetingName);
						// Updated only after a replacement, so later refreshes search for the text
						// now in the body.
						AppendedGreetingName = greetingName;
					}
				}
			}
			finally
			{
				if (wordDoc != null)
				{
					Marshal.ReleaseComObject(wordDoc);
				}
			}
		}

		/// <summary>
		/// Salutation counterpart of ReplaceAppendedGreetingName. It uses GetSalutationText and the
		/// GreetingName slot, with the same three conditions for doing nothing.
		/// </summary>
		private void ReplaceForcedGreetingName()
		{
			if (GreetingName == null)
			{
				return;
			}

			Document wordDoc = null;
			try
			{
				wordDoc = GetInlineResponseDocument();
				if (wordDoc == null)
				{
					return;
				}

				if (!string.IsNullOrEmpty(GreetingName) &&
					EmailService.ContainsDocumentText(wordDoc, GreetingName))
				{
					string greetingName;
					using (var emailTemplateModel = GetModel(true))
					{
						greetingName = EmailService.GetSalutationText(emailTemplateModel);
					}

					if (!string.IsNullOrEmpty(greetingName))
					{
						ReplaceGreetingName(GreetingName, greetingName);
						GreetingName = greetingName;
					}
				}
			}
			finally
			{
				if (wordDoc != null)
				{
					Marshal.ReleaseComObject(wordDoc);
				}
			}
		}

		/// <summary>
		/// The Word editor is tried first. The mail item's body is searched only when
		/// ReplaceTextInMailBody reports false for the document.
		/// </summary>
		private void ReplaceGreetingName(string search, string replace)
		{
			Document wordDoc = null;
			try
			{
				wordDoc = GetInlineResponseDocument();
				if (EmailService.ReplaceTextInMailBody(wordDoc, search, replace))
				{
					return;
				}

				// Fall back to replacing the text in the mail item
				MailItem mailItem = null;
				try
				{
					mailItem = GetInlineResponseMailItem();
					_ = EmailService.ReplaceTextInMailBody(mailItem, search, replace);
				}
				finally
				{
					if (mailItem != null)
					{
						Marshal.ReleaseComObject(mailItem);
					}
				}
			}
			finally
			{
				if (wordDoc != null)
				{
					Marshal.ReleaseComObject(wordDoc);
				}
			}
		}

		/// <summary>
		/// Rebuilds the template menu on each opening. First comes a used-templates section from
		/// the ids EmailService suggests for this mail. Then an all-templates section lists the
		/// root folder's non-empty subfolders as submenus and its non-standard templates as
		/// buttons. Templates with no variant in the reply culture are shown but disabled.
		/// </summary>
		private void Outlook_OnTemplateMenuCreate(object sender, ADXRibbonCreateMenuEventArgs e)
		{
			// Clearing first removes the controls from the previous opening before new ones are
			// added.
			e.Clear();

			using (var db = DependencyManager.Container.Resolve<IDatabaseContext>())
			{
				List<long> usedTemplateIds;
				MailItem mailItem = null;
				try
				{
					mailItem = GetInlineResponseMailItem();
					usedTemplateIds = EmailService.GetSuggestedTemplateIds(mailItem).ToList();
				}
				finally
				{
					if (mailItem != null)
					{
						Marshal.ReleaseComObject(mailItem);
					}
				}

				if (usedTemplateIds.Any())
				{
					_ = e.AddControl(CreateMenuSeparator(ResourcesUi.UsedTemplates));

					foreach (var templateId in usedTemplateIds)
					{
						// First throws if a suggested id has no matching template in the database.
						var template = db.EmailTemplates.First(t => t.Id == templateId);
						var templateButton = CreateButton(template);

						if (template.EmailTemplateVariants.None(t => t.Language == UICulture.Name))
						{
							templateButton.Enabled = false;
						}

						_ = e.AddControl(templateButton);
					}
				}

				e.AddControl(CreateMenuSeparator(ResourcesUi.AllTemplates));

				// The folder with no parent is taken as the root; First throws if none exists.
				var rootFolder = db.EmailTemplateFolders.First(folder => folder.ParentFolderId == null);

				// Folders with no template at any depth are skipped, so no empty submenus appear.
				foreach (var category in rootFolder.EmailTemplateFolders.OrderBy(folder => folder.Position))
				{
					if (HasAnyTemplates(category))
					{
						e.AddControl(CreateFolderMenu(category, true));
					}
				}

				foreach (var template in rootFolder.EmailTemplates.OrderBy(node => node.Position))
				{
					// Templates the database marks as standard are not listed in the folder
					// section.
					if (!db.IsStandardTemplate(template.Id))
					{
						var templateButton = CreateButton(template);
						_ = e.AddControl(templateButton);

						if (template.EmailTemplateVariants.None(t => t.Language == UICulture.Name))
						{
							templateButton.Enabled = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilt on each opening with a refresh button, a language submenu, two closing buttons
		/// (FullDefault, Default) and two salutation buttons (FullTitleDefault, Custom). Their
		/// captions preview the text each one would insert for the current recipient.
		/// </summary>
		private void Outlook_OnGreetingMenuCreate(object sender, ADXRibbonCreateMenuEventArgs e)
		{
			MailItem mailItem = null;
			Recipients recipients = null;
			var hasRecipients = false;

			try
			{
				mailItem = GetInlineResponseMailItem();
				recipients = mailItem.Recipients;
				// The refresh button is enabled only when the mail has at least one recipient.
				hasRecipients = recipients.Count > 0;
			}
			finally
			{
				if (recipients is not null)
				{
					Marshal.ReleaseComObject(recipients);
				}

				if (mailItem is not null)
				{
					Marshal.ReleaseComObject(mailItem);
				}
			}

			e.Clear();

			var updateButton = new ADXRibbonButton();
			updateButton.Ribbons = ADXRibbons.Inspector;
			updateButton.Caption = ResourcesUi.RefreshSalutation;
			updateButton.Id = GetAutoId();
			updateButton.ImageTransparentColor = Color.Transparent;
			updateButton.ShowCaption = true;
			updateButton.ImageList = ImageList;
			updateButton.Image = ImageNames.ArrowRefreshIcon;
			updateButton.OnClick += UpateGreetingButton_OnClick;
			updateButton.Enabled = hasRecipients;
			e.AddControl(updateButton);

			_ = e.AddControl(CreateCultureMenu());
			_ = e.AddControl(CreateMenuSeparator(ResourcesUi.AppendedSalutations));

			// The caption is set at the end of the method, once the preview text is rendered.
			var formalButton = new ADXRibbonButton();
			formalButton.Ribbons = ADXRibbons.Inspector;
			formalButton.Id = GetAutoId();
			formalButton.ImageTransparentColor = Color.Transparent;
			formalButton.ShowCaption = true;
			formalButton.ImageList = ImageList;
			formalButton.Image = ImageNames.TargetIcon;
			formalButton.OnClick += FullDefaultGreetingButton_OnClick;
			_ = e.AddControl(formalButton);

			var defaultButton = new ADXRibbonButton();
			defaultButton.Ribbons = ADXRibbons.Inspector;
			defaultButton.Id = GetAutoId();
			defaultButton.ImageTransparentColor = Color.Transparent;
			defaultButton.ShowCaption = true;
			defaultButton.ImageList = ImageList;
			defaultButton.Image = ImageNames.TargetIcon;
			defaultButton.OnClick += DefaultGreetingButton_OnClick;
			e.AddControl(defaultButton);

			_ = e.AddControl(CreateMenuSeparator(ResourcesUi.Salutations));

			var titleDefaultButton = new ADXRibbonButton();
			titleDefaultButton.Ribbons = ADXRibbons.Inspector;
			titleDefaultButton.Id = GetAutoId();
			titleDefaultButton.ImageTransparentColor = Color.Transparent;
			titleDefaultButton.ShowCaption = true;
			titleDefaultButton.ImageList = ImageList;
			titleDefaultButton.Image = ImageNames.TargetIcon;
			titleDefaultButton.OnClick += FullTitleDefaultGreetingButton_OnClick;
			_ = e.AddControl(titleDefaultButton);

			var customButton = new ADXRibbonButton();
			customButton.Ribbons = ADXRibbons.Inspector;
			customButton.Id = GetAutoId();
			customButton.ImageTransparentColor = Color.Transparent;
			customButton.ShowCaption = true;
			customButton.ImageList = ImageList;
			customButton.Image = ImageNames.TargetIcon;
			customButton.OnClick += CustomGreetingButton_OnClick;
			_ = e.AddControl(customButton);

			// These previews pass false as the last argument to both the greeting helper and the
			// renderer, whereas the insert handlers pass true. The model itself is still built
			// with editable set to true.
			using (var textOnlyGreetingModel = GetModel(true))
			{
				var formalSalutation = GreetingHelper.CreateAppendedGreeting(textOnlyGreetingModel.CultureId.Name,
					GreetingForm.FullDefault, textOnlyGreetingModel.Lastname, textOnlyGreetingModel.Gender, false);
				var defaultSalutation = GreetingHelper.CreateAppendedGreeting(textOnlyGreetingModel.CultureId.Name,
					GreetingForm.Default, textOnlyGreetingModel.Lastname, textOnlyGreetingModel.Gender, false);
				var titleDefaultSalutation = GreetingHelper.CreateGreeting(textOnlyGreetingModel.CultureId.Name,
					GreetingForm.FullTitleDefault, textOnlyGreetingModel.Lastname, textOnlyGreetingModel.Gender, false);
				var customSalutation = GreetingHelper.CreateGreeting(textOnlyGreetingModel.CultureId.Name,
					GreetingForm.Custom, textOnlyGreetingModel.Lastname, textOnlyGreetingModel.Gender, false);

				formalSalutation = TemplateService.RenderTemplate(formalSalutation, textOnlyGreetingModel, false).RenderedTemplate;
				defaultSalutation = TemplateService.RenderTemplate(defaultSalutation, textOnlyGreetingModel, false).RenderedTemplate;
				titleDefaultSalutation = TemplateService.RenderTemplate(titleDefaultSalutation, textOnlyGreetingModel, false).RenderedTemplate;
				customSalutation = TemplateService.RenderTemplate(customSalutation, textOnlyGreetingModel, false).RenderedTemplate;

				// Line breaks are removed and the text is shortened by Truncate with a limit of 40
				// and the cutoff indicator, so a two-line closing becomes a single caption line.
				formalButton.Caption = formalSalutation.Replace(Environment.NewLine, "").Truncate(40, ResourcesUi.CutoffIndicator);
				defaultButton.Caption = defaultSalutation.Replace(Environment.NewLine, "").Truncate(40, ResourcesUi.CutoffIndicator);
				titleDefaultButton.Caption = titleDefaultSalutation.Replace(Environment.NewLine, "").Truncate(40, ResourcesUi.CutoffIndicator);
				customButton.Caption = customSalutation.Replace(Environment.NewLine, "").Truncate(40, ResourcesUi.CutoffIndicator);
			}
		}

		/// <summary>
		/// Ribbon controls need distinct ids, so each gets the prefix plus a fresh GUID without
		/// hyphens. The default 36-character GUID string minus 4 hyphens leaves 32 hex digits after
		/// the prefix.
		/// </summary>
		private string GetAutoId()
		{
			const string TextToBeReplaced = "-";
			var guid = Guid.NewGuid();
			return $"{ComponentIds.AutoIdPrefix}{guid.ToString().Replace(TextToBeReplaced, "")}";
		}

		private ADXRibbonButton CreateButton(EmailTemplate emailTemplate)
		{
			var emailTemplateButton = new ADXRibbonButton();

			emailTemplateButton.Ribbons = ADXRibbons.Inspector;
			emailTemplateButton.Caption = emailTemplate.Title;
			emailTemplateButton.Id = GetAutoId();
			emailTemplateButton.ImageTransparentColor = Color.Transparent;
			emailTemplateButton.ShowCaption = true;
			emailTemplateButton.ImageList = ImageList;
			emailTemplateButton.Image = ImageNames.DocumentIcon;

			// When the ribbon asks for the image, the template's own icon file replaces the
			// default document icon. If IconTools gives no path, the default stays.
			emailTemplateButton.PropertyChanging += (_, e) =>
			{
				if (e.PropertyType == ADXRibbonControlPropertyType.Image)
				{
					var filename = IconTools.GetIconPath(emailTemplate.Icon);
					if (!filename.IsNullOrEmpty())
					{
						e.Value = Image.FromFile(filename);
					}
				}
			};

			// Only the captured template's Id is read on click, and ShowTemplateById opens its own
			// database context.
			emailTemplateButton.OnClick += (_, __, _) =>
			{
				ShowTemplateById(emailTemplate.Id);
			};

			return emailTemplateButton;
		}

		/// <summary>
		/// Builds a dynamic submenu whose contents load only when it opens, with a new database
		/// context each time, recursing into non-empty subfolders. The flag passes down unchanged
		/// and decides whether templates lacking a variant in the reply culture are disabled; every
		/// call in this class passes true.
		/// </summary>
		private ADXRibbonMenu CreateFolderMenu(EmailTemplateFolder emailTemplateFolder, bool enableForCurrentCulture)
		{
			var subMenu = new ADXRibbonMenu
			{
				Ribbons = ADXRibbons.Inspector,
				Dynamic = true,
				Caption = emailTemplateFolder.Title,
				Id = GetAutoId(),
				ImageTransparentColor = Color.Transparent,
				ShowCaption = true,
				ImageList = ImageList,
				Image = ImageNames.FolderIcon
			};
			subMenu.PropertyChanging += (_, e) =>
			{
				if (e.PropertyType == ADXRibbonControlPropertyType.Image)
				{
					var filename = IconTools.GetIconPath(emailTemplateFolder.Icon);
					if (!filename.IsNullOrEmpty())
					{
						e.Value = Image.FromFile(filename);
					}
				}
			};

			subMenu.OnCreate += (_, args) =>
			{
				args.Clear();

				using (var db = DependencyManager.Container.Resolve<IDatabaseContext>())
				{
					// The captured folder came from a context that was disposed when the outer
					// menu finished, so its children are queried by Id in the new one.
					var subFolders = db.EmailTemplateFolders
						.Where(folder => folder.ParentFolderId == emailTemplateFolder.Id)
						.OrderBy(folder => folder.Position)
						.ToList();

					var templates = db.EmailTemplates
						.Where(template => template.FolderId == emailTemplateFolder.Id)
						.OrderBy(template => template.Position)
						.ToList();

					foreach (var category in subFolders)
					{
						if (HasAnyTemplates(category))
						{
							args.AddControl(CreateFolderMenu(category, enableForCurrentCulture));
						}
					}

					foreach (var template in templates)
					{
						if (!db.IsStandardTemplate(template.Id))
						{
							var templateButton = CreateButton(template);

							if (enableForCurrentCulture)
							{
								if (template.EmailTemplateVariants.None(t => t.Language == UICulture.Name))
								{
									templateButton.Enabled = false;
								}
							}

							args.AddControl(templateButton);
						}
					}
				}
			};

			return subMenu;
		}

		/// <summary>
		/// Section titles in menus are separators with a caption; CreateCultureMenu passes an empty
		/// caption.
		/// </summary>
		private ADXRibbonMenuSeparator CreateMenuSeparator(string text)
		{
			var separator = new ADXRibbonMenuSeparator();

			separator.Id = GetAutoId();
			separator.Caption = text;
			separator.Ribbons = ADXRibbons.Inspector;

			return separator;
		}

		/// <summary>
		/// Builds the template model from the inline mail. The third argument is true for anything
		/// IsNewMail does not report as new, that is, replies. The caller disposes the returned
		/// model.
		/// </summary>
		private EmailTemplateModel GetModel(bool editable = true)
		{
			MailItem mailItem = null;
			try
			{
				mailItem = GetInlineResponseMailItem();
				var isNewEmail = mailItem.IsNewMail();
				var mailMessage = GetMessageFromOutlookItem();
				// Overrides the culture that GetMessageFromOutlookItem worked out, so a choice
				// made in the language menu applies to rendering.
				mailMessage.Culture = UICulture;
				var model = EmailService.CreateEmailTemplateModel(
					mailMessage,
					editable,
					!isNewEmail,
					null
				);

				model.MailItem = mailItem;
				return model;
			}
			finally
			{
				if (mailItem != null)
				{
					Marshal.ReleaseComObject(mailItem);
				}
			}
		}

		/// <summary>
		/// First throws if no template has this id.
		/// </summary>
		private string GetTemplateName(long templateId)
		{
			using (var db = DependencyManager.Container.Resolve<IDatabaseContext>())
			{
				return db.EmailTemplates.First(t => t.Id == templateId).Title;
			}
		}

		/// <summary>
		/// Picks a variant by falling through: the model culture with the model's greeting form,
		/// the model culture with no form, the add-in's current culture, its fallback culture, then
		/// any variant. For example, with model culture de-DE, form Default and variants en-US and
		/// de-DE/no form, the second step returns de-DE/no form. With no variants at all, the final
		/// First throws InvalidOperationException.
		/// </summary>
		private EmailTemplateVariant GetTemplateVariant(long templateId, EmailTemplateModel emailTemplateModel)
		{
			using (var db = DependencyManager.Container.Resolve<IDatabaseContext>())
			{
				var variants = db.EmailTemplateVariants
					.Where(v => v.EmailTemplateId == templateId)
					.ToList();

				return variants
						   .FirstOrDefault(t => t.Language == emailTemplateModel.CultureId.Name &&
												t.GreetingFormAsEnum == emailTemplateModel.GreetingForm) ??
					   variants.FirstOrDefault(t =>
						   t.Language == emailTemplateModel.CultureId.Name && t.GreetingFormAsEnum == null) ??
					   variants.FirstOrDefault(t => t.Language == LocalizationManager.Current.CurrentCulture.Name) ??
					   variants.FirstOrDefault(t => t.Language == LocalizationManager.Current.FallbackCulture.Name) ??
					   variants.First();
			}
		}

		/// <summary>
		/// Looks the state up by the active explorer's window handle. First throws
		/// InvalidOperationException when no inline response was registered for that explorer, so
		/// the culture and greeting properties depend on OnInlineResponseOpened having run.
		/// </summary>
		private EmailInlineResponseState CurrentState()
		{
			Explorer explorer = null;
			try
			{
				explorer = ((_Application)OutlookApplication).ActiveExplorer();
				var windowHandle = ADXAddinModule.CurrentInstance.GetOutlookWindowHandle(explorer);
				return _openExplorers.First(t => t.ExplorerHandle == windowHandle);
			}
			finally
			{
				if (explorer != null)
				{
					Marshal.ReleaseComObject(explorer);
				}
			}
		}

		/// <summary>
		/// Reads ActiveInlineResponseWordEditor by late binding with InvokeMember, and the as cast
		/// yields null when the result is not a Word Document. The explorer is released here; the
		/// returned document is the caller's to release.
		/// </summary>
		private Document GetInlineResponseDocument()
		{
			Explorer explorer = null;
			try
			{
				explorer = ((_Application)OutlookApplication).ActiveExplorer();
				return explorer.GetType().InvokeMember(@"ActiveInlineResponseWordEditor",
					BindingFlags.GetProperty, null, explorer, null) as Document;
			}
			finally
			{
				if (explorer != null)
				{
					Marshal.ReleaseComObject(explorer);
				}
			}
		}

		/// <summary>
		/// Late-bound read of ActiveInlineResponse; the as cast yields null for anything that is
		/// not a MailItem. The caller releases the result.
		/// </summary>
		private MailItem GetInlineResponseMailItem()
		{
			Explorer explorer = null;
			try
			{
				explorer = ((_Application)OutlookApplication).ActiveExplorer();
				return explorer.GetType().InvokeMember(@"ActiveInlineResponse", BindingFlags.GetProperty, null, explorer,
					null) as MailItem;
			}
			finally
			{
				if (explorer != null)
				{
					Marshal.ReleaseComObject(explorer);
				}
			}
		}

		/// <summary>
		/// Builds the MailMessage that culture detection and greeting analysis work on. With
		/// previousMessage true and a tracked reply in the conversation, subject, body, sender and
		/// received time come from the original message. Otherwise they come from the inline mail,
		/// with its first recipient standing in as sender. The culture is the environment default
		/// for new mail and the analysed language otherwise.
		/// </summary>
		private MailMessage GetMessageFromOutlookItem(bool previousMessage = false)
		{
			MailItem mailItem = null;
			NameSpace nameSpace = null;
			MailItem item = null;
			Recipients recipients = null;
			Recipient recipient = null;
			try
			{
				mailItem = GetInlineResponseMailItem();
				var message = new MailMessage();
				recipients = mailItem.Recipients;

				// Load the original message from the conversation if there is one
				if (previousMessage)
				{
					if (MailItemTracker.ExistsReplyTracking(mailItem.ConversationIndex))
					{
						var originalEntryId = MailItemTracker.GetOriginalMailItemEntryId(mailItem.ConversationIndex);
						nameSpace = ((_Application)OutlookApplication).GetNamespace(@"MAPI");
						// The as cast yields null for an item that is not a MailItem, which leads
						// to the fallback below.
						item = nameSpace.GetItemFromID(originalEntryId) as MailItem;
					}
				}

				if (item is not null)
				{
					// If possible, get all information from the (orginal) message and its sender
					message.Subject = item.Subject;
					message.Body = item.Body;
					message.FromEmailAddress = item.SenderEmailAddress;
					message.FromName = item.SenderName;
					message.ReceivedDate = item.ReceivedTime;
				}
				else
				{
					// Fall back to the current message
					message.Subject = mailItem.Subject;
					message.Body = mailItem.Body;
					if (recipients.Count > 0)
					{
						// Outlook collections are 1-based, so index 1 is the first recipient.
						recipient = recipients[1];
					}

					// If recipient name and address not available, fall back to the recipient line
					if (recipient is not null && !recipient.Address.IsNullOrEmpty())
					{
						message.FromEmailAddress = recipient.Address;
						message.FromName = recipient.Name;
					}
					else
					{
						// Without a usable recipient address, the To line text is used and
						// FromName stays unset.
						message.FromEmailAddress = mailItem.To;
					}
				}

				// Determine the message culture
				if (mailItem.IsNewMail())
				{
					message.Culture = OutlookEnvironment.Current.DefaultCulture;
				}
				else
				{
					message.Culture = EmailAnalyzer.AnalyzeEmail(message);
				}

				return message;
			}
			finally
			{
				if (recipient is not null)
				{
					Marshal.ReleaseComObject(recipient);
				}

				if (recipients is not null)
				{
					Marshal.ReleaseComObject(recipients);
				}

				if (item is not null)
				{
					Marshal.ReleaseComObject(item);
				}

				if (nameSpace is not null)
				{
					Marshal.ReleaseComObject(nameSpace);
				}

				if (mailItem is not null)
				{
					Marshal.ReleaseComObject(mailItem);
				}
			}
		}

		/// <summary>
		/// Returns true if this folder or any folder beneath it holds a template. For example, a
		/// folder whose only subfolder contains one template counts.
		/// </summary>
		private bool HasAnyTemplates(EmailTemplateFolder node)
		{
			return node.EmailTemplates.Any() || node.EmailTemplateFolders.Any(HasAnyTemplates);
		}

		/// <summary>
		/// Saves the recipient's language and greeting form on a ContactInfo row keyed by the first
		/// recipient's address. A missing row is first created from analysis of the message being
		/// answered. Passed values then overwrite the stored ones, and everything is committed in
		/// one transaction. Nothing is written when there is no recipient or its address is null.
		/// </summary>
		private void UpdateContactInfo(string cultureName = null, GreetingForm? greetingForm = null)
		{
			MailItem mailItem = null;
			Recipients recipients = null;
			Recipient recipient = null;
			try
			{
				using (var db = DependencyManager.Container.Resolve<IDatabaseContext>())
				using (var transaction = db.BeginTransaction(true))
				{
					string address = null;
					mailItem = GetInlineResponseMailItem();
					recipients = mailItem.Recipients;
					if (recipients.Count > 0)
					{
						recipient = recipients[1];
					}

					if (recipient is not null)
					{
						address = recipient.Address;
					}

					if (address != null)
					{
						// Lowercased for both the lookup and a new row, so addresses differing
						// only in case map to one row.
						var emailAddress = address.ToLower();
						var contactInfo = db.ContactInfos.FirstOrDefault(c => c.EmailAddress == emailAddress);

						if (contactInfo == null)
						{
							var mailMessage = GetMessageFromOutlookItem(true);
							contactInfo = new ContactInfo();
							contactInfo.EmailAddress = emailAddress;
							contactInfo.GreetingFormAsEnum = EmailAnalyzer.DetectFormOfGreeting(mailMessage);
							// A detected form equal to the enum's default value is treated as
							// nothing detected, and Default is stored instead.
							if (contactInfo.GreetingFormAsEnum == default(GreetingForm))
							{
								contactInfo.GreetingFormAsEnum = GreetingForm.Default;
							}

							// A new row takes the reply culture; a cultureName argument overrides
							// it just below.
							contactInfo.Language = UICulture.Name;

							var contact = EmailAnalyzer.DetectToNameInBody(mailMessage, true);
							if (contact != null)
							{
								contactInfo.Firstname = contact.Firstname;
								contactInfo.Lastname = contact.Lastname;
								contactInfo.GenderAsEnum = contact.Gender;
							}

							db.ContactInfos.InsertOnSubmit(contactInfo);
						}

						if (cultureName != null)
						{
							contactInfo.Language = cultureName;
						}

						if (greetingForm.HasValue)
						{
							contactInfo.GreetingFormAsEnum = greetingForm.Value;
						}

						db.SubmitChanges();
						transaction.Commit();
					}
				}
			}
			finally
			{
				if (recipient is not null)
				{
					Marshal.ReleaseComObject(recipient);
				}

				if (recipients is not null)
				{
					Marshal.ReleaseComObject(recipients);
				}

				if (mailItem is not null)
				{
					Marshal.ReleaseComObject(mailItem);
				}
			}
		}

		/// <summary>
		/// The box is pressed for the current reply culture. Clicking calls SetLanguage, which also
		/// rewrites recorded greetings and saves the language for the recipient.
		/// </summary>
		private ADXRibbonCheckBox CreateCultureCheckBox(CultureInfo culture)
		{
			var checkBox = new ADXRibbonCheckBox();
			checkBox.Ribbons = ADXRibbons.Inspector;
			checkBox.Id = GetAutoId();
			checkBox.Pressed = UICulture.Name == culture.Name;
			checkBox.Caption = culture.NativeName;
			checkBox.OnClick += (_, _, _) =>
			{
				SetLanguage(culture);
			};

			return checkBox;
		}

		/// <summary>
		/// German and English come first, ordered by the add-in's current culture (de-DE first when
		/// it is German). A separator follows, then every other culture from GetAllCultures,
		/// skipping those two so neither is listed twice.
		/// </summary>
		private ADXRibbonMenu CreateCultureMenu()
		{
			var cultureMenu = new ADXRibbonMenu();
			cultureMenu.Ribbons = ADXRibbons.Inspector;
			cultureMenu.Id = GetAutoId();
			cultureMenu.ImageTransparentColor = Color.Transparent;
			cultureMenu.ShowCaption = false;
			cultureMenu.ImageList = ImageList;
			cultureMenu.Image = ImageNames.GlobeIcon;
			cultureMenu.Caption = ResourcesUi.LanguageSwitch;

			if (LocalizationManager.Current.CurrentCulture.Name == "de-DE")
			{
				cultureMenu.Controls.Add(CreateCultureCheckBox(new CultureInfo("de-DE")));
				cultureMenu.Controls.Add(CreateCultureCheckBox(new CultureInfo("en-US")));
			}
			else
			{
				cultureMenu.Controls.Add(CreateCultureCheckBox(new CultureInfo("en-US")));
				cultureMenu.Controls.Add(CreateCultureCheckBox(new CultureInfo("de-DE")));
			}

			cultureMenu.Controls.Add(CreateMenuSeparator(""));

			foreach (var culture in LocalizationManager.Manager.GetAllCultures())
			{
				if (culture.Name != "de-DE" && culture.Name != "en-US")
				{
					cultureMenu.Controls.Add(CreateCultureCheckBox(culture));
				}
			}

			return cultureMenu;
		}

		/// <summary>
		/// Writes text at the inline editor according to the mail's body format. If the Word insert
		/// reports failure, the cursor marker is stripped and the text goes into the mail item
		/// instead, as plain text. Any format other than PlainText or Html throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private void InsertText(string text)
		{
			MailItem mailItem = null;
			Document wordDoc = null;
			try
			{
				mailItem = GetInlineResponseMailItem();
				wordDoc = GetInlineResponseDocument();

				var format = EmailService.GetBodyFormat(mailItem);
				switch (format)
				{
					case TextFormat.PlainText:
						if (!EmailService.InsertTextToMailBody(wordDoc, text))
						{
							// The marker is removed before the fallback so it is not written into
							// the mail item's body.
							text = text.Replace(Constants.CursorMarker, "");
							EmailService.InsertTextToMailBody(mailItem, text);
						}

						break;
					case TextFormat.Html:
						text = HtmlTools.ConvertTextToHtml(text);
						// Text that already carries the font style marker keeps its own styling.
						// Otherwise it is wrapped in Outlook's compose style for new mail or reply
						// style for other mail, when that style is not empty.
						if (!text.Contains(Constants.FontStyleMarker))
						{
							string fontStyle;
							if (mailItem.IsNewMail())
							{
								fontStyle = OfficeHelper.GetOutlookComposeStyle();
							}
							else
							{
								fontStyle = OfficeHelper.GetOutlookReplyStyle();
							}

							if (!string.IsNullOrEmpty(fontStyle))
							{
								// FontStyleFormat receives the style as {0} and the converted HTML
								// as {1}.
								text = string.Format(Constants.FontStyleFormat, fontStyle, text);
							}
						}

						if (!EmailService.InsertHtmlToMailBody(wordDoc, text))
						{
							text = text.Replace(Constants.CursorMarker, "");
							EmailService.InsertTextToMailBody(mailItem, HtmlTools.ConvertHtmlToText(text));
						}

						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			finally
			{
				if (wordDoc is not null)
				{
					Marshal.ReleaseComObject(wordDoc);
				}

				if (mailItem is not null)
				{
					Marshal.ReleaseComObject(mailItem);
				}
			}
		}

		/// <summary>
		/// Inserts a template into the inline reply. It checks that the template exists, builds the
		/// model, picks a variant and renders it, then sets subject, To, body and attachments,
		/// records the usage and remembers the id. Cancelled rendering or unreplaced tags return
		/// before anything is written to the mail.
		/// </summary>
		private void ShowTemplateById(long templateId)
		{
			using (var db = DependencyManager.Container.Resolve<IDatabaseContext>())
			{
				if (!db.ExistsEmailTemplate(templateId))
				{
					return;
				}
			}

			MailItem mailItem = null;
			Document wordDoc = null;
			try
			{
				mailItem = GetInlineResponseMailItem();
				wordDoc = GetInlineResponseDocument();

				var format = EmailService.GetBodyFormat(mailItem);

				using (var emailTemplateModel = GetModel(true))
				{
					var templateVariant = GetTemplateVariant(templateId, emailTemplateModel);
					if (templateVariant == null)
					{
						return;
					}

					// If the greeting inserted earlier is still in the document, the template gets
					// an empty one (a null one would stay unrendered, "$model.Salutation"), so it is
					// not written a second time.
					if (!AppendedGreetingName.IsNullOrEmpty() &&
						EmailService.ContainsDocumentText(wordDoc, AppendedGreetingName))
					{
						emailTemplateModel.Closing = string.Empty;
					}

					if (!GreetingName.IsNullOrEmpty() &&
						EmailService.ContainsDocumentText(wordDoc, GreetingName))
					{
						emailTemplateModel.Salutation = string.Empty;
					}

					// Plain copies are kept before the HTML conversion, because the remembered
					// greeting is later searched for as document text.
					var appendedGreeting = emailTemplateModel.Closing;
					var greeting = emailTemplateModel.Salutation;

					// For HTML bodies the greeting values are converted before rendering, so they
					// are inserted as HTML like the rest of the template.
					if (format == TextFormat.Html)
					{
						emailTemplateModel.Closing = HtmlTools.ConvertTextToHtml(emailTemplateModel.Closing);
						emailTemplateModel.Salutation = HtmlTools.ConvertTextToHtml(emailTemplateModel.Salutation);
					}

					// Formatting uses the reply's culture, by which the variant was chosen.
					var renderedTemplate = TemplateService.RenderEmailTemplate(
						templateVariant,
						emailTemplateModel,
						format,
						UICulture);

					if (renderedTemplate.IsCanceled)
					{
						return;
					}

					// Any unreplaced tag cancels the insert after a message naming the template
					// and listing each error on its own line.
					if (renderedTemplate.HasErrors)
					{
						var templateName = GetTemplateName(templateId);
						var message = string.Format(
							ResourcesUi.MessageForUnreplacedTags,
							templateName,
							string.Join(Environment.NewLine, renderedTemplate.Errors));

						ShowMessageForUnreplacedTags(message);
						return;
					}

					// An empty subject or To from the template leaves the mail's own value
					// untouched.
					if (!string.IsNullOrEmpty(renderedTemplate.Subject))
					{
						mailItem.Subject = renderedTemplate.Subject;
					}

					if (!string.IsNullOrEmpty(renderedTemplate.To))
					{
						mailItem.To = renderedTemplate.To;
					}

					var emailBody = renderedTemplate.Body;

					if (!string.IsNullOrEmpty(emailBody))
					{
						if (emailBody.Contains(Constants.CursorMarker))
						{
							emailBody = emailBody.KeepFirst(Constants.CursorMarker);
						}

						InsertText(emailBody);

						// The greeting is recorded only if its rendered form, HTML in HTML mails,
						// appears in the body. The plain copy is what gets remembered, and a
						// greeting emptied above is never recorded.
						if (!string.IsNullOrEmpty(emailTemplateModel.Closing))
						{
							if (emailBody.Contains(emailTemplateModel.Closing))
							{
								AppendedGreetingName = appendedGreeting;
							}
						}

						if (!string.IsNullOrEmpty(emailTemplateModel.Salutation))
						{
							if (emailBody.Contains(emailTemplateModel.Salutation))
							{
								GreetingName = greeting;
							}
						}

						if (emailBody.Contains(Constants.CursorMarker))
						{
							EmailService.UpdateCursorPosition(wordDoc);
						}
					}

					// Attachment fields whose value is a path to an existing file are attached. A
					// non-string value, an empty path or a missing file is skipped, and an
					// exception from the existence check is logged as a warning.
					var attachments = emailTemplateModel.Fields.OfType<AttachmentField>().ToList();
					foreach (var attachmentField in attachments)
					{
						var filename = attachmentField.Value as string;
						if (!string.IsNullOrEmpty(filename))
						{
							var fileExists = false;
							try
							{
								fileExists = File.Exists(filename);
							}
							catch (Exception e)
							{
								if (Logger.IsEnabled(NLog.LogLevel.Warn))
								{
									Logger.Log(NLog.LogLevel.Warn, "Cannot access file {@attachmentFilename}. {e,message:l}", filename, e);
								}
							}

							if (fileExists)
							{
								Attachments mailAttachments = null;
								Attachment attachment = null;
								try
								{
									mailAttachments = mailItem.Attachments;
									attachment = mailAttachments.Add(filename);
								}
								finally
								{
									if (attachment is not null)
									{
										Marshal.ReleaseComObject(attachment);
									}

									if (mailAttachments is not null)
									{
										Marshal.ReleaseComObject(mailAttachments);
									}
								}
							}
						}
					}
				}

				// Usage is recorded only after all writes, so cancelled or failed renders do not
				// count.
				using (var db = DependencyManager.Container.Resolve<IDatabaseContext>())
				{
					db.UpdateTemplateUsage(templateId);
				}

				// The remembered id feeds the Ctrl+Space shortcut and new inline mails opened
				// later.
				SaveLastSelectedTemplateById(templateId);
			}
			finally
			{
				if (wordDoc != null)
				{
					Marshal.ReleaseComObject(wordDoc);
				}

				if (mailItem != null)
				{
					Marshal.ReleaseComObject(mailItem);
				}
			}
		}

		/// <summary>
		/// Kept out of ShowTemplateById, so that only this message needs WPF.
		/// </summary>
		private static void ShowMessageForUnreplacedTags(string message)
		{
			_ = System.Windows.MessageBox.Show(message, ResourcesUi.MessageForUnreplacedTagsTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
		}

		/// <summary>
		/// Stores the id under the setting that the shortcut handler and OnInlineResponseOpened
		/// read back.
		/// </summary>
		private void SaveLastSelectedTemplateById(long templateById)
		{
			using (var dbCtx = DependencyManager.Container.Resolve<IDatabaseContext>())
			{
				SettingsService.SetSettingValue<long?>(SettingsConstants.LastSelectedTemplateByIdSetting, templateById);
			}
		}
	}
}
