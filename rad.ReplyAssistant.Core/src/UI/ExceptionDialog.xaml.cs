using System;
using System.Windows;
using rad.ReplyAssistant.Core.UI.Components;

namespace rad.ReplyAssistant.Core.UI
{
  /// <summary>
  /// Shows an exception to the user: its message, and below it the full text with the stack trace.
  /// </summary>
  public partial class ExceptionDialog : WindowBase
  {
    public ExceptionDialog(Exception exception)
    {
      InitializeComponent();
      MessageTextBlock.Text = exception.Message;
      DetailsTextBox.Text = exception.ToString();
    }

    private void OkayButton_OnClick(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
    }
  }
}
