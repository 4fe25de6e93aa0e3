/*
 * Shows the About dialog: on load it fills the version and build date from the build info of the
 * assembly that contains this window, and it hides the token issuer and edition rows. The window
 * reports itself to WindowManager as opened in its constructor, before InitializeComponent, and as
 * closed in OnClosed, so the two calls stay paired.
 */
using System.Windows;
using System.Windows.Navigation;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.UI.Components;

namespace rad.ReplyAssistant.Core.UI
{
  /// <summary>
  /// Interaktionslogik für AboutWindow.xaml
  /// </summary>
  public partial class AboutWindow
  {
    public AboutWindow()
    {
      WindowManager.Current.OnWindowOpenened(WindowIdentifiers.MainWindow);
      InitializeComponent();
    }

    private void OkayButton_OnClick(object sender, RoutedEventArgs e)
    {
      // Setting DialogResult closes the window when it was opened with ShowDialog.
      DialogResult = true;
    }
    private void OnClosed(object sender, System.EventArgs e)
    {
      WindowManager.Current.OnWindowClosed(WindowIdentifiers.MainWindow);
    }
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      var assemblyBuildInfo = AssemblyBuildInfo.GetBuildInfo(typeof (AboutWindow));
      VersionTextBlock.Text = assemblyBuildInfo.BuildVersion.ToString();
      BuildDateTextBlock.Text = assemblyBuildInfo.BuildDate.ToShortDateString();

      TokenIssuerTextBlock.Visibility = Visibility.Collapsed;
      TokenIssuerValueTextBlock.Visibility = Visibility.Collapsed;

      EditionTextBlock.Visibility = Visibility.Collapsed;
      EditionValueTextBlock.Visibility = Visibility.Collapsed;
    }
    private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
    {
      System.Diagnostics.Process.Start(e.Uri.ToString());
    }
  }
}
