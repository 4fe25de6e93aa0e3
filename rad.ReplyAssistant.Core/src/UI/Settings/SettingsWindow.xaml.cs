/*
 * Code-behind for the settings window. The constructor enters the general language scope, and
 * OnClosed leaves it. OnLoaded hooks the model's events, bootstraps the settings, binds the model
 * and subscribes to the static DatabaseContext.EntitiesChanged event, which OnClosed removes
 * again. The OK and Cancel buttons set suppressComboBoxRefresh while saving and closing, so entity
 * changes raised in that window of time don't rebuild the three template combo boxes. Backup saves
 * first and then writes the chosen file. Restore may ask for confirmation, then saves, closes and
 * restores.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Unity;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.UI.Components;
using rad.ReplyAssistant.Core.UI.Model;
using rad.ReplyAssistant.Core.UI.Settings;
using rad.ReplyAssistant.Core.UI.Templating;

namespace rad.ReplyAssistant.Core.UI.Settings
{
	public partial class SettingsWindow:WindowBase
	{

		#region Constructors

		public SettingsWindow()
		{
			// Paired with LeaveLanguageScope in OnClosed, so each open and close of the window
			// balances the scope.
			AddIn.Instance.EnterLanguageScope(AddInConstants.Strings.Languages_GeneralLanguage);

			this.InitializeComponent();
		}

		#endregion

		#region Fields

		/// <summary>
		/// True only while OK or Cancel is saving and closing. Any EntitiesChanged event raised
		/// during that time is ignored.
		/// </summary>
		private bool suppressComboBoxRefresh;

		#endregion


		#region Properties

		[Dependency]
		public EditEmailTemplateWindowManager EditEmailTemplateWindowManager { get; set; }

		[Dependency]
		public SettingsWindowModel Model { get; set; }

		[Dependency]
		public ISettingsService SettingsService { get; set; }

		#endregion

		#region EventHandling

		private void BackupDataButton_OnClick(object sender, RoutedEventArgs e)
		{
			// Persists the model before backing up, so the backup runs after the current edits are
			// saved.
			this.Save();

			var dialog = new Microsoft.Win32.SaveFileDialog();
			// Proposes only the database's file name, without its directory. For example,
			// "C:\data\x.db" becomes "x.db".
			dialog.FileName = System.IO.Path.GetFileName(this.Model.DatabaseFilePath);
			// ShowDialog returns bool?, so both false and null count as a cancel.
			if (dialog.ShowDialog(this) != true) { return; }

			this.Model.BackupSettingsAndTemplates(dialog.FileName);
		}


		private void CancelButton_OnClick(object sender, RoutedEventArgs e)
		{
			this.suppressComboBoxRefresh = true;

			Close();

			// Reset after Close returns, in case the window stays open.
			this.suppressComboBoxRefresh = false;
		}


		private void DatabaseContextOnEntitiesChanged(object sender, EntitiesChangedEventArgs entitiesChangedEventArgs)
		{
			if (this.suppressComboBoxRefresh) { return; }

			this.ReplyTemplateComboBox.UpdateItems();
			this.FollowUpTemplateComboBox.UpdateItems();
			this.ClosingTemplateComboBox.UpdateItems();
		}


		private void ModelOnActionRequested(object sender, ViewModelActionRequestEventArgs viewModelActionRequestEventArgs)
		{
			switch (viewModelActionRequestEventArgs.ActionName)
			{
				case ViewModelActionType.GoBack:
					// Runs Close on the window's dispatcher thread, so the request can be raised
					// from any thread.
					this.Dispatcher.Invoke(new System.Action(Close));
					break;
			}
		}


		private void ModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
		{
			switch (propertyChangedEventArgs.PropertyName)
			{
				case nameof(SettingsWindowModel.DatabaseEntry):
				case nameof(SettingsWindowModel.DatabaseFileSize):
					// Recomputed whenever either part changes. For example, entry "x.db" and size
					// "2 MB" give "x.db (2 MB)".
					this.Model.DatabasePath = string.Format("{0} ({1})", this.Model.DatabaseEntry, this.Model.DatabaseFileSize);
					break;
			}
		}


		private void OkayButton_OnClick(object sender, RoutedEventArgs e)
		{
			this.suppressComboBoxRefresh = true;

			// Save returns true after Model.Save completes, so the window closes whenever
			// Model.Save doesn't throw.
			if (this.Save())
			{
				Close();
			}

			this.suppressComboBoxRefresh = false;
		}


		private void OnClosed(object sender, System.EventArgs e)
		{
			// Removes the handler from the static event. Otherwise the closed window would stay
			// referenced and keep refreshing its combo boxes.
			DatabaseContext.EntitiesChanged -= this.DatabaseContextOnEntitiesChanged;
			this.TemplatesTree.OnClosed();
			AddIn.Instance.LeaveLanguageScope(AddInConstants.Strings.Languages_GeneralLanguage);
		}


		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// proxy model actions
			this.Model.ActionRequested += this.ModelOnActionRequested;

			// Handlers are attached before BootstrapSettings, so property changes raised while
			// bootstrapping reach them.
			this.Model.SalutationsSettingsModel.PropertyChanged += this.SalutationsSettingsModelOnPropertyChanged;
			this.Model.PropertyChanged += this.ModelOnPropertyChanged;

			this.Model.BootstrapSettings();

			// Set after bootstrapping, so the bindings start from the loaded values.
			this.DataContext = Model;

			this.TemplatesTree.OnLoaded();

			DatabaseContext.EntitiesChanged += this.DatabaseContextOnEntitiesChanged;
		}


		private void OpenDatabaseLocationButton_OnClick(object sender, RoutedEventArgs e)
		{
			this.Model.OpenDatabaseLocation();
		}


		private void OpenFirstStartWindowButton_OnClick(object sender, RoutedEventArgs e)
		{
			FirstStartWindow window = null;

			window = DependencyManager.Container.Resolve<FirstStartWindow>();
			window.ShowDialog();
		}


		private void RestoreDataButton_OnClick(object sender, RoutedEventArgs e)
		{
			// Confirmation is needed only when a language other than the general one has at least
			// one template.
			if (AddIn.Instance.AllTemplateCounts.Any(x => x.Key != AddInConstants.Strings.Languages_GeneralLanguage && x.Value > 0))
			{
				// show information
				var question = new LocString();
				question.Append("ReplaceExistingDb");
				question.Append("DoYouWantToContinue");
				var text = question.ToString();

				var caption = new LocString();
				caption.Append("Question");
				caption.Append("Information");

				if (MessageBox.Show(text, caption.ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
				{
					return;
				}
			}

			var dialog = new Microsoft.Win32.OpenFileDialog();
			dialog.CheckFileExists = true;
			if (dialog.ShowDialog(this) != true) { return; }

			// The window is saved and closed before the restore runs. By then OnClosed has already
			// detached from EntitiesChanged.
			this.Save();
			Close();

			this.Model.RestoreSettingsAndTemplates(dialog.FileName);
		}


		private void SalutationsSettingsModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
		{
			switch (propertyChangedEventArgs.PropertyName)
			{
				case nameof(SalutationsSettingsModel.ActiveProfileCategory):
					this.SetTextBoxStates();
					break;
			}
		}


		private bool Save()
		{
			this.Model.Save();
			return true;
		}


		private void TemplatesTreeView_OnTemplateDoubleClicked(object sender, TemplateEventArgs e)
		{
			// Opens the editor for the clicked template's id, with the other three arguments left
			// null.
			this.EditEmailTemplateWindowManager.OpenEditWindow(e.TemplateId, null, null, null);
		}


		private void SetTextBoxStates()
		{
			// Temporal profiles disable both the salutation and sign-off boxes. Every other
			// category enables them.
			if (this.Model.SalutationsSettingsModel.ActiveProfileCategory == ProfileCategory.Temporal)
			{
				SalutationTextBox.IsEnabled = false;
				SignOffTextBox.IsEnabled = false;
			}
			else
			{
				SalutationTextBox.IsEnabled = true;
				SignOffTextBox.IsEnabled = true;
			}
		}

		#endregion
	}
}
