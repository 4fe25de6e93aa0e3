// Stand-in for Telerik UI for WPF: menus on top of the WPF Menu, MenuItem and ContextMenu.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadMenu : Menu
    {
    }

    public class RadMenuItem : MenuItem
    {
        public new event RadRoutedEventHandler Click;
    }

    /// <summary>A WPF ContextMenu that is attached to an element with RadContextMenu.ContextMenu.</summary>
    public class RadContextMenu : ContextMenu
    {
        public new static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached(
            "ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu));

        public event RadRoutedEventHandler Opening;

        public string EventName { get; set; }

        public static RadContextMenu GetContextMenu(UIElement element)
        {
            return (RadContextMenu)element.GetValue(ContextMenuProperty);
        }

        public static void SetContextMenu(UIElement element, RadContextMenu value)
        {
            element.SetValue(ContextMenuProperty, value);
        }
    }
}
