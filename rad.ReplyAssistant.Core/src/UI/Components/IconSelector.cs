using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using rad.ReplyAssistant.Core.Tools;

namespace rad.ReplyAssistant.Core.UI.Components
{
  /// <summary>
  /// Picks an icon from the Icons folder beside the assembly (IconTools). The open button shows
  /// the icons in a drop-down; the picked icon's file name becomes Text.
  /// </summary>
  public class IconSelector : TextBoxWithOpenButton
  {
    public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
      "IsDropDownOpen", typeof(bool), typeof(IconSelector), new PropertyMetadata(false));

    public static readonly DependencyProperty SelectedIconProperty = DependencyProperty.Register(
      "SelectedIcon", typeof(string), typeof(IconSelector), new PropertyMetadata(null, OnSelectedIconPropertyChanged));

    private readonly ObservableCollection<string> _icons;

    public IconSelector()
    {
      DefaultStyleKey = typeof(IconSelector);
      _icons = new ObservableCollection<string>();
    }

    /// <summary>
    /// The full paths of the icon files found by PrepareIconsAsync.
    /// </summary>
    public ObservableCollection<string> Icons
    {
      get { return _icons; }
    }

    public bool IsDropDownOpen
    {
      get { return (bool)GetValue(IsDropDownOpenProperty); }
      set { SetValue(IsDropDownOpenProperty, value); }
    }

    public string SelectedIcon
    {
      get { return (string)GetValue(SelectedIconProperty); }
      set { SetValue(SelectedIconProperty, value); }
    }

    /// <summary>
    /// Lists the *.png files of the Icons folder on a worker thread and fills Icons on the
    /// calling (UI) thread. A missing folder gives an empty list.
    /// </summary>
    public async void PrepareIconsAsync()
    {
      var directory = IconTools.GetIconDirectoryPath();
      var files = await Task.Run(() => Directory.Exists(directory)
                                         ? Directory.GetFiles(directory, "*.png")
                                         : new string[0]);

      _icons.Clear();
      foreach (var file in files.OrderBy(x => x))
      {
        _icons.Add(file);
      }
    }

    protected override void OnOpen()
    {
      if (!_icons.Any())
      {
        PrepareIconsAsync();
      }

      IsDropDownOpen = !IsDropDownOpen;
    }

    private static void OnSelectedIconPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
      var iconSelector = dependencyObject as IconSelector;
      if (iconSelector == null || e.NewValue == null)
      {
        return;
      }

      iconSelector.Text = Path.GetFileName((string)e.NewValue);
      iconSelector.IsDropDownOpen = false;
    }
  }
}
