/*
 * Code-behind for a WPF window that sends one mail to many recipients, handing nearly all work to
 * a BulkSendMailWindowModel taken from the dependency container. On load the window makes the
 * model its data context, subscribes to its property-change and action-request events, picks the
 * default recipient source and fills both grid views. After that, each model property change is
 * queued onto the window's dispatcher, where it switches the visual state, refreshes the preview
 * browser and re-applies the file chooser settings. Button handlers forward to the model, and
 * closing is refused while the model reports it can cancel. Each handler and property accessor
 * logs its exception with its arguments and rethrows it.
 */
namespace rad.ReplyAssistant.Core.UI.BulkSendMail
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Reflection;
	using System.Windows;
	using Unity;
	using Telerik.Windows.Controls;
	using rad.ReplyAssistant.Core.Export;
	using rad.ReplyAssistant.Core.Localization;
	using rad.ReplyAssistant.Core.Logging;
	using rad.ReplyAssistant.Core.Tools;
	using rad.ReplyAssistant.Core.UI.Components;
	using rad.ReplyAssistant.Core.UI.Model;

	/// <summary>
	/// Interaction logic for BulkSendMailWindow.xaml.
	/// </summary>
	public partial class BulkSendMailWindow
	{
		private static readonly Logger logger = LogManager.GetLogger( typeof( BulkSendMailWindow ) );

		private readonly BulkSendMailWindowModel model;
		private ExportManager exportManager;

		/// <summary>
		/// Initializes a new instance of the <see cref="BulkSendMailWindow"/> class.
		/// </summary>
		public BulkSendMailWindow()
		{
			logger.Trace( MethodInfo.GetCurrentMethod() );
			this.InitializeComponent();
			// The model is resolved here but not wired to the window until OnLoaded, so changes it
			// raises before Loaded do not reach the window.
			this.model = DependencyManager.Container.Resolve<BulkSendMailWindowModel>();
		}

		/// <summary>
		/// Sets the mail item.
		/// </summary>
		public Microsoft.Office.Interop.Outlook.MailItem MailItem
		{
			// Write-only; the mail is passed straight to the model, and a failure is logged
			// together with the value.
			set
			{
				try
				{
					this.model.MailItem = value;
				}
				catch ( Exception exception )
				{
					logger.Error( exception, this, value );
					throw;
				}
			}
		}

		/// <summary>
		/// While the model can cancel, a click only cancels and leaves the window open; a later
		/// click, once CanCancel is false, closes it through OnClosing.
		/// </summary>
		private void CancelButton_OnClick( object sender, RoutedEventArgs e )
		{
			try
			{
				if ( this.model.CanCancel() )
				{
					this.model.Cancel();
					return;
				}
				this.Close();
			}
			catch ( Exception exception )
			{
				logger.Error( exception, this, sender, e );
				throw;
			}
		}

		/// <summary>
		/// Gets or sets the export manager.
		/// </summary>
		[Dependency]
		public ExportManager ExportManager
		{
			// The Dependency attribute lets the Unity container set this property when it builds
			// up the window; the accessors only read and write the backing field.
			get
			{
				try
				{
					return this.exportManager;
				}
				catch ( Exception exception )
				{
					logger.Error( exception, this );
					throw;
				}
			}
			set
			{
				try
				{
					this.exportManager = value;
				}
				catch ( Exception exception )
				{
					logger.Error( exception, this, value );
					throw;
				}
			}
		}

		/// <summary>
		/// Called on the dispatcher from ModelOnPropertyChanged whenever CurrentStep changes.
		/// </summary>
		private void GotoPart()
		{
			try
			{
				// The state name is "Part" followed by the model's step, so step 2 gives "Part2".
				// A visual state with that exact name must exist under rootGrid, or no transition
				// happens.
				VisualStateManager.GoToElementState( this.rootGrid, "Part" + this.model.CurrentStep, true );
			}
			catch ( Exception exception )
			{
				logger.Error( exception, this );
				throw;
			}
		}

		/// <summary>
		/// Runs after load and again after every model property change, so buttons, panels and
		/// filter always follow the current recipient source.
		/// </summary>
		private void SetFileChooserFilter()
		{
			// Declared outside the try so the catch can log them; at most the one matching the
			// current source is built.
			LocString csvFileFilter = default( LocString );
			LocString excelFileFilter = default( LocString );
			LocString plainTextFileFilter = default( LocString );
			try
			{
				// Imported recipients cannot be removed one by one, and databound recipients
				// cannot be added to by hand.
				this.removeSelectedButton.IsEnabled = !this.model.RecipientsAreImported();
				this.addRecipientButton.IsEnabled = !this.model.RecipientsAreDatabound();
				// The address panel shows only for address-book contacts and the file panel only
				// for the file sources.
				this.contactsDockPanel.Visibility = this.model.RecipientsSource == BulkSendMailRecipientsSource.Outlook
					? Visibility.Visible
					: Visibility.Collapsed;
				this.fileDockPanel.Visibility = this.model.RecipientsSource == BulkSendMailRecipientsSource.CommaSeparatedValuesFile
					|| this.model.RecipientsSource == BulkSendMailRecipientsSource.ExcelFile
					|| this.model.RecipientsSource == BulkSendMailRecipientsSource.PlainTextFile
					? Visibility.Visible
					: Visibility.Collapsed;
				// No case matches the Outlook source, so the chooser keeps whatever filter and
				// extension it had before.
				switch ( this.model.RecipientsSource )
				{
					case BulkSendMailRecipientsSource.CommaSeparatedValuesFile:
						csvFileFilter = new LocString();
						csvFileFilter.SetKey( "CommaSeparatedValuesFileFilter" );
						// The same key is looked up directly and set as the default value before
						// Value is read into the filter.
						csvFileFilter.DefaultValue = LocalizationManager.Manager.GetString( "CommaSeparatedValuesFileFilter" );
						this.fileChooser.Filter = csvFileFilter.Value;
						// Takes the first allowed extension; an empty list throws here, and the
						// exception is logged and rethrown.
						this.fileChooser.DefaultExtension = this.model.RecipientsFileAllowedExtensions[ 0 ];
						break;

					case BulkSendMailRecipientsSource.ExcelFile:
						excelFileFilter = new LocString();
						excelFileFilter.SetKey( "ExcelFileFilter" );
						excelFileFilter.DefaultValue = LocalizationManager.Manager.GetString( "ExcelFileFilter" );
						this.fileChooser.Filter = excelFileFilter.Value;
						this.fileChooser.DefaultExtension = this.model.RecipientsFileAllowedExtensions[ 0 ];
						break;

					case BulkSendMailRecipientsSource.PlainTextFile:
						plainTextFileFilter = new LocString();
						plainTextFileFilter.SetKey( "PlainTextFileFilter" );
						plainTextFileFilter.DefaultValue = LocalizationManager.Manager.GetString( "PlainTextFileFilter" );
						this.fileChooser.Filter = plainTextFileFilter.Value;
						this.fileChooser.DefaultExtension = this.model.RecipientsFileAllowedExtensions[ 0 ];
						break;
				}
			}
			catch ( Exception exception )
			{
				logger.Error( exception, this, csvFileFilter, excelFileFilter, plainTextFileFilter );
				throw;
			}
		}

		private void OnClosed( object sender, EventArgs e )
		{
			try
			{
				// Tears down what the container built up on this window, such as the injected
				// ExportManager.
				DependencyManager.Current.Teardown( this );
			}
			catch ( Exception exception )
			{
				logger.Error( exception, this, sender, e );
				throw;
			}
		}

		private void OnLoaded( object sender, RoutedEventArgs e )
		{
			try
			{
				// DataContext and Dispatcher are set before the event subscriptions, so model
				// notifications that arrive later can be marshalled onto this window's thread.
				this.DataContext = this.model;
				this.model.Dispatcher = this.Dispatcher;
				this.model.PropertyChanged += this.ModelOnPropertyChanged;
				this.model.ActionRequested += this.ModelOnActionRequested;
				// Registers Close as a requested action, which ModelOnActionRequested then
				// receives.
				this.model.AddRequestedAction( ViewModelAction.Close );
				this.model.SetThreadingOptions( ViewModelAction.CommitSend );
				this.model.TargetWindow = typeof( BulkSendMailWindow ).Assembly.GetName().Name;
				this.model.Load( "ReplyAssistant.Core/Export/BulkSendMailWindow" );
				this.model.ContactsSource = BulkSendMailRecipientsSource.CommaSeparatedValuesFile;
				// Setting the source may raise PropertyChanged, which only queues a refresh; the
				// direct SetFileChooserFilter call at the end applies the settings at once.
				this.model.RecipientsSource = BulkSendMailRecipientsSource.ExcelFile;
				// The combo box offers only the three file sources; Outlook contacts are not in
				// the list.
				this.fileSourceComboBox.ItemsSource = new[] { BulkSendMailRecipientsSource.CommaSeparatedValuesFile, BulkSendMailRecipientsSource.ExcelFile, BulkSendMailRecipientsSource.PlainTextFile };
				this.model.FillRecipientsGridView( this.recipientsGridView );
				this.model.FillTestRecipientsGridView( this.previewGridView );
				this.model.UpdateGlobalizationProperties();
				this.SetFileChooserFilter();
			}
			catch ( Exception exception )
			{
				logger.Error( exception, this, sender, e );
				throw;
			}
		}

		private void ModelOnActionRequested( object sender, ViewModelActionRequestEventArgs viewModelActionRequestEventArgs )
		{
			try
			{
				// Only Close is handled; setting DialogResult closes a window shown with
				// ShowDialog and passes through OnClosing first.
				if ( viewModelActionRequestEventArgs.ActionName == ViewModelAction.Close )
				{
					this.DialogResult = true;
				}
			}
			catch ( Exception exception )
			{
				logger.Error( exception, this, sender, viewModelActionRequestEventArgs );
				throw;
			}
		}

		private void ModelOnPropertyChanged( object sender, PropertyChangedEventArgs propertyChangedEventArgs )
		{
			try
			{
				// The change may come from the model's worker thread; BeginInvoke queues the work
				// onto the UI thread and returns without waiting.
				this.Dispatcher.BeginInvoke( new Action( () =>
				{
					if ( propertyChangedEventArgs.PropertyName == "CurrentStep" )
					{
						this.GotoPart();
					}
					if ( propertyChangedEventArgs.PropertyName == "CurrentPreviewMailBody" )
					{
						this.previewBrowser.NavigateToString( this.model.CurrentPreviewMailBody );
					}
					// Runs for every property name, including ones that have nothing to do with
					// the file chooser.
					this.SetFileChooserFilter();
				} ), new object[ 0 ] );
			}
			catch ( Exception exception )
			{
				logger.Error( exception, this, sender, propertyChangedEventArgs );
				throw;
			}
		}

		private void AddRecipientsFromOutlookButton_OnClick( object sender, RoutedEventArgs e )
		{
			try
			{
				// The add method is passed as a delegate, and DoAddRecipientsAction decides how
				// and when to run it.
				this.model.DoAddRecipientsAction( this.model.AddRecipientsFromOutlookContacts );
			}
			catch ( Exception exception )
			{
				logger.Error( exception, this, sender, e );
				throw;
			}
		}

		private void AddRecipientsFromFileButton_OnClick( object sender, RoutedEventArgs e )
		{
			try
			{
				this.model.DoAddRecipientsAction( this.model.AddRecipientsFromFile );
			}
			catch ( Exception exception )
			{
				logger.Error( exception, this, sender, e );
				throw;
			}
		}

		private void OnClosing( object sender, CancelEventArgs e )
		{
			try
			{
				// This blocks both the title-bar close and Close() calls while the model can
				// cancel; the user must cancel first with the cancel button.
				if ( this.model.CanCancel() )
				{
					e.Cancel = true;
					return;
				}
				// Reached only once closing is allowed, so the model is closed just before the
				// window goes.
				this.model.Close();
			}
			catch ( Exception exception )
			{
				logger.Error( exception, this, sender, e );
				throw;
			}
		}

		private void CloseButton_OnClick( object sender, RoutedEventArgs e )
		{
			try
			{
				this.Close();
			}
			catch ( Exception exception )
			{
				logger.Error( exception, this, sender, e );
				throw;
			}
		}

		private void AddRecipientsFromInternetButton_OnClick( object sender, RoutedEventArgs e )
		{
			try
			{
				this.model.DoAddRecipientsAction( this.model.AddRecipientsFromInternetSource );
			}
			catch ( Exception exception )
			{
				logger.Error( exception, this, sender, e );
				throw;
			}
		}

		private void AddRecipientButton_OnClick( object sender, RoutedEventArgs e )
		{
			BulkSendMailRecipient recipient = default( BulkSendMailRecipient );
			try
			{
				// The new empty recipient is made current and selected so that BeginEdit opens
				// that row for editing.
				recipient = new BulkSendMailRecipient();
				this.model.Recipients.Add( recipient );
				this.recipientsGridView.CurrentItem = recipient;
				this.recipientsGridView.SelectedItem = recipient;
				this.recipientsGridView.BeginEdit();
			}
			catch ( Exception exception )
			{
				logger.Error( exception, this, sender, e, recipient );
				throw;
			}
		}

		private void RemoveSelectedRecipientsButton_OnClick( object sender, RoutedEventArgs e )
		{
			IDisposable deferRefreshMainViewRecipients = default( IDisposable );
			IDisposable deferRefreshTestViewRecipients = default( IDisposable );
			BulkSendMailRecipient _recipient = default( BulkSendMailRecipient );
			try
			{
				// Both grids defer refreshing so that removing several recipients redraws each
				// view only once, when the deferrals are disposed in the finally block.
				deferRefreshMainViewRecipients = this.recipientsGridView.DeferRefresh();
				deferRefreshTestViewRecipients = this.previewGridView.DeferRefresh();
				// ToList copies the selection first, because removing from Recipients can change
				// SelectedItems while it is being enumerated.
				foreach ( var recipient in this.recipientsGridView.SelectedItems.OfType<BulkSendMailRecipient>().ToList() )
				{
					// Holds the recipient being removed so the catch can log the one that failed.
					_recipient = recipient;
					this.model.Recipients.Remove( recipient );
				}
			}
			catch ( Exception exception )
			{
				logger.Error( exception, this, sender, e, deferRefreshMainViewRecipients, deferRefreshTestViewRecipients, _recipient );
				throw;
			}
			finally
			{
				deferRefreshTestViewRecipients?.Dispose();
				deferRefreshMainViewRecipients?.Dispose();
			}
		}

		private void SendButton_OnClick( object sender, RoutedEventArgs e )
		{
			try
			{
				// One mail per recipient, sent by the model's worker (SetThreadingOptions above).
				this.model.StartBulkSend();
			}
			catch ( Exception exception )
			{
				logger.Error( exception, this, sender, e );
				throw;
			}
		}

		private void AddRecipientsFromClipboardButton_OnClick( object sender, RoutedEventArgs e )
		{
			try
			{
				this.model.DoAddRecipientsAction( this.model.AddRecipientsFromClipboard );
			}
			catch ( Exception exception )
			{
				logger.Error( exception, this, sender, e );
				throw;
			}
		}
	}
}
