/*
 * Implements a drop-down whose list is a tree: a dropdown button from the template hosts a tree
 * view that mirrors this control's ItemsSource and SelectedItem. Opening the drop-down copies the
 * items and the selection into the tree and expands it. It then queues a pass that collapses
 * everything except the selected item's ancestors and the first root. A pick in the open tree
 * raises PreviewSelectionChanged, and unless a handler marks it handled, the popup state is
 * updated and SelectedItem is set. Every SelectedItem change, whether from a pick or from code,
 * raises SelectionChanged through the virtual OnSelectionChanged, which subclasses override to
 * react.
 */
using Licensing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace rad.ReplyAssistant.Core.UI.Components
{
  [TemplatePart(Name = "TreeView", Type = typeof(RadTreeView))]
  [TemplatePart(Name = "DropDownButton", Type = typeof(RadDropDownButton))]
  public class TreeViewComboBox : System.Windows.Controls.ItemsControl
  {
    /// <summary>
    /// Raised from TreeViewOnSelectionChanged before a tree pick is applied; handlers can set
    /// Handled to veto the pick.
    /// </summary>
    public static readonly RoutedEvent PreviewSelectionChangedEvent = EventManager.RegisterRoutedEvent(StringTable.ReadString(22688), (RoutingStrategy) ConstantTable.GetInt(2976), typeof (SelectionChangedEventHandler), typeof (TreeViewComboBox));
    public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(StringTable.ReadString(22735), (RoutingStrategy) ConstantTable.GetInt(2980), typeof (SelectionChangedEventHandler), typeof (TreeViewComboBox));
    public static DependencyProperty SelectedItemProperty = DependencyProperty.Register(StringTable.ReadString(22768), typeof (object), typeof (TreeViewComboBox), new PropertyMetadata((object) null, new PropertyChangedCallback(OnSelectedItemPropertyChanged)));
    public static DependencyProperty ContentTemplateProperty = DependencyProperty.Register(StringTable.ReadString(22793), typeof (DataTemplate), typeof (TreeViewComboBox), new PropertyMetadata((PropertyChangedCallback) null));
    /// <summary>
    /// Found in OnApplyTemplate; its IsOpen state decides whether tree selection changes are
    /// treated as user picks.
    /// </summary>
    private RadDropDownButton comboBoxPopup;
    /// <summary>
    /// Set around DropDownButtonOnDropDownOpening's copy of the selection into the tree, so that
    /// TreeViewOnSelectionChanged can ignore the tree's echo of that copy, according to the flag's
    /// value.
    /// </summary>
    private bool isInternalChange;
    private RadTreeView treeView;

    public TreeViewComboBox()
    {
      DefaultStyleKey = typeof (TreeViewComboBox);
    }

    public DataTemplate ContentTemplate
    {
      get
      {
        try
        {
          return (DataTemplate) this.GetValue(ContentTemplateProperty);
        }
        catch (Exception ex)
        {
          ExceptionReporter.ReportDisposeFailure(ex, this);
          throw;
        }
      }
      set
      {
        try
        {
          this.SetValue(ContentTemplateProperty, value);
        }
        catch (Exception ex)
        {
          ExceptionReporter.ReportLoadException(ex, this, value);
          throw;
        }
      }
    }

    public object SelectedItem
    {
      get
      {
        try
        {
          return this.GetValue(SelectedItemProperty);
        }
        catch (Exception ex)
        {
          ExceptionReporter.ReportDisposeFailure(ex, this);
          throw;
        }
      }
      set
      {
        try
        {
          this.SetValue(SelectedItemProperty, value);
        }
        catch (Exception ex)
        {
          ExceptionReporter.ReportLoadException(ex, this, value);
          throw;
        }
      }
    }

    public event SelectionChangedEventHandler PreviewSelectionChanged
    {
      add
      {
        try
        {
          this.AddHandler(TreeViewComboBox.PreviewSelectionChangedEvent, value);
        }
        catch (Exception ex)
        {
          ExceptionReporter.ReportLoadException(ex, this, value);
          throw;
        }
      }
      remove
      {
        try
        {
          this.RemoveHandler(TreeViewComboBox.PreviewSelectionChangedEvent, value);
        }
        catch (Exception ex)
        {
          ExceptionReporter.ReportLoadException(ex, this, value);
          throw;
        }
      }
    }

    public event SelectionChangedEventHandler SelectionChanged
    {
      add
      {
        try
        {
          this.AddHandler(TreeViewComboBox.SelectionChangedEvent, value);
        }
        catch (Exception ex)
        {
          ExceptionReporter.ReportLoadException(ex, this, value);
          throw;
        }
      }
      remove
      {
        try
        {
          this.RemoveHandler(TreeViewComboBox.SelectionChangedEvent, value);
        }
        catch (Exception ex)
        {
          ExceptionReporter.ReportLoadException(ex, this, value);
          throw;
        }
      }
    }

    private static void OnSelectedItemPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      TreeViewComboBox treeViewComboBox = null;
      try
      {
        treeViewComboBox = dependencyObject as TreeViewComboBox;
        if (treeViewComboBox == null)
          return;
        treeViewComboBox.OnSelectedItemChanged(dependencyPropertyChangedEventArgs.OldValue, dependencyPropertyChangedEventArgs.NewValue);
      }
      catch (Exception ex)
      {
        ExceptionReporter.ReportEventException(ex, dependencyObject, dependencyPropertyChangedEventArgs, treeViewComboBox);
        throw;
      }
    }

    public override void OnApplyTemplate()
    {
      try
      {
        base.OnApplyTemplate();
        this.treeView = this.GetTemplateChild(StringTable.ReadString(22642)) as RadTreeView;
        this.comboBoxPopup = this.GetTemplateChild(StringTable.ReadString(22659)) as RadDropDownButton;
        // Both parts are looked up by names from the string table; if either is missing or of
        // another type, no handlers are attached, and the drop-down neither fills the tree nor
        // reports picks.
        if (this.comboBoxPopup == null || this.treeView == null)
          return;
        this.comboBoxPopup.DropDownOpening += this.DropDownButtonOnDropDownOpening;
        this.treeView.SelectionChanged += this.TreeViewOnSelectionChanged;
      }
      catch (Exception ex)
      {
        ExceptionReporter.ReportDisposeFailure(ex, this);
        throw;
      }
    }

    private void DropDownButtonOnDropDownOpening(object sender, RoutedEventArgs routedEventArgs)
    {
      try
      {
        this.isInternalChange = ConstantTable.GetInt(2956) != 0;
        // The tree is refilled on each opening, so changes made to ItemsSource while the drop-down
        // is closed show the next time it opens.
        this.treeView.ItemsSource = this.ItemsSource;
        this.treeView.SelectedItem = this.SelectedItem;
        // Expanding every node first lets item containers be generated, so that the deferred pass
        // can find the selected item's container.
        this.treeView.ExpandAll();
        // Queued on the dispatcher, so it runs after this handler returns and the tree has taken
        // in the new items and selection.
        this.Dispatcher.BeginInvoke(new Action(this.ExpandSelectedItemParentsDeferred));
        this.isInternalChange = ConstantTable.GetInt(2960) != 0;
      }
      catch (Exception ex)
      {
        ExceptionReporter.ReportEventException(ex, this, sender, routedEventArgs);
        throw;
      }
    }

    protected virtual void OnPreviewSelectionChanged(SelectionChangedEventArgs e)
    {
      try
      {
        // The args object is given the preview event id before raising, so callers may pass args
        // built for another event.
        e.RoutedEvent = TreeViewComboBox.PreviewSelectionChangedEvent;
        this.RaiseEvent(e);
      }
      catch (Exception ex)
      {
        ExceptionReporter.ReportLoadException(ex, this, e);
        throw;
      }
    }

    /// <summary>
    /// oldValue is the old value and newValue the new one. A null side gives an empty list, so clearing the
    /// choice reports one removed item and no added items.
    /// </summary>
    private void OnSelectedItemChanged(object oldValue, object newValue)
    {
      List<object> addedItems = null;
      List<object> removedItems = null;
      SelectionChangedEventArgs eventArgs = null;
      try
      {
        addedItems = new List<object>();
        removedItems = new List<object>();
        if (oldValue != null)
          removedItems.Add(oldValue);
        if (newValue != null)
          addedItems.Add(newValue);
        // Built with the preview event id, but OnSelectionChanged replaces RoutedEvent with
        // SelectionChangedEvent before raising; subclass overrides therefore see this call for
        // each SelectedItem change, including changes made in code.
        eventArgs = new SelectionChangedEventArgs(TreeViewComboBox.PreviewSelectionChangedEvent, removedItems, addedItems) { RoutedEvent = TreeViewComboBox.PreviewSelectionChangedEvent, Source = this };
        this.OnSelectionChanged(eventArgs);
      }
      catch (Exception ex)
      {
        ExceptionReporter.ReportExtendedException(ex, this, oldValue, newValue, addedItems, removedItems, eventArgs);
        throw;
      }
    }

    private void TreeViewOnSelectionChanged(object sender, SelectionChangedEventArgs eventArgs)
    {
      SelectionChangedEventArgs e = null;
      try
      {
        // Tree selection changes count as picks only when the flag allows it and the popup is
        // open; changes made while it is closed are ignored.
        if (!this.isInternalChange)
        {
          if (this.comboBoxPopup.IsOpen)
          {
            e = new SelectionChangedEventArgs(TreeViewComboBox.PreviewSelectionChangedEvent, eventArgs.RemovedItems, eventArgs.AddedItems)
            {
              RoutedEvent = TreeViewComboBox.PreviewSelectionChangedEvent,
              Source = this
            };
            this.OnPreviewSelectionChanged(e);
            // A handler that sets Handled leaves SelectedItem and the popup untouched.
            if (!e.Handled)
            {
              this.comboBoxPopup.IsOpen = ConstantTable.GetInt(2964) != 0;
              // Takes the first added item, or null when the tree only removed a selection.
              // Assigning it fires OnSelectedItemPropertyChanged and then SelectionChanged, unless
              // the value equals the current one, because WPF skips the callback in that case.
              this.SelectedItem = eventArgs.AddedItems.OfType<object>().FirstOrDefault<object>();
            }
          }
        }
      }
      catch (Exception ex)
      {
        ExceptionReporter.ReportStateException(ex, this, sender, eventArgs, e);
        throw;
      }
    }

    protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
    {
      try
      {
        e.RoutedEvent = TreeViewComboBox.SelectionChangedEvent;
        this.RaiseEvent(e);
      }
      catch (Exception ex)
      {
        ExceptionReporter.ReportLoadException(ex, this, e);
        throw;
      }
    }

    private void ExpandSelectedItemParents()
    {
      RadTreeViewItem item = null;
      object firstItem = null;
      RadTreeViewItem firstContainer = null;
      try
      {
        // Starts from the selected item's parent, so the selected node itself is not expanded; a
        // null or unknown SelectedItem leaves item null, and only the first root is handled.
        item = this.treeView.ContainerFromItemRecursive(this.SelectedItem);
        if (item != null)
          item = item.ParentItem;
        // Collapsing after the lookup undoes the opening handler's ExpandAll. For example, with
        // Root > A > B and B selected, A and then Root receive the table value for IsExpanded, and
        // their siblings stay collapsed.
        this.treeView.CollapseAll();
        for (; item != null; item = item.ParentItem)
          item.IsExpanded = ConstantTable.GetInt(2968) != 0;
        // The first top-level container is set afterwards whenever its container exists, even when
        // there is no selection.
        firstItem = this.treeView.Items.OfType<object>().FirstOrDefault<object>();
        if (firstItem != null)
        {
          firstContainer = this.treeView.ItemContainerGenerator.ContainerFromItem(firstItem) as RadTreeViewItem;
          if (firstContainer != null)
            firstContainer.IsExpanded = ConstantTable.GetInt(2972) != 0;
        }
      }
      catch (Exception ex)
      {
        ExceptionReporter.ReportStateException(ex, this, item, firstItem, firstContainer);
        throw;
      }
    }

    private void ExpandSelectedItemParentsDeferred()
    {
      try
      {
        // Serves as the dispatcher callback, so any failure in the expand pass is reported here
        // before it is rethrown on the dispatcher thread.
        this.ExpandSelectedItemParents();
      }
      catch (Exception ex)
      {
        ExceptionReporter.ReportDisposeFailure(ex, this);
        throw;
      }
    }
  }
}
