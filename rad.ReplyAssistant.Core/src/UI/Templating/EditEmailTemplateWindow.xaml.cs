using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Unity;
using rad.ReplyAssistant.Core.Database;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Model;
using rad.ReplyAssistant.Core.Tools;
using ReflectionHelper = rad.ReplyAssistant.Core.Tools.ReflectionHelper;
using rad.ReplyAssistant.Core.UI.Components;
using rad.ReplyAssistant.Core.UI.Templating.Fields;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders.Html;
using Telerik.Windows.Documents.FormatProviders.Txt;
using Telerik.Windows.Documents.Model;

namespace rad.ReplyAssistant.Core.UI.Templating
{
  public partial class EditEmailTemplateWindow
  {
    #region Fields
    /// <summary>
    /// The name the window is counted under in WindowManager while it is open.
    /// </summary>
    private const string EditEmailTemplateWindowId = "EditEmailTemplateWindow";
    private RadRichTextBox _bodyRichTextBox;
    private bool _dontCheckRichTextBoxes;
    private bool _dontCheckTextBoxes;
    private FrameworkElement _focusedElement;
    private bool _suppressUnsavedChangesWarning;
    private bool _isChangingSelectedTab;
    private HtmlFormatProvider _htmlFormatProvider;
    private EditEmailTemplateWindowManager _editEmailTemplateWindowManager;
    private bool _isTemplateSaved;
    private EditEmailTemplateWindowModel _model;
    private OfficeHelper _officeHelper;
    private TxtFormatProvider _txtFormatProvider;
    #endregion

    #region Constructors
    public EditEmailTemplateWindow()
    {
      WindowManager.Current.OnWindowOpenened(EditEmailTemplateWindowId);
      InitializeComponent();
      // The busy indicator stays visible until LoadTemplate has run.
      MainPanel.Visibility = Visibility.Visible;
      SidePanel.Visibility = Visibility.Collapsed;
    }
    #endregion
 
    #region Public members
    /// <summary>
    /// Gets or sets the copy from template id.
    /// </summary>
    public long? CopyFromTemplateId
    {
      get
      {
        return Model.CopyFromTemplateId;
      }

      set
      {
        Model.CopyFromTemplateId = value;
      }
    }

    /// <summary>
    /// Gets or sets the edit email template window manager.
    /// </summary>
    [Dependency]
    public EditEmailTemplateWindowManager EditEmailTemplateWindowManager
    {
      get
      {
        return _editEmailTemplateWindowManager;
      }

      set
      {
        _editEmailTemplateWindowManager = value;
      }
    }

