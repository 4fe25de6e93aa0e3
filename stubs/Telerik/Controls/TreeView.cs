// Stand-in for Telerik UI for WPF: the tree view on top of the WPF TreeView and TreeViewItem, adding
// extended selection, check boxes, in-place editing and drag and drop between items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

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
        public RadTreeViewDragEventArgs(RoutedEvent routedEvent, IEnumerable<object> draggedItems)
            : base(routedEvent)
        {
            DraggedItems = new Collection<object>(draggedItems.ToList());
        }

        public Collection<object> DraggedItems { get; }
    }

    public class RadTreeViewDragEndedEventArgs : RadTreeViewDragEventArgs
    {
        public RadTreeViewDragEndedEventArgs(RoutedEvent routedEvent, IEnumerable<object> draggedItems,
            RadTreeViewItem targetDropItem, DropPosition dropPosition)
            : base(routedEvent, draggedItems)
        {
            TargetDropItem = targetDropItem;
            DropPosition = dropPosition;
        }

        public RadTreeViewItem TargetDropItem { get; }

        public DropPosition DropPosition { get; }
    }

    public class RadTreeViewItemEditedEventArgs : RadRoutedEventArgs
    {
        public RadTreeViewItemEditedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }
    }

    public class RadTreeView : TreeView
    {
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(RadTreeView));

        public static readonly RoutedEvent ItemDoubleClickEvent = EventManager.RegisterRoutedEvent(
            "ItemDoubleClick", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadTreeView));

        public static readonly RoutedEvent CheckedEvent = EventManager.RegisterRoutedEvent(
            "Checked", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadTreeView));

        public static readonly RoutedEvent UncheckedEvent = EventManager.RegisterRoutedEvent(
            "Unchecked", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadTreeView));

        public static readonly RoutedEvent EditedEvent = EventManager.RegisterRoutedEvent(
            "Edited", RoutingStrategy.Bubble, typeof(RadTreeViewItemEditedEventHandler), typeof(RadTreeView));

        public static readonly RoutedEvent PreviewDragStartedEvent = EventManager.RegisterRoutedEvent(
            "PreviewDragStarted", RoutingStrategy.Bubble, typeof(RadTreeViewDragEventHandler), typeof(RadTreeView));

        public static readonly RoutedEvent PreviewDragEndedEvent = EventManager.RegisterRoutedEvent(
            "PreviewDragEnded", RoutingStrategy.Bubble, typeof(RadTreeViewDragEndedEventHandler), typeof(RadTreeView));

        public static readonly RoutedEvent DragEndedEvent = EventManager.RegisterRoutedEvent(
            "DragEnded", RoutingStrategy.Bubble, typeof(RadTreeViewDragEndedEventHandler), typeof(RadTreeView));

        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(
            "SelectionMode", typeof(SelectionMode), typeof(RadTreeView), new PropertyMetadata(SelectionMode.Single));

        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register(
            "IsEditable", typeof(bool), typeof(RadTreeView), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDragDropEnabledProperty = DependencyProperty.Register(
            "IsDragDropEnabled", typeof(bool), typeof(RadTreeView), new PropertyMetadata(false, OnIsDragDropEnabledChanged));

        public static readonly DependencyProperty IsOptionElementsEnabledProperty = DependencyProperty.Register(
            "IsOptionElementsEnabled", typeof(bool), typeof(RadTreeView), new PropertyMetadata(false));

        private const string DragFormat = "Telerik.Windows.Controls.RadTreeView.DraggedItems";

        private readonly ObservableCollection<object> _selectedItems = new ObservableCollection<object>();
        private object _pendingSelection;
        private Point _dragStart;
        private RadTreeViewItem _dragItem;

        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        public event RadRoutedEventHandler ItemDoubleClick
        {
            add { AddHandler(ItemDoubleClickEvent, value); }
            remove { RemoveHandler(ItemDoubleClickEvent, value); }
        }

        public event RadRoutedEventHandler Checked
        {
            add { AddHandler(CheckedEvent, value); }
            remove { RemoveHandler(CheckedEvent, value); }
        }

        public event RadRoutedEventHandler Unchecked
        {
            add { AddHandler(UncheckedEvent, value); }
            remove { RemoveHandler(UncheckedEvent, value); }
        }

        public event RadTreeViewItemEditedEventHandler Edited
        {
            add { AddHandler(EditedEvent, value); }
            remove { RemoveHandler(EditedEvent, value); }
        }

        public event RadTreeViewDragEventHandler PreviewDragStarted
        {
            add { AddHandler(PreviewDragStartedEvent, value); }
            remove { RemoveHandler(PreviewDragStartedEvent, value); }
        }

        public event RadTreeViewDragEndedEventHandler PreviewDragEnded
        {
            add { AddHandler(PreviewDragEndedEvent, value); }
            remove { RemoveHandler(PreviewDragEndedEvent, value); }
        }

        public event RadTreeViewDragEndedEventHandler DragEnded
        {
            add { AddHandler(DragEndedEvent, value); }
            remove { RemoveHandler(DragEndedEvent, value); }
        }

        public SelectionMode SelectionMode
        {
            get { return (SelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        public bool IsDragDropEnabled
        {
            get { return (bool)GetValue(IsDragDropEnabledProperty); }
            set { SetValue(IsDragDropEnabledProperty, value); }
        }

        /// <summary>Shows a check box in front of every item, bound to the item's CheckState.</summary>
        public bool IsOptionElementsEnabled
        {
            get { return (bool)GetValue(IsOptionElementsEnabledProperty); }
            set { SetValue(IsOptionElementsEnabledProperty, value); }
        }

        /// <summary>
        /// The WPF selection, made settable: setting it selects the item's container. An item whose
        /// container does not exist yet is selected once ExpandAll has created it.
        /// </summary>
        public new object SelectedItem
        {
            get { return base.SelectedItem; }
            set
            {
                var container = ContainerFromItemRecursive(value);
                _pendingSelection = container == null ? value : null;
                if (container != null)
                {
                    container.IsSelected = true;
                }
                else if (value == null && ContainerFromItemRecursive(base.SelectedItem) is RadTreeViewItem selected)
                {
                    selected.IsSelected = false;
                }
            }
        }

        /// <summary>All selected items. With Extended selection Ctrl+click adds to them.</summary>
        public ObservableCollection<object> SelectedItems
        {
            get { return _selectedItems; }
        }

        public ScrollViewer ScrollViewer
        {
            get { return FindDescendant<ScrollViewer>(this); }
        }

        public void ExpandAll()
        {
            SetIsExpanded(this, true);
            if (_pendingSelection != null)
            {
                SelectedItem = _pendingSelection;
            }
        }

        public void CollapseAll()
        {
            SetIsExpanded(this, false);
        }

        /// <summary>The container of an item at any depth, among the containers created so far.</summary>
        public RadTreeViewItem ContainerFromItemRecursive(object item)
        {
            return item == null ? null : FindContainer(this, item);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeViewItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ((RadTreeViewItem)element).PrepareOptionElement(this);
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            var removed = new List<object>();
            var added = new List<object>();
            var extend = SelectionMode == SelectionMode.Multiple ||
                         (SelectionMode == SelectionMode.Extended && (Keyboard.Modifiers & ModifierKeys.Control) != 0);
            if (!extend)
            {
                removed.AddRange(_selectedItems.Where(i => !Equals(i, e.NewValue)));
                foreach (var item in removed)
                {
                    _selectedItems.Remove(item);
                    ContainerFromItemRecursive(item)?.ClearValue(BackgroundProperty);
                }
            }

            if (e.NewValue != null && !_selectedItems.Contains(e.NewValue))
            {
                _selectedItems.Add(e.NewValue);
                added.Add(e.NewValue);
            }

            // The WPF tree highlights only its own selected item; the others of an extended
            // selection are marked through their background.
            foreach (var item in _selectedItems.Where(i => !Equals(i, e.NewValue)))
            {
                ContainerFromItemRecursive(item)?.SetCurrentValue(BackgroundProperty, SystemColors.InactiveSelectionHighlightBrush);
            }

            if (removed.Count > 0 || added.Count > 0)
            {
                RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, removed, added));
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.F2 && IsEditable && ContainerFromItemRecursive(base.SelectedItem) is RadTreeViewItem item)
            {
                e.Handled = item.BeginEdit();
            }

            if (!e.Handled)
            {
                base.OnKeyDown(e);
            }
        }

        #region Drag and drop

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            _dragStart = e.GetPosition(this);
            _dragItem = IsDragDropEnabled ? FindAncestor<RadTreeViewItem>(e.OriginalSource as DependencyObject) : null;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (_dragItem == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            var offset = e.GetPosition(this) - _dragStart;
            if (Math.Abs(offset.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(offset.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            var draggedItem = ItemFromContainer(_dragItem);
            _dragItem = null;
            var draggedItems = _selectedItems.Contains(draggedItem) ? _selectedItems.ToList() : new List<object> { draggedItem };
            var started = new RadTreeViewDragEventArgs(PreviewDragStartedEvent, draggedItems);
            RaiseEvent(started);
            if (started.Handled)
            {
                return;
            }

            DragDrop.DoDragDrop(this, new DataObject(DragFormat, started.DraggedItems.ToList()), DragDropEffects.Move);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            e.Effects = e.Data.GetDataPresent(DragFormat) ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            if (!(e.Data.GetData(DragFormat) is List<object> draggedItems))
            {
                return;
            }

            e.Handled = true;
            var target = FindAncestor<RadTreeViewItem>(e.OriginalSource as DependencyObject);
            var position = DropPosition.After;
            if (target != null)
            {
                var header = (target.Template?.FindName("PART_Header", target) as FrameworkElement) ?? target;
                var y = e.GetPosition(header).Y;
                position = y < header.ActualHeight / 4 ? DropPosition.Before
                    : y > header.ActualHeight * 3 / 4 ? DropPosition.After
                    : DropPosition.Inside;
            }

            var preview = new RadTreeViewDragEndedEventArgs(PreviewDragEndedEvent, draggedItems, target, position);
            RaiseEvent(preview);
            if (preview.Handled || !MoveItems(draggedItems, target, position))
            {
                return;
            }

            RaiseEvent(new RadTreeViewDragEndedEventArgs(DragEndedEvent, draggedItems, target, position));
        }

        /// <summary>
        /// Moves the dragged data items within the source collections of the tree. Returns false
        /// when nothing could be moved (read-only collections, or a drop into a dragged item).
        /// </summary>
        private bool MoveItems(List<object> draggedItems, RadTreeViewItem target, DropPosition position)
        {
            IList targetList;
            object anchor = null;
            if (target == null)
            {
                targetList = ItemsSource as IList;
            }
            else if (position == DropPosition.Inside)
            {
                targetList = target.ItemsSource as IList;
            }
            else
            {
                anchor = ItemFromContainer(target);
                targetList = (ItemsControl.ItemsControlFromItemContainer(target)?.ItemsSource) as IList;
            }

            if (targetList == null || targetList.IsReadOnly)
            {
                return false;
            }

            for (var ancestor = target; ancestor != null; ancestor = ancestor.ParentItem)
            {
                if (draggedItems.Contains(ItemFromContainer(ancestor)) &&
                    (position == DropPosition.Inside || ancestor != target))
                {
                    return false;
                }
            }

            var moved = false;
            foreach (var item in draggedItems)
            {
                var container = ContainerFromItemRecursive(item);
                var sourceList = container == null
                    ? null
                    : (ItemsControl.ItemsControlFromItemContainer(container)?.ItemsSource) as IList;
                if (sourceList == null || sourceList.IsReadOnly || Equals(item, anchor))
                {
                    continue;
                }

                sourceList.Remove(item);
                var index = anchor == null ? targetList.Count : targetList.IndexOf(anchor);
                if (index < 0)
                {
                    index = targetList.Count;
                }
                else if (anchor != null && position == DropPosition.After)
                {
                    index++;
                }

                targetList.Insert(index, item);
                if (position == DropPosition.After)
                {
                    anchor = item;
                }

                moved = true;
            }

            return moved;
        }

        #endregion

        internal object ItemFromContainer(RadTreeViewItem container)
        {
            var owner = ItemsControl.ItemsControlFromItemContainer(container);
            return owner?.ItemContainerGenerator.ItemFromContainer(container);
        }

        internal static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
            {
                element = element is Visual || element is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(element)
                    : LogicalTreeHelper.GetParent(element);
            }

            return (T)element;
        }

        internal static T FindDescendant<T>(DependencyObject element) where T : DependencyObject
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var found = child as T ?? FindDescendant<T>(child);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        private static RadTreeViewItem FindContainer(ItemsControl parent, object item)
        {
            if (parent.ItemContainerGenerator.ContainerFromItem(item) is RadTreeViewItem direct)
            {
                return direct;
            }

            foreach (var child in parent.Items)
            {
                if (parent.ItemContainerGenerator.ContainerFromItem(child) is RadTreeViewItem container &&
                    FindContainer(container, item) is RadTreeViewItem found)
                {
                    return found;
                }
            }

            return null;
        }

        private static void SetIsExpanded(ItemsControl parent, bool isExpanded)
        {
            // Containers of collapsed items are created by layout, so layout runs after each expand.
            parent.UpdateLayout();
            foreach (var child in parent.Items)
            {
                if (parent.ItemContainerGenerator.ContainerFromItem(child) is RadTreeViewItem container)
                {
                    container.IsExpanded = isExpanded;
                    SetIsExpanded(container, isExpanded);
                }
            }
        }

        private static void OnIsDragDropEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadTreeView)d).AllowDrop = (bool)e.NewValue;
        }
    }

    public class RadTreeViewItem : TreeViewItem
    {
        public static readonly DependencyProperty CheckStateProperty = DependencyProperty.Register(
            "CheckState", typeof(ToggleState), typeof(RadTreeViewItem),
            new FrameworkPropertyMetadata(ToggleState.Off, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCheckStateChanged));

        private Popup _editPopup;
        private DataTemplate _optionTemplate;

        public RadTreeViewItem ParentItem
        {
            get { return ItemsControl.ItemsControlFromItemContainer(this) as RadTreeViewItem; }
        }

        public ToggleState CheckState
        {
            get { return (ToggleState)GetValue(CheckStateProperty); }
            set { SetValue(CheckStateProperty, value); }
        }

        internal RadTreeView ParentTreeView
        {
            get { return RadTreeView.FindAncestor<RadTreeView>(this); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeViewItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var tree = ParentTreeView;
            if (tree != null)
            {
                ((RadTreeViewItem)element).PrepareOptionElement(tree);
            }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // Every item on the way up gets the double click; only the item that was hit reports it.
            if (RadTreeView.FindAncestor<RadTreeViewItem>(e.OriginalSource as DependencyObject) == this)
            {
                var args = new RadRoutedEventArgs(RadTreeView.ItemDoubleClickEvent, this);
                RaiseEvent(args);
                e.Handled = args.Handled;
            }
        }

        /// <summary>
        /// With the tree's IsOptionElementsEnabled the header gets a check box in front of the
        /// header template; the box and CheckState follow each other.
        /// </summary>
        internal void PrepareOptionElement(RadTreeView tree)
        {
            if (!tree.IsOptionElementsEnabled || (HeaderTemplate != null && HeaderTemplate == _optionTemplate))
            {
                return;
            }

            var checkBox = new FrameworkElementFactory(typeof(CheckBox));
            checkBox.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            checkBox.SetValue(MarginProperty, new Thickness(0, 0, 4, 0));
            checkBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding("CheckState")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(RadTreeViewItem), 1),
                Mode = BindingMode.TwoWay,
                Converter = ToggleStateConverter.Instance
            });
            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetBinding(ContentPresenter.ContentProperty, new Binding());
            header.SetValue(ContentPresenter.ContentTemplateProperty, HeaderTemplate);
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.AppendChild(checkBox);
            panel.AppendChild(header);
            _optionTemplate = new DataTemplate { VisualTree = panel };
            HeaderTemplate = _optionTemplate;
        }

        /// <summary>
        /// Edits the header text in a text box over the header. The text is written to the source
        /// property that the header's first TextBlock is bound to; Enter or leaving the box commits,
        /// Escape cancels. Returns false when the header shows no bound text.
        /// </summary>
        internal bool BeginEdit()
        {
            var header = Template?.FindName("PART_Header", this) as FrameworkElement;
            var textBlock = header == null ? null : RadTreeView.FindDescendant<TextBlock>(header);
            var binding = textBlock == null ? null : BindingOperations.GetBindingExpression(textBlock, TextBlock.TextProperty);
            if (binding == null || _editPopup != null)
            {
                return false;
            }

            var textBox = new TextBox { Text = textBlock.Text, MinWidth = header.ActualWidth };
            _editPopup = new Popup
            {
                PlacementTarget = header,
                Placement = PlacementMode.Relative,
                StaysOpen = false,
                Child = textBox
            };
            var committed = false;
            void Finish(bool commit)
            {
                if (committed)
                {
                    return;
                }

                committed = true;
                _editPopup.IsOpen = false;
                _editPopup = null;
                if (commit && textBox.Text != textBlock.Text && WriteSource(binding, textBox.Text))
                {
                    RaiseEvent(new RadTreeViewItemEditedEventArgs(RadTreeView.EditedEvent));
                }

                Focus();
            }

            textBox.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter || e.Key == Key.Escape)
                {
                    e.Handled = true;
                    Finish(e.Key == Key.Enter);
                }
            };
            textBox.LostKeyboardFocus += (s, e) => Finish(true);
            _editPopup.Closed += (s, e) => Finish(true);
            _editPopup.IsOpen = true;
            textBox.Focus();
            textBox.SelectAll();
            return true;
        }

        private static bool WriteSource(BindingExpression binding, string text)
        {
            var source = binding.ResolvedSource;
            var property = source == null || binding.ResolvedSourcePropertyName == null
                ? null
                : TypeDescriptor.GetProperties(source)[binding.ResolvedSourcePropertyName];
            if (property == null || property.IsReadOnly || property.PropertyType != typeof(string))
            {
                return false;
            }

            property.SetValue(source, text);
            return true;
        }

        private static void OnCheckStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (RadTreeViewItem)d;
            switch ((ToggleState)e.NewValue)
            {
                case ToggleState.On:
                    item.RaiseEvent(new RadRoutedEventArgs(RadTreeView.CheckedEvent, item));
                    break;
                case ToggleState.Off:
                    item.RaiseEvent(new RadRoutedEventArgs(RadTreeView.UncheckedEvent, item));
                    break;
            }
        }

        private sealed class ToggleStateConverter : IValueConverter
        {
            public static readonly ToggleStateConverter Instance = new ToggleStateConverter();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                switch ((ToggleState)value)
                {
                    case ToggleState.On:
                        return true;
                    case ToggleState.Off:
                        return false;
                    default:
                        return null;
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var isChecked = (bool?)value;
                return isChecked == true ? ToggleState.On : isChecked == false ? ToggleState.Off : ToggleState.Indeterminate;
            }
        }
    }
}
