// Stand-in for Telerik UI for WPF: the rich text editor, on top of the WPF RichTextBox, with its
// RadDocument, command set and spell checker.
using System;
using System.IO;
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
        public event EventHandler DocumentContentChanged;

        public new RadDocument Document { get; set; } = new RadDocument();

        public RadRichTextBoxCommands Commands { get; } = new RadRichTextBoxCommands();

        public DocumentSpellChecker SpellChecker { get; } = new DocumentSpellChecker();

        public bool IsSpellCheckingEnabled { get; set; }

        public bool IsContextMenuEnabled { get; set; }

        public bool IsSelectionMiniToolBarEnabled { get; set; }

        public bool DocumentInheritsDefaultStyleSettings { get; set; }

        public void Insert(string text)
        {
        }

        public void InsertImage(Stream imageStream, string extension)
        {
        }

        public void ChangeFontFamily(FontFamily fontFamily)
        {
        }

        public void ChangeFontSize(double fontSize)
        {
        }
    }

    /// <summary>The editor's commands; those WPF has are the WPF commands.</summary>
    public class RadRichTextBoxCommands
    {
        public ICommand UndoCommand { get; } = ApplicationCommands.Undo;

        public ICommand RedoCommand { get; } = ApplicationCommands.Redo;

        public ICommand ToggleBoldCommand { get; } = EditingCommands.ToggleBold;

        public ICommand ToggleItalicCommand { get; } = EditingCommands.ToggleItalic;

        public ICommand ToggleUnderlineCommand { get; } = EditingCommands.ToggleUnderline;

        public ICommand ToggleBulletsCommand { get; } = EditingCommands.ToggleBullets;

        public ICommand ToggleNumberedCommand { get; } = EditingCommands.ToggleNumbering;

        public ICommand ShowInsertHyperlinkDialogCommand { get; } = new RoutedCommand();

        public ICommand ShowFindReplaceDialogCommand { get; } = ApplicationCommands.Find;
    }
}
