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

    public class RadDropDownButton : RadButton
    {
        public event RoutedEventHandler DropDownOpening;

        public bool IsOpen { get; set; }

        public object DropDownContent { get; set; }
    }
}
