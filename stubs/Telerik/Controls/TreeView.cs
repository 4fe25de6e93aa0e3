// Stand-in for Telerik UI for WPF: the tree view on top of the WPF TreeView and TreeViewItem, with
// the members for extended selection, check boxes, in-place editing and drag and drop.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public enum DropPosition
    {
        Before,
        Inside,
        After
    }

    public delegate void RadTreeViewDragEventHandler(object sender, RadTreeViewDragEventArgs e);

    public delegate void RadTreeViewDragEndedEventHandler(object sender, RadTreeViewDragEndedEventArgs e);

    public delegate void RadTreeViewItemEditedEventHandler(object sender, RadTreeViewItemEditedEventArgs e);

    public class RadTreeViewDragEventArgs : RadRoutedEventArgs
    {
        public Collection<object> DraggedItems { get; } = new Collection<object>();
    }

    public class RadTreeViewDragEndedEventArgs : RadTreeViewDragEventArgs
    {
        public RadTreeViewItem TargetDropItem { get; set; }

        public DropPosition DropPosition { get; set; }
    }

    public class RadTreeViewItemEditedEventArgs : RadRoutedEventArgs
    {
    }

    public class RadTreeView : TreeView
    {
        public event SelectionChangedEventHandler SelectionChanged;

        public event RadRoutedEventHandler ItemDoubleClick;

        public event RadRoutedEventHandler Checked;

        public event RadRoutedEventHandler Unchecked;

        public event RadTreeViewItemEditedEventHandler Edited;

        public event RadTreeViewDragEventHandler PreviewDragStarted;

        public event RadTreeViewDragEndedEventHandler PreviewDragEnded;

        public event RadTreeViewDragEndedEventHandler DragEnded;

        public SelectionMode SelectionMode { get; set; }

        public bool IsEditable { get; set; }

        public bool IsDragDropEnabled { get; set; }

        public bool IsOptionElementsEnabled { get; set; }

        public new object SelectedItem { get; set; }

        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        public ScrollViewer ScrollViewer { get; set; }

        public void ExpandAll()
        {
        }

        public void CollapseAll()
        {
        }

        public RadTreeViewItem ContainerFromItemRecursive(object item)
        {
            return ItemContainerGenerator.ContainerFromItem(item) as RadTreeViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeViewItem;
        }
    }

    public class RadTreeViewItem : TreeViewItem
    {
        public static readonly DependencyProperty CheckStateProperty = DependencyProperty.Register(
            "CheckState", typeof(ToggleState), typeof(RadTreeViewItem));

        public RadTreeViewItem ParentItem
        {
            get { return ItemsControl.ItemsControlFromItemContainer(this) as RadTreeViewItem; }
        }

        public ToggleState CheckState
        {
            get { return (ToggleState)GetValue(CheckStateProperty); }
            set { SetValue(CheckStateProperty, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeViewItem;
        }
    }
}
