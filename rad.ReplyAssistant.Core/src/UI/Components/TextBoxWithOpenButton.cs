using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace rad.ReplyAssistant.Core.UI.Components
{
  /// <summary>
  /// A text with an "open…" button beside it. The template supplies the button as
  /// PART_OpenButton; a click on it calls OnOpen.
  /// </summary>
  [TemplatePart(Name = "PART_OpenButton", Type = typeof(ButtonBase))]
  public abstract class TextBoxWithOpenButton : Control
  {
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
      "Text", typeof(string), typeof(TextBoxWithOpenButton),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    private ButtonBase _openButton;

    public string Text
    {
      get { return (string)GetValue(TextProperty); }
      set { SetValue(TextProperty, value); }
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      if (_openButton != null)
      {
        _openButton.Click -= OpenButtonOnClick;
      }

      _openButton = GetTemplateChild("PART_OpenButton") as ButtonBase;
      if (_openButton != null)
      {
        _openButton.Click += OpenButtonOnClick;
      }
    }

    protected abstract void OnOpen();

    private void OpenButtonOnClick(object sender, RoutedEventArgs e)
    {
      OnOpen();
    }
  }
}
