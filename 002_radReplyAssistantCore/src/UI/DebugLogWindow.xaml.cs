using System.Windows;
using rad.ReplyAssistant.Core.Logging;
using rad.ReplyAssistant.Core.UI.Components;

namespace rad.ReplyAssistant.Core.UI
{
  /// <summary>
  /// Shows the last log entries that CacheLogTarget keeps, oldest first.
  /// </summary>
  public partial class DebugLogWindow : WindowBase
  {
    private static bool loggingStarted;

    public DebugLogWindow()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Switches the window's log on (true) or off; ApplicationManager.InitializeLogging switches it
    /// on once CacheLogTarget is configured. While it is off the window shows nothing.
    /// </summary>
    public static void StartLogging(bool start)
    {
      loggingStarted = start;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      ShowCachedLogMessages();
    }

    private void RefreshButton_OnClick(object sender, RoutedEventArgs e)
    {
      ShowCachedLogMessages();
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void ShowCachedLogMessages()
    {
      LogTextBox.Text = loggingStarted ? CacheLogTarget.GetCachedLogMessages() : string.Empty;
      LogTextBox.ScrollToEnd();
    }
  }
}
