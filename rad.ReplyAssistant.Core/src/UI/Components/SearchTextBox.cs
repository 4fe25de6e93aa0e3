using System;
using System.Windows;
using System.Windows.Controls;

namespace rad.ReplyAssistant.Core.UI.Components
{
  /// <summary>
  /// A text box for a search term. SearchTextChanged is raised after each change of the text, and
  /// SearchText holds the trimmed term.
  /// </summary>
  public class SearchTextBox : TextBox
  {
    public event EventHandler SearchTextChanged;

    public string SearchText
    {
      get
      {
        return Text == null ? null : Text.Trim();
      }
    }

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
      base.OnTextChanged(e);

      var handler = SearchTextChanged;
      if (handler != null)
      {
        handler(this, EventArgs.Empty);
      }
    }
  }
}
