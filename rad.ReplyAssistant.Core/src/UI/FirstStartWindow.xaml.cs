using System.Windows;
using Unity;
using rad.ReplyAssistant.Core.UI.Components;

namespace rad.ReplyAssistant.Core.UI
{
  /// <summary>
  /// The first-start wizard: asks for the user's names. OK stores them (FirstStartWindowModel.Save)
  /// and ends the first start; Cancel leaves it to be shown again at the next start.
  /// </summary>
  public partial class FirstStartWindow : WindowBase
  {
    public FirstStartWindow()
    {
      InitializeComponent();
    }

    [Dependency]
    public FirstStartWindowModel Model { get; set; }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      Model.Load();
      DataContext = Model;
    }

    private void OkayButton_OnClick(object sender, RoutedEventArgs e)
    {
      Model.Save();
      DialogResult = true;
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
    }
  }
}
