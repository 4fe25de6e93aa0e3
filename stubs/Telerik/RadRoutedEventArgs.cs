// Stand-in for Telerik UI for WPF: the routed event arguments and handler of the Telerik controls.
using System.Windows;

namespace Telerik.Windows
{
    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);

    public class RadRoutedEventArgs : RoutedEventArgs
    {
    }
}
