// Stand-in for Telerik UI for WPF: the buttons, on top of the WPF buttons.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    public class RadButton : Button
    {
    }

    public class RadToggleButton : ToggleButton
    {
    }

    /// <summary>
    /// A button that opens DropDownContent in a popup below itself. A click toggles IsOpen;
    /// DropDownOpening is raised before the popup opens.
    /// </summary>
    public class RadDropDownButton : RadButton
    {
        public static readonly RoutedEvent DropDownOpeningEvent = EventManager.RegisterRoutedEvent(
            "DropDownOpening", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RadDropDownButton));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(RadDropDownButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenChanged));

        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register(
            "DropDownContent", typeof(object), typeof(RadDropDownButton), new PropertyMetadata(null, OnDropDownContentChanged));

        private readonly ContentPresenter _presenter = new ContentPresenter();
        private Popup _popup;

        public event RoutedEventHandler DropDownOpening
        {
            add { AddHandler(DropDownOpeningEvent, value); }
            remove { RemoveHandler(DropDownOpeningEvent, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public object DropDownContent
        {
            get { return GetValue(DropDownContentProperty); }
            set { SetValue(DropDownContentProperty, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            SetCurrentValue(IsOpenProperty, !IsOpen);
        }

        private Popup Popup
        {
            get
            {
                if (_popup == null)
                {
                    _popup = new Popup
                    {
                        PlacementTarget = this,
                        Placement = PlacementMode.Bottom,
                        StaysOpen = false,
                        Child = new Border
                        {
                            Background = SystemColors.WindowBrush,
                            BorderBrush = SystemColors.ActiveBorderBrush,
                            BorderThickness = new Thickness(1),
                            Child = _presenter
                        }
                    };
                    _popup.Closed += (s, e) => SetCurrentValue(IsOpenProperty, false);
                    AddLogicalChild(_popup);
                }

                return _popup;
            }
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (RadDropDownButton)d;
            if ((bool)e.NewValue)
            {
                button.RaiseEvent(new RoutedEventArgs(DropDownOpeningEvent, button));
                button.Popup.MinWidth = button.ActualWidth;
                button.Popup.IsOpen = true;
            }
            else if (button._popup != null)
            {
                button._popup.IsOpen = false;
            }
        }

        private static void OnDropDownContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadDropDownButton)d)._presenter.Content = e.NewValue;
        }
    }
}
