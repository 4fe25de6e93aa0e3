// Stand-in for Telerik UI for WPF: the tab control on top of the WPF TabControl, with a cancellable
// PreviewSelectionChanged.
using System;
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

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            if (genericHandler is RadSelectionChangedEventHandler handler)
            {
                handler(genericTarget, this);
                return;
            }

            base.InvokeEventHandler(genericHandler, genericTarget);
        }
    }

    /// <summary>
    /// PreviewSelectionChanged is raised first; a handler that sets Handled puts the previous tab
    /// back and SelectionChanged is not raised. Both events come only from this control's own
    /// selection, not from selectors inside the tabs.
    /// </summary>
    public class RadTabControl : TabControl
    {
        public static readonly RoutedEvent PreviewSelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "PreviewSelectionChanged", RoutingStrategy.Direct, typeof(RadSelectionChangedEventHandler), typeof(RadTabControl));

        public new static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Direct, typeof(RadSelectionChangedEventHandler), typeof(RadTabControl));

        private bool _isRestoring;

        public event RadSelectionChangedEventHandler PreviewSelectionChanged
        {
            add { AddHandler(PreviewSelectionChangedEvent, value); }
            remove { RemoveHandler(PreviewSelectionChangedEvent, value); }
        }

        public new event RadSelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (_isRestoring)
            {
                return;
            }

            var preview = new RadSelectionChangedEventArgs(PreviewSelectionChangedEvent, e.RemovedItems, e.AddedItems);
            RaiseEvent(preview);
            if (preview.Handled && e.RemovedItems.Count > 0)
            {
                _isRestoring = true;
                try
                {
                    SelectedItem = e.RemovedItems[0];
                }
                finally
                {
                    _isRestoring = false;
                }

                return;
            }

            RaiseEvent(new RadSelectionChangedEventArgs(SelectionChangedEvent, e.RemovedItems, e.AddedItems));
        }
    }

    public class RadTabItem : TabItem
    {
    }
}
