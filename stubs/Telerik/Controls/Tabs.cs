// Stand-in for Telerik UI for WPF: the tab control on top of the WPF TabControl, with
// PreviewSelectionChanged.
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public delegate void RadSelectionChangedEventHandler(object sender, RadSelectionChangedEventArgs e);

    public class RadSelectionChangedEventArgs : SelectionChangedEventArgs
    {
        public RadSelectionChangedEventArgs(RoutedEvent routedEvent, IList removedItems, IList addedItems)
            : base(routedEvent, removedItems, addedItems)
        {
        }
    }

    public class RadTabControl : TabControl
    {
        public event RadSelectionChangedEventHandler PreviewSelectionChanged;

        public new event RadSelectionChangedEventHandler SelectionChanged;
    }

    public class RadTabItem : TabItem
    {
    }
}
