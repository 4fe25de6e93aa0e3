using System.Windows.Controls;

namespace rad.ReplyAssistant.Core.Extensions
{
    /// <summary>
    /// Provides extra methods for the TextBox control.
    /// </summary>
    public static class TextBoxExtensions
    {
        /// <summary>
        /// Inserts text into the SelectionStart position of the TextBox.
        /// </summary>
        /// <param name="textBox">The TextBox the text should be inserted into.</param>
        /// <param name="text">The text that should be inserted.</param>
        public static void InsertText(this TextBox textBox, string text)
        {
            string currentText = textBox.Text;

            // An empty box takes the text whole, with the caret after it.
            if (string.IsNullOrEmpty(currentText))
            {
                textBox.Text = text;
                textBox.SelectionStart = text.Length;
            }
            else
            {
                // The caret is read before Text is replaced because replacing Text moves it. With
                // the caret at 3 and "ab" inserted, it ends at 5.
                int selectionStartPosition = textBox.SelectionStart;
                textBox.Text = currentText.Insert(selectionStartPosition, text);
                textBox.SelectionStart = selectionStartPosition + text.Length;
            }

            // Focus lets typing continue at the new caret.
            textBox.Focus();
        }
    }
}
