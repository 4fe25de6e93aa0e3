/*
 * Backs a window that edits one email template and its language variants. Initialize picks a new,
 * loaded or copied template and fills Variants. AddVariant and DeleteVariant keep two side lists
 * of variants to insert and to delete, which Save turns into database operations. Save first
 * validates the template and every variant and test-renders each body against a fixed sample
 * model, and only then submits all changes in one transaction. Property changes of the template
 * and of each listed variant are forwarded through this model's own events, and HasChanges
 * combines a local flag with the entities' change flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Templating;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.UI.Model;
using Unity;
using rad.ReplyAssistant.Core.Localization;

namespace rad.ReplyAssistant.Core.UI.Templating
{
	/// <summary>
	/// The injected database context is disposed with this model. Initialize must run before
	/// HasChanges, Save or the variant methods, since they read EmailTemplate.
	/// </summary>
	public class EditEmailTemplateWindowModel: ViewModel ,IDisposable
	{
		#region Constructors

		public EditEmailTemplateWindowModel()
		{
			this.emailTemplateVariants=new ObservableCollection<EmailTemplateVariant>();
			this.newEmailTemplateVariants=new List<EmailTemplateVariant>();
			this.deletedEmailTemplateVariants=new List<EmailTemplateVariant>();
			this.validationErrors=new ObservableCollection<ValidationError>();
			this.emailTemplateVariants.CollectionChanged += this.OnEmailTemplateVariantsChanged;
		}

		#endregion

		#region Fields

		/// <summary>
		/// Variants added in this session and not yet stored; Save inserts them and then clears the
		/// list.
		/// </summary>
		readonly List<EmailTemplateVariant> newEmailTemplateVariants;
		/// <summary>
		/// Stored variants removed from Variants; Save deletes them and then clears the list.
		/// </summary>
		readonly List<EmailTemplateVariant> deletedEmailTemplateVariants;
		readonly ObservableCollection<ValidationError> validationErrors;
		readonly ObservableCollection<EmailTemplateVariant> emailTemplateVariants;

		/// <summary>
		/// Set when the rich text body is edited, which no entity flag records; cleared after a
		/// successful Save.
		/// </summary>
		bool hasChanges;
		EmailTemplateVariant selectedEmailTemplateVariant;
		long? copyFromTemplateId;
		IDatabaseContext databaseContext;
		EmailTemplate emailTemplate;
		long? folderId;
		string templateBody;
		long? templateId;
		TemplateService templateService;

		#endregion

		#region Methods

		/// <summary>
		/// Recording the variant as new makes Save insert it. Adding it to Variants also subscribes
		/// to its property changes through the collection handler, and selecting it raises the
		/// selection events.
		/// </summary>
		public void AddVariant(EmailTemplateVariant variant)
		{
			this.newEmailTemplateVariants.Add(variant);
			this.Variants.Add(variant);
			this.SelectedVariant=variant;
		}

		/// <summary>
		/// A variant that was never saved is only dropped from the pending inserts, so nothing
		/// reaches the database; a stored one is queued for deletion. Selection then moves to the
		/// last remaining variant, or to null when none is left.
		/// </summary>
		public void DeleteVariant(EmailTemplateVariant variant)
		{
			this.Variants.Remove(variant);
			if (this.newEmailTemplateVariants.Contains(variant))
				this.newEmailTemplateVariants.Remove(variant);
			else
				this.deletedEmailTemplateVariants.Add(variant);
			if (this.Variants.Any())
				this.SelectedVariant=this.Variants.Last();
			else
				this.SelectedVariant=null;
		}

		/// <summary>
		/// The ids set beforehand choose the template. With neither id, a blank template in the
		/// root folder is built; TemplateId loads that template; CopyFromTemplateId copies title,
		/// shortcut, folder and the variant fields. TemplateId wins when both are set, and First
		/// throws when no matching row exists.
		/// </summary>
		public void Initialize()
		{
			// The root folder is the one with no parent; only the new-template branch uses it.
			EmailTemplateFolder rootFolder=this.DatabaseContext.EmailTemplateFolders.First(d => d.ParentFolderId==null);

			if (!this.TemplateId.HasValue && !this.CopyFromTemplateId.HasValue)				// do an insert
			{
				//	create default object model
				this.EmailTemplate=new EmailTemplate();
				this.EmailTemplate.Title=string.Empty;
				this.EmailTemplate.ShortcutText=string.Empty;
				this.EmailTemplate.FolderId=rootFolder.Id;
				// Resetting flags here keeps default values from counting as edits, so HasChanges
				// stays false until the user types.
				this.EmailTemplate.ResetHasChanges();

				EmailTemplateVariant defaultVariant=new EmailTemplateVariant();
				defaultVariant.Subject=string.Empty;
				defaultVariant.BodyFormatAsEnum=TextFormat.Html;

				// The sample body and its HTML form depend on whether greetings are enabled in the
				// user's settings.
				if (this.SampleSettings.GreetingEnabled)
				{
					defaultVariant.Body=LOC.Get(new LocString(Localization.Localization.TEXT_EMAIL_DEFAULT_GREETING));
					defaultVariant.BodyHtml=LOC.Get(new LocString(Localization.Localization.TEXT_EMAIL_EXAMPLE_3_SUBJECT));
				}
				else
				{
					defaultVariant.Body=LOC.Get(new LocString(Localization.Localization.TEXT_EMAIL_EXAMPLE_3),this.SampleSettings);
					defaultVariant.BodyHtml=LOC.Get(new LocString(Localization.Localization.TEXT_EMAIL_EXAMPLE_3_SUBJECT),this.SampleSettings.UserDisplayName);
				}

				// A body handed in (a mail's selected text as HTML, or the clipboard's text) takes the
				// place of the sample text.
				if (!string.IsNullOrEmpty(this.TemplateBody))
				{
					defaultVariant.Body=Tools.HtmlTools.ConvertHtmlToText(this.TemplateBody);
					defaultVariant.BodyHtml=this.TemplateBody;
				}

				// The variant language follows the current keyboard input language, for example
				// "de-DE".
				defaultVariant.Language=System.Windows.Forms.InputLanguage.CurrentInputLanguage.Culture.Name;
				defaultVariant.EmailTemplate=this.EmailTemplate;
				defaultVariant.ResetHasChanges();
			}
			else if(this.TemplateId.HasValue)				// do an update
			{
				this.EmailTemplate=this.DatabaseContext.EmailTemplates.First(e => e.Id==this.TemplateId);
			}
			else if(this.CopyFromTemplateId.HasValue)
			{
				EmailTemplate emailTemplate=this.DatabaseContext.EmailTemplates.First(e => e.Id==this.CopyFromTemplateId.Value);

				this.EmailTemplate=new EmailTemplate();
				this.EmailTemplate.Title=emailTemplate.Title;
				this.EmailTemplate.ShortcutText=emailTemplate.ShortcutText;
				this.EmailTemplate.FolderId=emailTemplate.FolderId;
				foreach (var variant in emailTemplate.EmailTemplateVariants)
				{
					var copyOfVariant=new EmailTemplateVariant();
					copyOfVariant.Body=variant.Body;
					copyOfVariant.BodyFormat=variant.BodyFormat;
					copyOfVariant.BodyHtml=variant.BodyHtml;
					copyOfVariant.Language=variant.Language;
					copyOfVariant.GreetingForm=variant.GreetingForm;
					copyOfVariant.Subject=variant.Subject;
					copyOfVariant.To=variant.To;
					copyOfVariant.EmailTemplate=this.EmailTemplate;
				}
			}

			// A folder id handed in overrides the folder from any branch, and the flags are reset
			// so this move alone is not reported as an unsaved change.
			if(this.FolderId.HasValue)
			{
				this.EmailTemplate.FolderId=this.FolderId.Value;
				this.EmailTemplate.ResetHasChanges();
			}

			// From here on, template property changes are forwarded through
			// EmailTemplatePropertyChanged.
			this.EmailTemplate.PropertyChanged+=this.EmailTemplatePropertyChangedHandler;

			// Each Add fires the collection handler, which subscribes to the variant's property
			// changes. These variants are not recorded as new, so Save does not insert them.
			foreach(var variant in this.EmailTemplate.EmailTemplateVariants)
			{
				this.Variants.Add(variant);
			}

			// With at least one variant the first is selected; otherwise the selection is left as
			// it is.
			if(this.EmailTemplate.EmailTemplateVariants.Any())
			{
				this.SelectedVariant=this.EmailTemplate.EmailTemplateVariants.First();
			}
		}

		/// <summary>
		/// Marks the model dirty for rich text edits and re-raises Body so bound views refresh.
		/// </summary>
		public void OnBodyRichTextHasChanged()
		{
			this.hasChanges=true;
			this.OnPropertyChanged("Body");
		}

		/// <summary>
		/// Builds a read-only sample recipient with fixed example values, so Save can test-render
		/// every variant without real mail data. These are a formal greeting, unknown gender, a
		/// morning greeting, and the current time and input culture.
		/// </summary>
		private EmailTemplateModel CreateEmailTemplateModel()
		{
			EmailTemplateModel emailTemplateModel = new EmailTemplateModel();

			emailTemplateModel.IsReadOnly = true;

			emailTemplateModel.MailReceiverAddress = LOC.Get(new LocString(Localization.Localization.TEXT_EXAMPLE_EMAIL));

			emailTemplateModel.CurrentDate = DateTime.Now;

			emailTemplateModel.GreetingEnabled = true;

			emailTemplateModel.GreetingTime = LOC.Get(new LocString(Localization.Localization.TEXT_MORNING));

			emailTemplateModel.GreetingTimeMorning = LOC.Get(new LocString(Localization.Localization.TEXT_MORNING));

			emailTemplateModel.GreetingTimeEvening = LOC.Get(new LocString(Localization.Localization.TEXT_EVENING));

			emailTemplateModel.GreetingTimeNight = LOC.Get(new LocString(Localization.Localization.TEXT_NIGHT));

			emailTemplateModel.Gender = Gender.Unknown;

			emailTemplateModel.Company = LOC.Get(new LocString(Localization.Localization.TEXT_EXAMPLE_ORGANISATION));

			emailTemplateModel.GreetingForm = GreetingForm.Formal;

			emailTemplateModel.CultureId = System.Windows.Forms.InputLanguage.CurrentInputLanguage.Culture;
			return emailTemplateModel;
		}

		/// <summary>
		/// A Body change on the template is also reported as this model's own Body property. Every
		/// change is then forwarded with the same property name, but with this model as sender.
		/// </summary>
		private void EmailTemplatePropertyChangedHandler(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Body")
				this.OnPropertyChanged("Body");
			this.OnEmailTemplatePropertyChanged(e.PropertyName);
		}

		/// <summary>
		/// Same forwarding as for the template, but for variants in Variants, through
		/// EmailTemplateVariantPropertyChanged.
		/// </summary>
		private void EmailVariantPropertyChangedHandler(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Body")
			{
				this.OnPropertyChanged("Body");
			}
			this.OnEmailTemplateVariantPropertyChanged(e.PropertyName);
		}

		/// <summary>
		/// Subfolders and templates share one position sequence inside a folder, so the result is
		/// one past the highest of both. With subfolders at 0 and 1 and templates at 2 and 5 it
		/// returns 6; an empty folder gives 0.
		/// </summary>
		private int GenerateEmailTemplatePosition(EmailTemplateFolder folder)
		{
			IEnumerable<int> folderPositions = from emailTemplateFolder in folder.EmailTemplateFolders
			                                   select emailTemplateFolder.Position;
			IEnumerable<int> templatePositions = from emailTemplate in folder.EmailTemplates
			                                     select emailTemplate.Position;
			List<int> allPositions = folderPositions.Concat(templatePositions).ToList();
			if (allPositions.Any<int>())
				return allPositions.Max() + 1;
			else
				return 0;
		}

        /// <summary>
        /// Add or update a template and their variants using a transaction scope
        /// </summary>
        /// <returns><code>True</code>if it succeded, <code>false</code> on error</returns>
		public bool Save()
		{
			// Errors from a previous attempt are cleared first. Each check below returns false at
			// its first failing stage, so later stages run only when earlier ones pass.
			this.ValidationErrors.Clear();
			if (this.Variants.None<EmailTemplateVariant>())
			{
				LocString locstring=new LocString(Localization.Localization.TEXT_NO_VARIANTS_NARRATIVE);
				this.ValidationErrors.Add(new ValidationError(null,null,LOC.Get(locstring)));
				return false;
			}
			if (!this.EmailTemplate.Validate())
			{
				this.ValidationErrors.AddRange(this.EmailTemplate.ValidationErrors);
				return false;
			}
			// Every variant is validated; once any is invalid, errors from every variant are
			// collected, not just the first.
			if (this.Variants.Count(d => !d.Validate()) > 0)
			{
				foreach (var emailTemplateVariant in this.Variants)
				{
					this.ValidationErrors.AddRange(emailTemplateVariant.ValidationErrors);
				}
				return false;
			}

			// One sample model is shared by every render.
			EmailTemplateModel sampleModel=this.CreateEmailTemplateModel();
			foreach (var variant in this.Variants)
			{
				string txt;
				// Plain text variants render their Body; HTML variants render the text converted
				// from BodyHtml. Any other format throws, and the exception leaves Save.
				switch (variant.BodyFormatAsEnum)
				{
					case TextFormat.PlainText:
						txt=variant.Body;
						break;
					case TextFormat.Html:
						txt=Tools.HtmlTools.ConvertHtmlToText(variant.BodyHtml);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}

				TemplateRenderResult templateRenderResult=this.TemplateService.RenderTemplate(txt,sampleModel,true);

				// Checking stops at the first variant with render errors. The message is the
				// localized narrative followed by each error on its own line, attached to that
				// variant's Title field.
				if (templateRenderResult.HasErrors)
				{
					LocString locstring=new LocString(Localization.Localization.TEXT_SYNTAX_ERROR_NARRATIVE);
					string message=LOC.Get(locstring)+Environment.NewLine+string.Join(Environment.NewLine,templateRenderResult.Errors);
					this.ValidationErrors.Add(new ValidationError(variant,"Title",message));
					return false;
				}
			}

			// Without TemplateId the template is new, a copy included, so it is placed at the end
			// of its folder and queued for insertion.
			if (!this.TemplateId.HasValue)
			{
				EmailTemplateFolder folder=this.DatabaseContext.EmailTemplateFolders.First(d => d.Id==this.EmailTemplate.FolderId);
				this.EmailTemplate.Position=this.GenerateEmailTemplatePosition(folder);
				this.DatabaseContext.EmailTemplates.InsertOnSubmit(this.EmailTemplate);
			}
			else
			{
				// The stored state is compared with the edited one. Only a folder change moves the
				// template to the end of its new folder; otherwise it keeps its position.
				EmailTemplate template=this.DatabaseContext.EmailTemplates.GetOriginalEntityState(this.EmailTemplate);

				if (template.FolderId!=this.EmailTemplate.FolderId)
				{
					EmailTemplateFolder emailTemplateFolder=this.DatabaseContext.EmailTemplateFolders.First(e => e.Id==this.EmailTemplate.FolderId);
					this.EmailTemplate.Position=this.GenerateEmailTemplatePosition(emailTemplateFolder);
				}
			}

			foreach (var emailTemplateVariant in this.newEmailTemplateVariants)		// add new variants
			{
				emailTemplateVariant.EmailTemplate=this.EmailTemplate;
				this.DatabaseContext.EmailTemplateVariants.InsertOnSubmit(emailTemplateVariant);
			}

			foreach (var emailTemplateVariant in this.deletedEmailTemplateVariants)		// delete removed variants
			{
				this.DatabaseContext.EmailTemplateVariants.DeleteOnSubmit(emailTemplateVariant);
			}

			// SubmitChanges writes the inserts and deletes queued above inside this transaction.
			// If SubmitChanges or Commit throws, the exception leaves Save after the transaction
			// is disposed, and the flags and pending lists keep their values.
			IDatabaseTransaction databaseTransaction=this.DatabaseContext.BeginTransaction(true);
			try
			{
				this.DatabaseContext.SubmitChanges();
				databaseTransaction.Commit();
				this.hasChanges=false;
				this.EmailTemplate.ResetHasChanges();

				foreach (var emailTemplateVariant in this.Variants)
				{
					emailTemplateVariant.ResetHasChanges();
				}

				// Storing the saved id makes a later Save take the update path instead of
				// inserting the template again. The pending lists are cleared so the same variants
				// are not inserted or deleted twice.
				this.TemplateId=this.EmailTemplate.Id;
				this.newEmailTemplateVariants.Clear();
				this.deletedEmailTemplateVariants.Clear();
			}
			finally
			{
				if (databaseTransaction != null)
					databaseTransaction.Dispose();
			}
			// Records the folder the template was actually saved in.
			this.FolderId=this.EmailTemplate.FolderId;
            return true;
        }

		/// <summary>
		/// Forwards with this model as sender; nothing is raised when no handler is attached.
		/// </summary>
		protected virtual void OnEmailTemplatePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler=this.EmailTemplatePropertyChanged;
			if (handler!=null)
				handler(this,new PropertyChangedEventArgs(propertyName));
		}

		protected virtual void OnEmailTemplateVariantPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler=this.EmailTemplateVariantPropertyChanged;
			if (handler!=null)
				handler(this,new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Only Add and Remove are handled: added variants get the property handler and removed
		/// ones lose it. Other actions such as Reset leave subscriptions unchanged.
		/// </summary>
		private void OnEmailTemplateVariantsChanged(object sender,NotifyCollectionChangedEventArgs e)
		{
			if (e.Action==NotifyCollectionChangedAction.Add)
			{
				foreach(var addedVariant in e.NewItems.OfType<EmailTemplateVariant>())
				{
					addedVariant.PropertyChanged+=this.EmailVariantPropertyChangedHandler;
				}
			}
			else if(e.Action==NotifyCollectionChangedAction.Remove)
			{
				foreach(var removedVariant in e.OldItems.OfType<EmailTemplateVariant>())
				{
					removedVariant.PropertyChanged-=this.EmailVariantPropertyChangedHandler;
				}
			}
		}

		protected virtual void OnSelectedVariantChanged()
		{
			EventHandler eventHandler=this.SelectedVariantChanged;
			if (eventHandler!=null)
				eventHandler(this,EventArgs.Empty);
		}

		/// <summary>
		/// Raised before the field changes, so handlers still read the old selection from
		/// SelectedVariant.
		/// </summary>
		protected virtual void OnSelectedVariantChanging()
		{
			EventHandler eventHandler=this.SelectedVariantChanging;
			if (eventHandler!=null)
				eventHandler(this,EventArgs.Empty);
		}

		/// <summary>
		/// Disposes the injected database context when one was set.
		/// </summary>
		public void Dispose()
		{
			if (this.DatabaseContext!=null)
				this.DatabaseContext.Dispose();
		}

		#endregion

		#region Indexed properties

		public long? CopyFromTemplateId
		{
			get
			{
				return this.copyFromTemplateId;
			}
			set
			{
				this.copyFromTemplateId=value;
			}
		}

		/// <summary>
		/// The user settings the sample text of a new template depends on.
		/// </summary>
		public TemplateSampleSettings SampleSettings
		{
			get
			{
				// A new settings object is built on every read, so it reflects the settings at
				// that moment.
				return new TemplateSampleSettings(this.SettingsService);
			}
		}

		/// <summary>
		/// Unity sets the properties marked Dependency when it resolves or builds up this model.
		/// </summary>
		[Dependency]
		public ISettingsService SettingsService { get; set; }

		[Dependency]
		public IDatabaseContext DatabaseContext
		{
			get
			{
				return this.databaseContext;
			}
			set
			{
				this.databaseContext=value;
			}
		}

		public EmailTemplate EmailTemplate
		{
			get
			{
				return this.emailTemplate;
			}
			set
			{
				this.emailTemplate=value;
			}
		}

		public long? FolderId
		{
			get
			{
				return this.folderId;
			}
			set
			{
				this.folderId=value;
			}
		}

		public bool HasChanges
		{
			get
			{
				// True when the local flag is set, the template changed, any of its variants
				// changed, or any insert or delete is pending. It reads EmailTemplate, so it needs
				// Initialize first.
				if (this.hasChanges==false)
					if (!this.EmailTemplate.HasChanges)
						if (this.EmailTemplate.EmailTemplateVariants.Any(d => d.HasChanges)==false && this.deletedEmailTemplateVariants.Any()==false)
							return this.newEmailTemplateVariants.Any();
				return true;
			}
		}

		public EmailTemplateVariant SelectedVariant
		{
			get
			{
				return this.selectedEmailTemplateVariant;
			}
			set
			{
				// Setting the same reference does nothing. Otherwise the order is Changing, store,
				// PropertyChanged, Changed.
				if (value!=this.selectedEmailTemplateVariant)
				{
					this.OnSelectedVariantChanging();
					this.selectedEmailTemplateVariant=value;
					this.OnPropertyChanged("SelectedVariant");
					this.OnSelectedVariantChanged();
				}
			}
		}

		public string TemplateBody
		{
			get
			{
				return this.templateBody;
			}
			set
			{
				this.templateBody=value;
			}
		}

		/// <summary>
		/// Save sets this after an insert, so it also tells whether the template is already stored.
		/// </summary>
		public long? TemplateId
		{
			get
			{
				return this.templateId;
			}
			set
			{
				this.templateId=value;
			}
		}

		[Dependency]
		public TemplateService TemplateService
		{
			get
			{
				return this.templateService;
			}
			set
			{
				this.templateService=value;
			}
		}

		/// <summary>
		/// Filled by Save. The no-variants error is tied to no variant or field, and render errors
		/// name their variant and the Title field.
		/// </summary>
		public ObservableCollection<ValidationError> ValidationErrors
		{
			get
			{
				return this.validationErrors;
			}
		}

		public ObservableCollection<EmailTemplateVariant> Variants
		{
			get
			{
				return this.emailTemplateVariants;
			}
		}

		/// <summary>
		/// Both property events carry the template's or variant's property name but this model as
		/// sender, so the sender alone does not tell which variant changed.
		/// </summary>
		public event PropertyChangedEventHandler EmailTemplatePropertyChanged;

		public event PropertyChangedEventHandler EmailTemplateVariantPropertyChanged;

		public event EventHandler SelectedVariantChanged;

		public event EventHandler SelectedVariantChanging;

		#endregion
	}
}