    /// <summary>
    /// Gets or sets the folder id.
    /// </summary>
    public long? FolderId
    {
      get
      {
        return Model.FolderId;
      }

      set
      {
        Model.FolderId = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the template has been saved.
    /// </summary>
    public bool IsTemplateSaved
    {
      get
      {
        return _isTemplateSaved;
      }

      set
      {
        _isTemplateSaved = value;
      }
    }

    /// <summary>
    /// Gets or sets the editor for email template properties.
    /// </summary>
    [Dependency]
    public EditEmailTemplateWindowModel Model
    {
      get
      {
        return _model;
      }

      set
      {
        _model = value;
      }
    }

    /// <summary>
    /// Gets or sets the office helper.
    /// </summary>
    [Dependency]
    public OfficeHelper OfficeHelper
    {
      get
      {
        return _officeHelper;
      }

      set
      {
        _officeHelper = value;
      }
    }

    /// <summary>
    /// Gets or sets the template body.
    /// </summary>
    public string TemplateBody
    {
      get
      {
        return Model.TemplateBody;
      }

      set
      {
        Model.TemplateBody = value;
      }
    }

    /// <summary>
    /// Gets or sets the template id.
    /// </summary>
    public long? TemplateId
    {
      get
      {
        return Model.TemplateId;
      }

      set
      {
        Model.TemplateId = value;
      }
    }

    /// <summary>
    /// Does the closing of the window without saving the template.
    /// </summary>
    /// <param name="supressUnsavedChangesWarning">Whether the unsaved changes prompt is skipped.</param>
    public void Close( bool supressUnsavedChangesWarning )
    {
      // Must be set before base.Close, because OnClosing reads it during the close.
      _suppressUnsavedChangesWarning = supressUnsavedChangesWarning;
      base.Close();
    }
    #endregion
    #region Private members

    /// <summary>
    /// The body rich text box on document content changed.
    /// </summary>
    private void BodyRichTextBoxOnDocumentContentChanged(object sender, EventArgs eventArgs)
    {
      UpdateUndoRedButtonsState();
      // Undo and Redo are refreshed for every change, including imports. Only changes made outside
      // LoadRichTextDocument mark the subject or body as changed.
      if ( _dontCheckRichTextBoxes )
      {
        return;
      }

      Model.OnBodyRichTextHasChanged();
    }

    /// <summary>
    /// The body text box_ on text changed.
    /// </summary>
    private void BodyTextBox_OnTextChanged( object sender, TextChangedEventArgs e )
    {
      UpdateUndoRedButtonsState();
    }

    /// <summary>
    /// The body text tab control_ on preview selection changed.
    /// </summary>
    private void BodyTextTabControl_OnPreviewSelectionChanged( object sender, RadSelectionChangedEventArgs e )
    {
      if ( _isChangingSelectedTab )
      {
        return;
      }

      // Only rich-to-plain asks for confirmation, and Cancel is the default button. Setting
      // Handled cancels the switch and keeps the rich tab selected.
      if ( e.RemovedItems.Contains( RichTextTab ) )
      {
        if ( e.AddedItems.Contains( PlainTextTab ) )
        {
          var messageBoxText = LocManager.GetStringByKey( "LID_MB_SwitchRichTextTemplateMode" );
          var caption = LocManager.GetStringByKey( "LID_CaptionAlert" );
          var result = MessageBox.Show( messageBoxText, caption, MessageBoxButton.OKCancel,
                                        MessageBoxImage.Warning, MessageBoxResult.Cancel );
          if ( result == MessageBoxResult.Cancel )
          {
            e.Handled = true;
          }
        }
      }
    }

    /// <summary>
    /// The body text tab control_ on selection changed.
    /// </summary>
    private void BodyTextTabControl_OnSelectionChanged( object sender, RadSelectionChangedEventArgs e )
    {
      if (Model.SelectedVariant == null )
      {
        return;
      }

      // The selected tab decides the variant's body format. The branches below move content from
      // the editor being left into the one being entered.
      Model.SelectedVariant.BodyTextFormat = bodyTabControl.SelectedItem == RichTextTab ? TextFormat.Html : TextFormat.PlainText;
      if (Model.SelectedVariant.BodyTextFormat == TextFormat.Html)
      {
        if ( _bodyRichTextBox == null )
        {
          _bodyRichTextBox = new RadRichTextBox();
          var fontFamily = MainSettingsManager.EditorFontFamilyName;
          var fontSize = MainSettingsManager.EditorFontSize;
          if ( fontFamily != null && fontSize.HasValue )
          {
            try
            {
              _bodyRichTextBox.FontFamily = new FontFamily( fontFamily );
              // Same 1.3 scaling as LoadRichTextDocument. A stored 12 becomes 15.6.
              _bodyRichTextBox.FontSize = (double)(fontSize.Value*1.3M);
            }
            catch ( Exception )
            {
              _bodyRichTextBox.FontFamily = new FontFamily( "Segoe UI" );
              _bodyRichTextBox.FontSize = 11;
            }
          }
          else
          {
            _bodyRichTextBox.FontFamily = new FontFamily( "Segoe UI" );
            _bodyRichTextBox.FontSize = 11;
          }
          // Document spacing and fonts come from the imported HTML and the settings, not from the
          // control's default style.
          _bodyRichTextBox.DocumentInheritsDefaultStyleSettings = false;
          _bodyRichTextBox.IsContextMenuEnabled = false;
          _bodyRichTextBox.IsSpellCheckingEnabled = false;
          _bodyRichTextBox.IsSelectionMiniToolBarEnabled = false;
          _bodyRichTextBox.DocumentContentChanged += BodyRichTextBoxOnDocumentContentChanged;
          _bodyRichTextBox.GotKeyboardFocus += ElementOnGotKeyboardFocus;
          RichTextTab.Content = _bodyRichTextBox;

          // Set spell checking localization
          var culture = System.Reflection.Assembly.GetExecutingAssembly().GetName().CultureInfo;
          System.Globalization.CultureInfo cultureInfo;
          if ( culture.Name == "en-US" )
          {
            cultureInfo = new System.Globalization.CultureInfo( "en-GB" );
          }
          else
          {
            cultureInfo = new System.Globalization.CultureInfo( "en-US" );
          }
          _bodyRichTextBox.SpellChecker.AddDictionary( LoadDictionary( cultureInfo ),
                                                    System.Globalization.CultureInfo.InvariantCulture );

          // The ribbon's RichTextCommand bindings resolve against this editor's command set. It is
          // assigned once, when the editor is first created.
          RibbonView.DataContext = _bodyRichTextBox.Commands;
        }

        // Only a user switch from plain text turns the plain body into HTML. On a programmatic
        // switch BodyText already holds the stored rich body and must not be overwritten. An empty
        // or null plain body becomes an empty string, not HTML.
        if ( !_dontCheckTextBoxes )
        {
          string plainText = Model.SelectedVariant.Body;
          Model.SelectedVariant.BodyHtml = string.IsNullOrEmpty( plainText ) ? string.Empty : HtmlTools.ConvertTextToHtml( plainText );
        }

        // A user switch applies the editor font to the whole converted document. A programmatic
        // load keeps the fonts stored in the HTML.
        LoadRichTextDocument( !_dontCheckTextBoxes );
        ShowRichTextRibbonParts();
      }
      else if ( Model.SelectedVariant.BodyTextFormat == TextFormat.PlainText )
      {
        // Leaving rich mode refreshes both stored forms from the document. The plain form feeds
        // the plain editor, and the HTML form is kept in BodyText.
        if ( !_dontCheckTextBoxes && _bodyRichTextBox != null )
        {
          Model.SelectedVariant.Body = _txtFormatProvider.Export( _bodyRichTextBox.Document );
          Model.SelectedVariant.BodyHtml = _htmlFormatProvider.Export( _bodyRichTextBox.Document );
        }

        HideRichTextRibbonParts();
      }
    }

    /// <summary>
    /// The close button_ on click.
    /// </summary>
    private void CloseButton_OnClick( object sender, RoutedEventArgs e )
    {
      IsTemplateSaved = false;
      base.Close();
    }

    /// <summary>
    /// The copy button_ on click.
    /// </summary>
    private void CopyButton_OnClick( object sender, RoutedEventArgs e )
    {
      if (Model.SelectedVariant == null )
      {
        return;
      }

      if (Model.SelectedVariant.BodyTextFormat == TextFormat.Html )
      {
        if ( _bodyRichTextBox != null )
        {
          _bodyRichTextBox.Copy();
        }
      }
      else if (Model.SelectedVariant.BodyTextFormat == TextFormat.PlainText )
      {
        plainTextBox.Copy();
      }
    }

    /// <summary>
    /// The cut button_ on click.
    /// </summary>
    private void CutButton_OnClick( object sender, RoutedEventArgs e )
    {
      if (Model.SelectedVariant == null )
      {
        return;
      }

      if (Model.SelectedVariant.BodyTextFormat == TextFormat.Html )
      {
        if ( _bodyRichTextBox != null )
        {
          _bodyRichTextBox.Cut();
        }
      }
      else if (Model.SelectedVariant.BodyTextFormat == TextFormat.PlainText )
      {
        plainTextBox.Cut();
      }
    }

    /// <summary>
    /// The paste button_ on click.
    /// </summary>
    private void PasteButton_OnClick( object sender, RoutedEventArgs e )
    {
      if (Model.SelectedVariant == null )
      {
        return;
      }

      if (Model.SelectedVariant.BodyTextFormat == TextFormat.Html )
      {
        if ( _bodyRichTextBox != null )
        {
          _bodyRichTextBox.Paste();
        }
      }
      else if (Model.SelectedVariant.BodyTextFormat == TextFormat.PlainText )
      {
        plainTextBox.Paste();
      }
    }

    /// <summary>
    /// The undo button_ on click.
    /// </summary>
    private void UndoButton_OnClick( object sender, RoutedEventArgs e )
    {
      if (Model.SelectedVariant == null )
      {
        return;
      }

      if (Model.SelectedVariant.BodyTextFormat == TextFormat.Html )
      {
        if ( _bodyRichTextBox != null )
        {
          _bodyRichTextBox.Undo();
        }
      }
      else if (Model.SelectedVariant.BodyTextFormat == TextFormat.PlainText )
      {
        plainTextBox.Undo();
      }
    }

    /// <summary>
    /// The redo button_ on click.
    /// </summary>
    private void RedoButton_OnClick( object sender, RoutedEventArgs e )
    {
      if (Model.SelectedVariant == null )
      {
        return;
      }

      if (Model.SelectedVariant.BodyTextFormat == TextFormat.Html )
      {
        if ( _bodyRichTextBox != null )
        {
          _bodyRichTextBox.Redo();
        }
      }
      else if (Model.SelectedVariant.BodyTextFormat == TextFormat.PlainText )
      {
        plainTextBox.Redo();
      }
    }

    /// <summary>
    /// The ribbon view_ on help requested.
    /// </summary>
    private void RibbonView_OnHelpRequested( object sender, Telerik.Windows.RadRoutedEventArgs e )
    {
      HelpManager.ShowHelp( "EditEmailTemplateWindow.Help" );
    }

    /// <summary>
    /// The delete variant button_ on click.
    /// </summary>
    private void DeleteVariantButton_OnClick( object sender, RoutedEventArgs e )
    {
      var messageBoxText = LocManager.GetStringByKey( "LID_MB_DeleteEmailTemplateVariant" );
      var caption = LocManager.GetStringByKey( "LID_CaptionAlert" );
      var result = MessageBox.Show( messageBoxText, caption, MessageBoxButton.OKCancel, MessageBoxImage.Warning,
                                    MessageBoxResult.Cancel );
      if ( result == MessageBoxResult.OK )
      {
        // Runs only after OK. Cancel is the default button.
        Model.DeleteVariant( Model.SelectedVariant );
      }
    }

    /// <summary>
    /// Selected element got keyboard focus.
    /// </summary>
    private void ElementOnGotKeyboardFocus( object sender, KeyboardFocusChangedEventArgs e )
    {
      // Remembers the last field that took focus, so keyword and field inserts go where the user
      // was typing.
      _focusedElement = sender as FrameworkElement;
    }

    /// <summary>
    /// The hide rich text ribbon parts.
    /// </summary>
    private void HideRichTextRibbonParts()
    {
      // Hides the rich-text-only ribbon parts while the plain text editor is active.
      ViewTab.Visibility = Visibility.Collapsed;
      FieldGroup.Visibility = Visibility.Collapsed;
      DateGroup.Visibility = Visibility.Collapsed;
      ToolsGroup.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Shows the ribbon parts used by the rich text editor.
    /// </summary>
    private void ShowRichTextRibbonParts()
    {
      ViewTab.Visibility = Visibility.Visible;
      FieldGroup.Visibility = Visibility.Visible;
      DateGroup.Visibility = Visibility.Visible;
      ToolsGroup.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// The insert add to_ ribbon button_ on click.
    /// </summary>
    private void InsertAddTo_RibbonButton_OnClick( object sender, RoutedEventArgs e )
    {
      var parameters = new DialogParameters();
      parameters.Content = LocManager.GetStringByKey( "LID_DesChangeCcBcRecipient" );
      parameters.Header = LocManager.GetStringByKey( "LID_PromptDefaultCaption" );
      parameters.Closed += ( s, w ) =>
                           {
                             if ( w.DialogResult == true )
                             {
                               // The prompted text becomes the argument of the #AddTo directive.
                               InsertText( string.Format( "#AddTo(\"{0}\")", ( (RadWindow)s ).PromptResult ) );
                             }
                           };
      RadWindow.Prompt( parameters );
    }

    /// <summary>
    /// The insert change subject_ ribbon button_ on click.
    /// </summary>
    private void InsertChangeSubject_RibbonButton_OnClick( object sender, RoutedEventArgs e )
    {
      var parameters = new DialogParameters();
      parameters.Content = LocManager.GetStringByKey( "LID_DesChangeInitialSubject" );
      parameters.Header = LocManager.GetStringByKey( "LID_CaptionChangeSubject" );
      parameters.Closed += ( s, w ) =>
                           {
                             if ( w.DialogResult == true )
                             {
                               // The prompted text becomes the argument of the #ChangeSubject directive.
                               InsertText( string.Format( "#ChangeSubject(\"{0}\")", ( (RadWindow)s ).PromptResult ) );
                             }
                           };
      RadWindow.Prompt( parameters );
    }

    /// <summary>
    /// The insert change to_ ribbon button_ on click.
    /// </summary>
    private void InsertChangeTo_RibbonButton_OnClick( object sender, RoutedEventArgs e )
    {
      var parameters = new DialogParameters();
      parameters.Content = LocManager.GetStringByKey( "LID_DesChangeCcBcRecipient" );
      parameters.Header = LocManager.GetStringByKey( "LID_PromptDefaultCaption" );
      parameters.Closed += ( s, w ) =>
                           {
                             if ( w.DialogResult == true )
                             {
                               // The prompted text becomes the argument of the #ChangeTo directive.
                               InsertText( string.Format( "#ChangeTo(\"{0}\")", ( (RadWindow)s ).PromptResult ) );
                             }
                           };
      RadWindow.Prompt( parameters );
    }

    /// <summary>
    /// The insert field_ ribbon button_ on click.
    /// </summary>
    private void InsertField_RibbonButton_OnClick( object sender, RoutedEventArgs e )
    {
      // The field type comes from the button's Tag. Buttons without a string Tag do nothing.
      var fieldType = ( sender as RadRibbonButton )?.Tag as string;
      if ( fieldType == null )
      {
        return;
      }

      var parameters = new DialogParameters();
      parameters.Content = LocManager.GetStringByKey( "LID_DesEnterFieldBoundText" );
      parameters.Header = LocManager.GetStringByKey( "LID_PromptDefaultCaption" );
      parameters.Closed += ( s, w ) =>
                           {
                             if ( w.DialogResult == true )
                             {
                               var text = ( (RadWindow)s ).PromptResult;
                               // The prompted text is Base64-encoded so that any ';' or ']' it
                               // contains cannot break the "[type;data]" token.
                               InsertText( string.Format( "[{0};{1}]", fieldType, Convert.ToBase64String( System.Text.Encoding.UTF8.GetBytes( text ) ) ) );
                             }
                           };
      RadWindow.Prompt( parameters );
    }

    /// <summary>
    /// The insert image from url button_ on click.
    /// </summary>
    private void InsertImageFromUrlButton_OnClick( object sender, RoutedEventArgs e )
    {
      var parameters = new DialogParameters();
      parameters.Content = LocManager.GetStringByKey( "LID_DesEnterWebPageAddress" );
      parameters.Header = LocManager.GetStringByKey( "LID_PromptDefaultCaption" );
      parameters.Closed += ( s, w ) =>
                           {
                             if ( w.DialogResult == true )
                             {
                               var text = ( (RadWindow)s ).PromptResult;
                               // Same "[type;data]" token as InsertField_RibbonButton_OnClick,
                               // using the image field type name.
                               InsertText( string.Format( "[{0};{1}]", "Image", Convert.ToBase64String( System.Text.Encoding.UTF8.GetBytes( text ) ) ) );
                             }
                           };
      RadWindow.Prompt( parameters );
    }

    /// <summary>
    /// Inserts the received date of the answered mail, in a format picked in the date-format dialog.
    /// </summary>
    private void InsertReceivedDate_RibbonButton_OnClick( object sender, RoutedEventArgs e )
    {
      var format = ShowDateFormatDialog();
      if ( format == null )
      {
        return;
      }

      InsertText( string.Format( "${0}.ReceivedDate(\"{1}\")", Constants.TemplateRepresentation, format ) );
    }

    /// <summary>
    /// Inserts the date of rendering, in a format picked in the date-format dialog.
    /// </summary>
    private void InsertDate_RibbonButton_OnClick( object sender, RoutedEventArgs e )
    {
      var format = ShowDateFormatDialog();
      if ( format == null )
      {
        return;
      }

      InsertText( string.Format( "${0}.Now(\"{1}\")", Constants.TemplateRepresentation, format ) );
    }

    /// <summary>
    /// Shows the date-format dialog; null when it is cancelled.
    /// </summary>
    private string ShowDateFormatDialog()
    {
      var dialog = new EmailTemplateDateFormatDialog();
      dialog.Owner = this;
      if ( dialog.ShowDialog() != true )
      {
        return null;
      }

      return dialog.Format ?? string.Empty;
    }

    /// <summary>
    /// Inserts a date, time or date-and-time field defined in the date field dialog. The field type
    /// names the template API function (DateField, TimeField, DateTimeField).
    /// </summary>
    private void InsertDateField_RibbonButton_OnClick( object sender, RoutedEventArgs e )
    {
      var dialog = new EmailTemplateDateFieldDialog();
      dialog.Owner = this;
      if ( dialog.ShowDialog() != true )
      {
        return;
      }

      InsertText( string.Format( "${0}.{1}Field(\"{2}\", \"{3}\")", Constants.TemplateRepresentation,
                                           dialog.FieldType, dialog.FieldName, dialog.Format ) );
    }

    /// <summary>
    /// Inserts a numeric field defined in the numeric field dialog.
    /// </summary>
    private void InsertNumericField_RibbonButton_OnClick( object sender, RoutedEventArgs e )
    {
      var dialog = new EmailTemplateNumericFieldDialog();
      dialog.Owner = this;
      if ( dialog.ShowDialog() != true )
      {
        return;
      }

      InsertText( string.Format( "${0}.NumericField(\"{1}\", \"{2}\", \"{3}\")", Constants.TemplateRepresentation,
                                           dialog.FieldName, dialog.Format, dialog.Mask ) );
    }

    /// <summary>
    /// Inserts a choice field with the choices entered in the choice field dialog.
    /// </summary>
    private void InsertChoiceField_RibbonButton_OnClick( object sender, RoutedEventArgs e )
    {
      var dialog = new EmailTemplateChoiceFieldDialog();
      dialog.Owner = this;
      if ( dialog.ShowDialog() != true )
      {
        return;
      }

      var choices = dialog.Choices.Select( x => string.Format( ", \"{0}\"", x.Value ) );
      InsertText( string.Format( "${0}.ChoiceField(\"{1}\"{2})", Constants.TemplateRepresentation,
                                           dialog.FieldName, string.Concat( choices ) ) );
    }

    /// <summary>
    /// Inserts the #AddAttachment directive for a file the user picks.
    /// </summary>
    private void InsertAddAttachment_RibbonButton_OnClick( object sender, RoutedEventArgs e )
    {
      var dialog = new Microsoft.Win32.OpenFileDialog();
      dialog.CheckFileExists = true;
      if ( dialog.ShowDialog( this ) != true )
      {
        return;
      }

      InsertText( string.Format( "#AddAttachment(\"{0}\")", dialog.FileName ) );
    }

    /// <summary>
    /// Inserts an image file into the rich text editor at the caret (the Pictures tab is shown
    /// only in rich text mode).
    /// </summary>
    private void InsertImageFromFileButton_OnClick( object sender, RoutedEventArgs e )
    {
      if ( _bodyRichTextBox == null )
      {
        return;
      }

      var dialog = new Microsoft.Win32.OpenFileDialog();
      dialog.CheckFileExists = true;
      dialog.Filter = "Images|*.png;*.jpg;*.jpeg;*.gif;*.bmp";
      if ( dialog.ShowDialog( this ) != true )
      {
        return;
      }

      using ( var stream = System.IO.File.OpenRead( dialog.FileName ) )
      {
        _bodyRichTextBox.InsertImage( stream, System.IO.Path.GetExtension( dialog.FileName ) );
      }
    }

    /// <summary>
    /// Adds a variant in the language and greeting form chosen in the variant dialog.
    /// </summary>
    private void AddVariantButton_OnClick( object sender, RoutedEventArgs e )
    {
      var dialog = new EditEmailTemplateVariantWindow();
      dialog.Owner = this;
      dialog.IsNewVariant = true;
      if ( dialog.ShowDialog() != true )
      {
        return;
      }

      var variant = new EmailTemplateVariant();
      variant.Subject = string.Empty;
      variant.Body = string.Empty;
      variant.BodyHtml = string.Empty;
      variant.BodyTextFormat = TextFormat.Html;
      variant.Language = dialog.SelectedLanguage ?? System.Windows.Forms.InputLanguage.CurrentInputLanguage.Culture.Name;
      if ( dialog.SelectedGreetingForm.HasValue )
      {
        variant.GreetingForm = dialog.SelectedGreetingForm.Value.ToString();
      }

      Model.AddVariant( variant );
    }

    /// <summary>
    /// Changes the language and greeting form of the selected variant in the variant dialog.
    /// </summary>
    private void EditVariantButton_OnClick( object sender, RoutedEventArgs e )
    {
      var variant = Model.SelectedVariant;
      if ( variant == null )
      {
        return;
      }

      var dialog = new EditEmailTemplateVariantWindow();
      dialog.Owner = this;
      dialog.IsNewVariant = false;
      dialog.SelectedLanguage = variant.Language;
      if ( dialog.ShowDialog() != true )
      {
        return;
      }

      if ( dialog.SelectedLanguage != null )
      {
        variant.Language = dialog.SelectedLanguage;
      }

      if ( dialog.SelectedGreetingForm.HasValue )
      {
        variant.GreetingForm = dialog.SelectedGreetingForm.Value.ToString();
      }
    }

    /// <summary>
    /// The insert keyword_ menu item_ on click.
    /// </summary>
    private void InsertKeyword_MenuItem_OnClick( object sender, Telerik.Windows.RadRoutedEventArgs e )
    {
      var item = sender as RadMenuItem;
      if ( item == null )
      {
        return;
      }

      // The keyword text comes from the item's Tag. Items without a string Tag insert nothing.
      var text = item.Tag as string;
      if ( text == null )
      {
        return;
      }

      InsertText( text );
    }

    /// <summary>
    /// The insert keyword_ ribbon button_ on click.
    /// </summary>
    private void InsertKeyword_RibbonButton_OnClick( object sender, RoutedEventArgs e )
    {
      var item = sender as RadRibbonButton;
      if ( item == null )
      {
        return;
      }

      var text = item.Tag as string;
      if ( text == null )
      {
        return;
      }

      InsertText( text );
    }

    /// <summary>
    /// The insert text.
    /// </summary>
    private void InsertText( string commandText )
    {
      if (Model.SelectedVariant == null )
      {
        return;
      }

      // Target order: the Subject box, then the To box, then the body editor for the current
      // format. _focusedElement is set only by elements that subscribe ElementOnGotKeyboardFocus.
      // Clicking a ribbon button does not change it, so the last focused field is used.
      if ( _focusedElement == SubjectTextBox )
      {
        SubjectTextBox.InsertText( commandText );
        return;
      }

      if ( _focusedElement == ToTextBox )
      {
        ToTextBox.InsertText( commandText );
        return;
      }

      if (Model.SelectedVariant.BodyTextFormat == TextFormat.PlainText )
      {
        plainTextBox.InsertText( commandText );
        return;
      }

      if (Model.SelectedVariant.BodyTextFormat == TextFormat.Html )
      {
        _bodyRichTextBox.Insert( commandText );
      }
    }

    private Telerik.Windows.Documents.Proofing.RadDictionary LoadDictionary( System.Globalization.CultureInfo culture )
    {
      // The resource name is built from the culture name. For example, en-GB gives
      // "Core.Res.dict_en-GB.xdf".
      var resource = ReflectionHelper.GetManifestRersourceStream<ApplicationManager>(
         string.Format( "Core.Res.dict_{0}.xdf", culture.Name ) );
      var dictionary = new Telerik.Windows.Documents.Proofing.RadDictionary();
      dictionary.Load( resource );
      return dictionary;
    }

    /// <summary>
    /// The model on email template property changed.
    /// </summary>
    private void ModelOnEmailTemplatePropertyChanged( object sender, PropertyChangedEventArgs propertyChangedEventArgs )
    {
      if ( propertyChangedEventArgs.PropertyName == "Title" )
      {
        UpdateWindowName();
      }
    }

    /// <summary>
    /// The model on email template variant property changed.
    /// </summary>
    private void ModelOnEmailTemplateVariantPropertyChanged( object sender, PropertyChangedEventArgs propertyChangedEventArgs )
    {
    }

    /// <summary>
    /// The model on property changed.
    /// </summary>
    private void ModelOnPropertyChanged( object sender, PropertyChangedEventArgs propertyChangedEventArgs )
    {
      UpdateVariantButtonsState();
    }

    /// <summary>
    /// The model on selected variant changed.
    /// </summary>
    private void ModelOnSelectedVariantChanged( object sender, EventArgs eventArgs )
    {
      // Raised after the selection moves, so the editors load the newly selected variant.
      AssignBodyTextEditors();
    }

    /// <summary>
    /// The model on selected variant changing.
    /// </summary>
    private void ModelOnSelectedVariantChanging( object sender, EventArgs eventArgs )
    {
      // Raised before the selection moves, so the outgoing variant still holds the editor content
      // when UpdateVariant runs.
      UpdateVariant();
    }

    /// <summary>
    /// The on closed.
    /// </summary>
    private void OnClosed( object sender, EventArgs e )
    {
      // Undoes the registration made in OnLoaded or SaveModel, then disposes the model and the
      // window instance.
      if ( TemplateId.HasValue )
      {
        EditEmailTemplateWindowManager.UnregisterEditWindow( TemplateId.Value );
      }

      if ( Model != null )
      {
        Model.Dispose();
      }

      WindowManager.Current.OnWindowClosed( EditEmailTemplateWindowId );
    }

    /// <summary>
    /// The on closing.
    /// </summary>
    private void OnClosing( object sender, CancelEventArgs e )
    {
      // Set by Close(true) and by a successful SaveButton_OnClick. Either way the unsaved-changes
      // prompt is skipped.
      if ( _suppressUnsavedChangesWarning )
      {
        return;
      }

      if ( Model.EmailTemplate != null )
      {
        if ( Model.HasChanges )
        {
          var messageBoxText = LocManager.GetStringByKey( "LID_MB_DiscardChanges" );
          var caption = LocManager.GetStringByKey( "LID_CaptionConfirmation" );
          // OK is the default. It tries to save, and if validation fails the window stays open to
          // show the errors. Cancel always keeps the window open.
          MessageBoxResult result = MessageBox.Show( messageBoxText, caption, MessageBoxButton.OKCancel,
                                                     MessageBoxImage.Warning, MessageBoxResult.OK );
          if ( result == MessageBoxResult.OK )
          {
            if ( !SaveModel() )
            {
              // cancel template window close
              e.Cancel = true;
            }
          }
          else if ( result == MessageBoxResult.Cancel )
          {
            // switch the template window close off
            e.Cancel = true;
          }
        }
      }
    }

    /// <summary>
    /// The on loaded.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      if ( TemplateId.HasValue )
      {
        EditEmailTemplateWindowManager.RegisterEditWindow( TemplateId.Value, this );
      }

      // The rich-text-only ribbon groups start hidden. The body editor is chosen later, when
      // LoadTemplate runs.
      HideRichTextRibbonParts();

      // this is desired just after the window is loaded
      Dispatcher.BeginInvoke( new Action( LoadTemplate ), DispatcherPriority.Background );
    }

    /// <summary>
    /// Loads the template into the window.
    /// </summary>
    private void LoadTemplate()
    {
      IconPicker.SetValue( TextBoxWithOpenButton.TextProperty, LocManager.GetStringByKey("LID_ClickToSelectIconPrompt") );

      // Body-only HTML with inline styles and Base64 images keeps each exported body
      // self-contained.
      _txtFormatProvider = new TxtFormatProvider();
      _htmlFormatProvider = new HtmlFormatProvider();
      _htmlFormatProvider.ExportSettings = new HtmlExportSettings();
      _htmlFormatProvider.ExportSettings.DocumentExportLevel = DocumentExportLevel.BodyOnly;
      _htmlFormatProvider.ExportSettings.StylesExportMode = StylesExportMode.Inline;
      _htmlFormatProvider.ExportSettings.ExportBoldAsStrong = false;
      _htmlFormatProvider.ExportSettings.ExportFontStylesAsTags = false;
      _htmlFormatProvider.ExportSettings.ExportHeadingsAsTags = false;
      _htmlFormatProvider.ExportSettings.ExportItalicAsEm = false;
      _htmlFormatProvider.ExportSettings.ExportStyleMetadata = false;
      _htmlFormatProvider.ExportSettings.ImageExportMode = ImageExportMode.ExportAsBase64;
      _htmlFormatProvider.ExportSettings.StyleRepositoryExportMode = StyleRepositoryExportMode.InlineReference;

      // The model is initialized before the handlers below are attached, so initialization raises
      // none of them. DataContext is set only afterwards, so bindings see loaded data.
      Model.Initialize();

      Model.PropertyChanged += ModelOnPropertyChanged;
      Model.EmailTemplatePropertyChanged += ModelOnEmailTemplatePropertyChanged;
      Model.EmailTemplateVariantPropertyChanged += ModelOnEmailTemplateVariantPropertyChanged;
      Model.SelectedVariantChanging += ModelOnSelectedVariantChanging;
      Model.SelectedVariantChanged += ModelOnSelectedVariantChanged;
      UpdateWindowName();

      DataContext = Model;
      // Swaps the busy indicator for the editor once the model is ready. The constructor shows the
      // busy indicator until then.
      MainPanel.Visibility = Visibility.Collapsed;
      SidePanel.Visibility = Visibility.Visible;

      UpdateVariantButtonsState();

      // Puts the selected variant's body into the matching editor before focus is set below.
      AssignBodyTextEditors();

      // prepare WPF window
      if (!TemplateId.HasValue)
      {
        // this is a new template, so the name gets the focus
        TemplateNameBox.Focus();
        return;
      }

      // Existing templates focus the body editor for the current format. New templates return
      // earlier with the name box focused.
      if (Model.SelectedVariant != null)
      {
        if (Model.SelectedVariant.BodyTextFormat == TextFormat.PlainText)
        {
          plainTextBox.Focus();
        }
        else if (Model.SelectedVariant.BodyTextFormat == TextFormat.Html)
        {
          if (_bodyRichTextBox != null)
          {
            _bodyRichTextBox.Focus();
          }
        }
      }
    }

    /// <summary>
    /// The on preview key down.
    /// </summary>
    private void OnPreviewKeyDown( object sender, KeyEventArgs e )
    {
      if ( e.Key == Key.Escape )
      {
        // Escape with no modifiers saves without closing the window. Handled stops the key from
        // going further.
        if (Keyboard.Modifiers == ModifierKeys.None )
        {
          e.Handled = true;
          SaveModel();
        }
      }
    }

    /// <summary>
    /// The assign body text editors.
    /// </summary>
    private void AssignBodyTextEditors()
    {
      // Both flags stay set while the tab is switched in code. _isChangingSelectedTab skips the
      // rich-to-plain confirmation. _dontCheckTextBoxes stops the SelectionChanged handler from
      // regenerating the stored body from the other format and from applying the editor font to
      // the loaded document.
      _isChangingSelectedTab = true;
      _dontCheckTextBoxes = true;
      if (Model.SelectedVariant == null )
      {
        if ( _bodyRichTextBox != null )
        {
          // With no variant selected, both editors are emptied. The rich editor gets a fresh
          // document with zero paragraph spacing.
          _bodyRichTextBox.Document = new RadDocument();
          _bodyRichTextBox.Document.ParagraphDefaultSpacingAfter = 0;
          _bodyRichTextBox.Document.ParagraphDefaultSpacingBefore = 0;
        }

        plainTextBox.Text = null;
      }
      else if (Model.SelectedVariant.BodyTextFormat == TextFormat.Html)
      {
        if ( bodyTabControl.SelectedItem != RichTextTab )
        {
          bodyTabControl.SelectedItem = RichTextTab;
        }
        else
        {
          LoadRichTextDocument( false );
        }
      }
      else if (Model.SelectedVariant.BodyTextFormat == TextFormat.PlainText)
      {
        if ( bodyTabControl.SelectedItem != PlainTextTab )
        {
          bodyTabControl.SelectedItem = PlainTextTab;
        }
      }

      // Both flags are cleared in the reverse order they were set. Only tab changes made by the
      // user go through conversion and prompting.
      _dontCheckTextBoxes = false;
      _isChangingSelectedTab = false;
    }

    /// <summary>
    /// The update window name.
    /// </summary>
    private void UpdateWindowName()
    {
      Title = string.Format( LocManager.GetStringByKey("LID_EditTemplateAbbreviation"), Model.EmailTemplate.Title );

      RibbonView.ApplicationName = Title;
    }

    /// <summary>
    /// Updates state of undo and redo buttons.
    /// </summary>
    private void UpdateUndoRedButtonsState()
    {
      // Both buttons start disabled. They are enabled only from the active editor's own undo and
      // redo state.
      UndoButton.IsEnabled = false;
      RedoButton.IsEnabled = false;

      if (Model.SelectedVariant != null )
      {
        if (Model.SelectedVariant.BodyTextFormat == TextFormat.Html )
        {
          if ( _bodyRichTextBox != null )
          {
            UndoButton.IsEnabled = _bodyRichTextBox.Commands.UndoCommand.CanExecute(null );
            RedoButton.IsEnabled = _bodyRichTextBox.Commands.RedoCommand.CanExecute( null );
          }
        }
        else if (Model.SelectedVariant.BodyTextFormat == TextFormat.PlainText )
        {
          UndoButton.IsEnabled = plainTextBox.CanUndo;
          RedoButton.IsEnabled = plainTextBox.CanRedo;
        }
      }
    }

    /// <summary>
    /// Updates state of save and variant buttons.
    /// </summary>
    private void UpdateVariantButtonsState()
    {
      // Save is enabled only while the model reports unsaved changes. Delete needs at least one
      // variant, and Edit needs a selected one.
      SaveButton.IsEnabled = Model.HasChanges;
      DeleteVariantButton.IsEnabled = Model.Variants.Any();
      EditVariantButton.IsEnabled = Model.SelectedVariant != null;
    }

    /// <summary>
    /// The save model.
    /// </summary>
    private bool SaveModel()
    {
      if ( Model.SelectedVariant != null )
      {
        // get the crnt value of body text
        if (Model.SelectedVariant.BodyTextFormat == TextFormat.PlainText )
        {
          string plainText = Model.SelectedVariant.Body;
          Model.SelectedVariant.BodyHtml = string.IsNullOrEmpty( plainText ) ? string.Empty : HtmlTools.ConvertTextToHtml( plainText );
        }
        else if (Model.SelectedVariant.BodyTextFormat == TextFormat.Html )
        {
          if ( _bodyRichTextBox != null )
          {
            Model.SelectedVariant.Body = _txtFormatProvider.Export( _bodyRichTextBox.Document );
            Model.SelectedVariant.BodyHtml = _htmlFormatProvider.Export( _bodyRichTextBox.Document );
          }
        }
      }

      // A new template has no id until it is saved. It is registered with the manager only once
      // Save has assigned one. OnLoaded registers existing templates only.
      var previousTemplateId = TemplateId;
      bool saved = Model.Save();
      if ( !previousTemplateId.HasValue )
      {
        if ( TemplateId.HasValue )
        {
          EditEmailTemplateWindowManager.RegisterEditWindow( TemplateId.Value, this );
        }
      }

      if ( !saved )
      {
        ValidationTextBox.Text = string.Join( Environment.NewLine, Model.ValidationErrors.Select( x => x.ErrorMessage ) );
        // Selects the first variant that has an error. Changing the selection stores the current
        // editor content and loads that variant.
        var validationError = Model.ValidationErrors.FirstOrDefault( x => x.Item is EmailTemplateVariant );
        if ( validationError != null )
        {
          Model.SelectedVariant = validationError.Item as EmailTemplateVariant;
        }

        // StateAlternate makes the validation message box visible. StateDefault, on success, uses
        // the box's collapsed base value.
        VisualStateManager.GoToElementState( RootGrid, StateAlternate.Name, true );

        UpdateVariantButtonsState();

        return false;
      }

      VisualStateManager.GoToElementState( RootGrid, StateDefault.Name, true );

      UpdateVariantButtonsState();

      return true;
    }

    /// <summary>
    /// The save button_ on click.
    /// </summary>
    private void SaveButton_OnClick( object sender, RoutedEventArgs e )
    {
      if ( SaveModel() )
      {
        // The template was just saved, so the closing handler must not prompt again.
        _suppressUnsavedChangesWarning = true;
        IsTemplateSaved = true;
        base.Close();
      }
    }

    /// <summary>
    /// The load rich text document.
    /// </summary>
    private void LoadRichTextDocument(bool applyEditorFont = false )
    {
      // While this flag is set, DocumentContentChanged does not mark the model as changed. Loading
      // a variant therefore does not count as an edit.
      _dontCheckRichTextBoxes = true;
      // Precondition: _bodyRichTextBox and SelectedVariant are both non-null. A null BodyText
      // imports as an empty document.
      _bodyRichTextBox.Document = _htmlFormatProvider.Import( Model.SelectedVariant.BodyHtml ?? string.Empty );
      _bodyRichTextBox.Document.ParagraphDefaultSpacingAfter = 0;
      _bodyRichTextBox.Document.ParagraphDefaultSpacingBefore = 0;
      // Select all so the font changes below reach every run. The selection is cleared afterwards
      // so it is not left highlighted.
      _bodyRichTextBox.Document.Selection.SelectAll();

      if ( applyEditorFont )
      {
        var fontFamily = MainSettingsManager.EditorFontFamilyName;
        var fontSize = MainSettingsManager.EditorFontSize;
        if (fontFamily != null && fontSize.HasValue )
        {
          try
          {
            _bodyRichTextBox.ChangeFontFamily( new FontFamily( fontFamily ) );
            // The stored size is scaled by 1.3 before use. For example, a setting of 10 gives a
            // FontSize of 13.0.
            _bodyRichTextBox.ChangeFontSize( (double)( fontSize.Value * 1.3M ) );
          }
          catch ( Exception )
          {
            // Any failure to apply the configured font falls back to Segoe UI at 11.
            _bodyRichTextBox.ChangeFontFamily( new FontFamily( "Segoe UI" ) );
            _bodyRichTextBox.ChangeFontSize( 11 );
          }
        }
        else
        {
          _bodyRichTextBox.ChangeFontFamily( new FontFamily( "Segoe UI" ) );
          _bodyRichTextBox.ChangeFontSize( 11 );
        }
      }

      _bodyRichTextBox.Document.Selection.Clear();
      _dontCheckRichTextBoxes = false;
    }

    /// <summary>
    /// The update variant.
    /// </summary>
    private void UpdateVariant()
    {
      if (Model.SelectedVariant == null )
      {
        return;
      }

      // save the currently edited template variant content into the variant object
      if (Model.SelectedVariant.BodyTextFormat == TextFormat.PlainText )
      {
        // In plain mode the HTML body is derived from the plain text. An empty or null text gives
        // an empty string.
        string text = Model.SelectedVariant.Body;
        Model.SelectedVariant.BodyHtml = string.IsNullOrEmpty( text ) ? string.Empty : HtmlTools.ConvertTextToHtml( text );
      }
      else if (Model.SelectedVariant.BodyTextFormat == TextFormat.Html )
      {
        if ( _bodyRichTextBox != null )
        {
          // In rich mode both stored forms are exported from the live document. If the editor was
          // never created, the variant keeps its values.
          Model.SelectedVariant.Body = _txtFormatProvider.Export( _bodyRichTextBox.Document );
          Model.SelectedVariant.BodyHtml = _htmlFormatProvider.Export( _bodyRichTextBox.Document );
        }
      }
    }
    #endregion
  }
}
