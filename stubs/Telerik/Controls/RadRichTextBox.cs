// Stand-in for Telerik UI for WPF: the rich text editor, on top of the WPF RichTextBox. Its
// RadDocument wraps the FlowDocument being edited.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Proofing;

namespace Telerik.Windows.Controls
{
    public class RadRichTextBox : RichTextBox
    {
        public static readonly DependencyProperty IsSpellCheckingEnabledProperty = DependencyProperty.Register(
            "IsSpellCheckingEnabled", typeof(bool), typeof(RadRichTextBox), new PropertyMetadata(true, OnIsSpellCheckingEnabledChanged));

        public static readonly DependencyProperty IsContextMenuEnabledProperty = DependencyProperty.Register(
            "IsContextMenuEnabled", typeof(bool), typeof(RadRichTextBox), new PropertyMetadata(true));

        public static readonly DependencyProperty IsSelectionMiniToolBarEnabledProperty = DependencyProperty.Register(
            "IsSelectionMiniToolBarEnabled", typeof(bool), typeof(RadRichTextBox), new PropertyMetadata(true));

        public static readonly DependencyProperty DocumentInheritsDefaultStyleSettingsProperty = DependencyProperty.Register(
            "DocumentInheritsDefaultStyleSettings", typeof(bool), typeof(RadRichTextBox), new PropertyMetadata(true, OnDocumentInheritsDefaultStyleSettingsChanged));

        private RadDocument _document;

        public RadRichTextBox()
        {
            Commands = new RadRichTextBoxCommands(this);
            SpellChecker = new DocumentSpellChecker(this);
            SpellCheck.SetIsEnabled(this, true);
            Document = new RadDocument();
        }

        /// <summary>Raised for every change of the document's content.</summary>
        public event EventHandler DocumentContentChanged;

        public new RadDocument Document
        {
            get { return _document; }
            set
            {
                if (_document != null)
                {
                    _document.Editor = null;
                }

                _document = value ?? new RadDocument();
                _document.Editor = this;
                base.Document = _document.FlowDocument;
                ApplyDocumentStyleSettings();
            }
        }

        public RadRichTextBoxCommands Commands { get; }

        public DocumentSpellChecker SpellChecker { get; }

        public bool IsSpellCheckingEnabled
        {
            get { return (bool)GetValue(IsSpellCheckingEnabledProperty); }
            set { SetValue(IsSpellCheckingEnabledProperty, value); }
        }

        public bool IsContextMenuEnabled
        {
            get { return (bool)GetValue(IsContextMenuEnabledProperty); }
            set { SetValue(IsContextMenuEnabledProperty, value); }
        }

        /// <summary>WPF has no selection mini tool bar, so this setting has nothing to switch.</summary>
        public bool IsSelectionMiniToolBarEnabled
        {
            get { return (bool)GetValue(IsSelectionMiniToolBarEnabledProperty); }
            set { SetValue(IsSelectionMiniToolBarEnabledProperty, value); }
        }

        /// <summary>
        /// True: the document takes the editor's font. False: it keeps a font of its own (the
        /// system message font) unless its text sets one.
        /// </summary>
        public bool DocumentInheritsDefaultStyleSettings
        {
            get { return (bool)GetValue(DocumentInheritsDefaultStyleSettingsProperty); }
            set { SetValue(DocumentInheritsDefaultStyleSettingsProperty, value); }
        }

        /// <summary>Puts the text in place of the selection and the caret after it.</summary>
        public void Insert(string text)
        {
            Selection.Text = text;
            Selection.Select(Selection.End, Selection.End);
        }

        /// <summary>
        /// Puts the image read from the stream in place of the selection; the decoder finds the
        /// format from the data, so the extension is not needed here.
        /// </summary>
        public void InsertImage(System.IO.Stream imageStream, string extension)
        {
            var bitmap = new System.Windows.Media.Imaging.BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            bitmap.StreamSource = imageStream;
            bitmap.EndInit();
            Selection.Text = string.Empty;
            new InlineUIContainer(new Image { Source = bitmap, Stretch = Stretch.None }, Selection.Start);
        }

        public void ChangeFontFamily(FontFamily fontFamily)
        {
            Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, fontFamily);
        }

        public void ChangeFontSize(double fontSize)
        {
            Selection.ApplyPropertyValue(TextElement.FontSizeProperty, fontSize);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            DocumentContentChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            if (!IsContextMenuEnabled)
            {
                e.Handled = true;
                return;
            }

            base.OnContextMenuOpening(e);
        }

        private void ApplyDocumentStyleSettings()
        {
            var flowDocument = _document.FlowDocument;
            if (DocumentInheritsDefaultStyleSettings)
            {
                flowDocument.ClearValue(FlowDocument.FontFamilyProperty);
                flowDocument.ClearValue(FlowDocument.FontSizeProperty);
            }
            else
            {
                flowDocument.FontFamily = SystemFonts.MessageFontFamily;
                flowDocument.FontSize = SystemFonts.MessageFontSize;
            }
        }

