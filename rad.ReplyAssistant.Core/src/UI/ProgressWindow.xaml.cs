/*
 * Shows a non-modal progress window whose message and progress are dependency properties; each
 * change runs a callback that copies the value to the text block, the progress bar and the taskbar
 * button. A null Progress shows an indeterminate bar. Once shown, the window refuses to close and
 * reactivates itself when it loses focus, until CloseWindow marks it closable and closes it on its
 * dispatcher thread.
 */
using System;
using System.Windows;
using System.Windows.Shell;

namespace rad.ReplyAssistant.Core.UI
{
  /// <summary>
  /// Interaktionslogik für ProgressWindow.xaml
  /// </summary>
  public partial class ProgressWindow
  {
    /// <summary>
    /// Property-changed callbacks only fire on a change, so OnLoaded applies both values once as
    /// well; with Progress left at its default null, no callback runs and the indeterminate state
    /// comes from OnLoaded.
    /// </summary>
    public static DependencyProperty ProgressMessageProperty = DependencyProperty.Register("ProgressMessage",
                                                                                           typeof (string),
                                                                                           typeof (ProgressWindow),
                                                                                           new PropertyMetadata(string.Empty, OnProgressMessagePropertyChanged));
    public static DependencyProperty ProgressProperty = DependencyProperty.Register("Progress",
                                                                                    typeof (double?),
                                                                                    typeof (ProgressWindow),
                                                                                    new PropertyMetadata(null, OnProgressPropertyChanged));
    private bool _isClosable;

    public ProgressWindow()
    {
      InitializeComponent();
    }
    public double? Progress
    {
      get { return (double?) GetValue(ProgressProperty); }
      set { SetValue(ProgressProperty, value); }
    }
    public string ProgressMessage
    {
      get { return (string) GetValue(ProgressMessageProperty); }
      set { SetValue(ProgressMessageProperty, value); }
    }

    private static void OnProgressMessagePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      var downloadProgressWindow = dependencyObject as ProgressWindow;
      if (downloadProgressWindow == null)
      {
        return;
      }

      downloadProgressWindow.UpdateMessage();
    }
    private static void OnProgressPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      var downloadProgressWindow = dependencyObject as ProgressWindow;
      if (downloadProgressWindow == null)
      {
        return;
      }

      downloadProgressWindow.UpdatePercentage();
    }

    /// <summary>
    /// Returns the shown window so the caller can update Progress and later call CloseWindow;
    /// unlike CloseWindow, setting the properties needs the window's thread.
    /// </summary>
    public static ProgressWindow ShowWindow(string progressMessage)
    {
      var downloadProgressWindow = new ProgressWindow();
      downloadProgressWindow.ProgressMessage = progressMessage;
      downloadProgressWindow.Show();
      return downloadProgressWindow;
    }
    public void CloseWindow()
    {
      // Invoke runs the delegate on the window's thread and waits, so this can be called from a
      // worker thread; the flag is set before Close so OnClosing lets this close through.
      Dispatcher.Invoke(new Action(delegate
                        {
                          _isClosable = true;
                          Close();
                        }));
    }
    private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      if (_isClosable == false)
      {
        // Any other close request, such as the title-bar button, is cancelled while the flag is
        // false.
        e.Cancel = true;
      }
    }
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      UpdateMessage();
      UpdatePercentage();
    }

    private void UpdatePercentage()
    {
      if (Progress.HasValue)
      {
        progressBar.IsIndeterminate = false;
        // Example: Progress = 0.4 stops the animation, puts 0.4 on the bar and shows the taskbar
        // button in Normal state at 0.4; setting null again returns both to indeterminate. Each
        // update replaces the TaskbarItemInfo with a new one.
        progressBar.Value = Progress.Value;

        TaskbarItemInfo = new TaskbarItemInfo
                          {
                            ProgressState = TaskbarItemProgressState.Normal,
                            ProgressValue = Progress.Value
                          };
      }
      else
      {
        progressBar.IsIndeterminate = true;
        TaskbarItemInfo = new TaskbarItemInfo
                          {
                            ProgressState = TaskbarItemProgressState.Indeterminate
                          };
      }
    }
    private void UpdateMessage()
    {
      messageTextBlock.Text = ProgressMessage;
    }
    private void OnDeactivated(object sender, EventArgs e)
    {
      Activate();
    }
  }
}
