// Stand-in for Telerik UI for WPF: the progress bar (the WPF ProgressBar) and the busy indicator.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public class RadProgressBar : ProgressBar
    {
    }

    /// <summary>
    /// Shows its content and, while IsBusy, covers it with a running progress bar that also keeps
    /// the mouse from the content.
    /// </summary>
    public class RadBusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            "IsBusy", typeof(bool), typeof(RadBusyIndicator), new PropertyMetadata(false));

        static RadBusyIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadBusyIndicator), new FrameworkPropertyMetadata(typeof(RadBusyIndicator)));
            TemplateProperty.OverrideMetadata(typeof(RadBusyIndicator), new FrameworkPropertyMetadata(CreateTemplate()));
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        private static ControlTemplate CreateTemplate()
        {
            var isBusy = new Binding("IsBusy") { RelativeSource = RelativeSource.TemplatedParent };
            var progress = new FrameworkElementFactory(typeof(ProgressBar));
            progress.SetValue(WidthProperty, 150.0);
            progress.SetValue(HeightProperty, 15.0);
            progress.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            progress.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            progress.SetBinding(ProgressBar.IsIndeterminateProperty, isBusy);
            var overlay = new FrameworkElementFactory(typeof(Border));
            overlay.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x80, 0xFF, 0xFF, 0xFF)));
            overlay.SetBinding(VisibilityProperty, new Binding("IsBusy")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            overlay.AppendChild(progress);
            var grid = new FrameworkElementFactory(typeof(Grid));
            grid.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            grid.AppendChild(overlay);
            return new ControlTemplate(typeof(RadBusyIndicator)) { VisualTree = grid };
        }
    }
}