        /// <summary>Finds the text after the selection (then from the start) and selects it.</summary>
        internal bool Find(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            var found = FindFrom(Selection.End, text) ?? FindFrom(Document.FlowDocument.ContentStart, text);
            if (found == null)
            {
                return false;
            }

            Selection.Select(found.Start, found.End);
            Focus();
            return true;
        }

        private static TextRange FindFrom(TextPointer position, string text)
        {
            for (; position != null; position = position.GetNextContextPosition(LogicalDirection.Forward))
            {
                if (position.GetPointerContext(LogicalDirection.Forward) != TextPointerContext.Text)
                {
                    continue;
                }

                var index = position.GetTextInRun(LogicalDirection.Forward).IndexOf(text, StringComparison.CurrentCultureIgnoreCase);
                if (index >= 0)
                {
                    var start = position.GetPositionAtOffset(index);
                    return new TextRange(start, start.GetPositionAtOffset(text.Length));
                }
            }

            return null;
        }

        /// <summary>Makes the selection (or, with nothing selected, the address itself) a link.</summary>
        internal void InsertHyperlink(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return;
            }

            var uri = new Uri(address, UriKind.RelativeOrAbsolute);
            var hyperlink = Selection.IsEmpty
                ? new Hyperlink(new Run(address), Selection.Start)
                : new Hyperlink(Selection.Start, Selection.End);
            hyperlink.NavigateUri = uri;
        }

        private static void OnIsSpellCheckingEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SpellCheck.SetIsEnabled((RadRichTextBox)d, (bool)e.NewValue);
        }

        private static void OnDocumentInheritsDefaultStyleSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (RadRichTextBox)d;
            if (box._document != null)
            {
                box.ApplyDocumentStyleSettings();
            }
        }
    }

    /// <summary>The editor's commands, as ICommand objects aimed at the editor.</summary>
    public class RadRichTextBoxCommands
    {
        internal RadRichTextBoxCommands(RadRichTextBox owner)
        {
            UndoCommand = new EditorCommand(ApplicationCommands.Undo, owner);
            RedoCommand = new EditorCommand(ApplicationCommands.Redo, owner);
            ToggleBoldCommand = new EditorCommand(EditingCommands.ToggleBold, owner);
            ToggleItalicCommand = new EditorCommand(EditingCommands.ToggleItalic, owner);
            ToggleUnderlineCommand = new EditorCommand(EditingCommands.ToggleUnderline, owner);
            ToggleBulletsCommand = new EditorCommand(EditingCommands.ToggleBullets, owner);
            ToggleNumberedCommand = new EditorCommand(EditingCommands.ToggleNumbering, owner);
            ShowInsertHyperlinkDialogCommand = new PromptCommand(owner, "Insert hyperlink", "Address:",
                address => owner.InsertHyperlink(address));
            ShowFindReplaceDialogCommand = new PromptCommand(owner, "Find", "Find what:",
                text => owner.Find(text));
        }

        public ICommand UndoCommand { get; }

        public ICommand RedoCommand { get; }

        public ICommand ToggleBoldCommand { get; }

        public ICommand ToggleItalicCommand { get; }

        public ICommand ToggleUnderlineCommand { get; }

        public ICommand ToggleBulletsCommand { get; }

        public ICommand ToggleNumberedCommand { get; }

        public ICommand ShowInsertHyperlinkDialogCommand { get; }

        public ICommand ShowFindReplaceDialogCommand { get; }

        private sealed class EditorCommand : ICommand
        {
            private readonly RoutedCommand _command;
            private readonly IInputElement _target;

            public EditorCommand(RoutedCommand command, IInputElement target)
            {
                _command = command;
                _target = target;
            }

            public event EventHandler CanExecuteChanged
            {
                add { CommandManager.RequerySuggested += value; }
                remove { CommandManager.RequerySuggested -= value; }
            }

            public bool CanExecute(object parameter)
            {
                return _command.CanExecute(parameter, _target);
            }

            public void Execute(object parameter)
            {
                _command.Execute(parameter, _target);
            }
        }

        /// <summary>Asks for a text with RadWindow.Prompt and hands it on when OK is chosen.</summary>
        private sealed class PromptCommand : ICommand
        {
            private readonly RadRichTextBox _owner;
            private readonly string _header;
            private readonly string _content;
            private readonly Action<string> _action;

            public PromptCommand(RadRichTextBox owner, string header, string content, Action<string> action)
            {
                _owner = owner;
                _header = header;
                _content = content;
                _action = action;
            }

            public event EventHandler CanExecuteChanged
            {
                add { CommandManager.RequerySuggested += value; }
                remove { CommandManager.RequerySuggested -= value; }
            }

            public bool CanExecute(object parameter)
            {
                return _owner.IsEnabled;
            }

            public void Execute(object parameter)
            {
                var parameters = new DialogParameters
                {
                    Header = _header,
                    Content = _content
                };
                parameters.Closed += (s, e) =>
                {
                    if (e.DialogResult == true)
                    {
                        _action(((RadWindow)s).PromptResult);
                    }
                };
                RadWindow.Prompt(parameters);
            }
        }
    }
}
