// Stand-in for Telerik UI for WPF: menus on top of the WPF Menu, MenuItem and ContextMenu.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    public class RadMenu : Menu
    {
    }

    /// <summary>
    /// A WPF MenuItem whose Click passes RadRoutedEventArgs. It is raised after the WPF click
    /// (which runs the item's command).
    /// </summary>
    public class RadMenuItem : MenuItem
    {
        public new static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            "Click", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadMenuItem));

        public new event RadRoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new RadRoutedEventArgs(ClickEvent, this));
        }
    }

    /// <summary>
    /// A WPF ContextMenu that is attached with RadContextMenu.ContextMenu. With no EventName it opens
    /// like any context menu; otherwise the named event of the element opens it below that element.
    /// Opening is raised first, and a handler that sets Handled keeps the menu closed.
    /// </summary>
    public class RadContextMenu : ContextMenu
    {
        public static readonly RoutedEvent OpeningEvent = EventManager.RegisterRoutedEvent(
            "Opening", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadContextMenu));

        public new static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached(
            "ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu), new PropertyMetadata(null, OnContextMenuChanged));

        public static readonly DependencyProperty EventNameProperty = DependencyProperty.Register(
            "EventName", typeof(string), typeof(RadContextMenu), new PropertyMetadata(null, OnEventNameChanged));

        private UIElement _target;
        private RoutedEvent _targetEvent;
        private Delegate _targetHandler;

        public event RadRoutedEventHandler Opening
        {
            add { AddHandler(OpeningEvent, value); }
            remove { RemoveHandler(OpeningEvent, value); }
        }

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public static RadContextMenu GetContextMenu(UIElement element)
        {
            return (RadContextMenu)element.GetValue(ContextMenuProperty);
        }

        public static void SetContextMenu(UIElement element, RadContextMenu value)
        {
            element.SetValue(ContextMenuProperty, value);
        }

        private static void OnContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            (e.OldValue as RadContextMenu)?.Detach();
            (e.NewValue as RadContextMenu)?.Attach(element);
        }

        // XAML may attach the menu before it sets EventName, so a later EventName attaches again.
        private static void OnEventNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var menu = (RadContextMenu)d;
            var target = menu._target;
            if (target != null)
            {
                menu.Detach();
                menu.Attach(target);
            }
        }

        private void Attach(UIElement target)
        {
            _target = target;
            if (string.IsNullOrEmpty(EventName))
            {
                if (target is FrameworkElement element)
                {
                    element.ContextMenu = this;
                    element.ContextMenuOpening += OnTargetContextMenuOpening;
                }

                return;
            }

            // Routed events registered for the element's class or one of its bases.
            _targetEvent = EventManager.GetRoutedEvents()
                .FirstOrDefault(r => r.Name == EventName && r.OwnerType.IsInstanceOfType(target));
            if (_targetEvent != null)
            {
                var method = typeof(RadContextMenu).GetMethod(nameof(OnTargetEvent),
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                _targetHandler = Delegate.CreateDelegate(_targetEvent.HandlerType, this, method);
                target.AddHandler(_targetEvent, _targetHandler);
            }
        }

        private void Detach()
        {
            if (_target is FrameworkElement element && element.ContextMenu == this)
            {
                element.ContextMenuOpening -= OnTargetContextMenuOpening;
                element.ContextMenu = null;
            }

            if (_targetEvent != null)
            {
                _target.RemoveHandler(_targetEvent, _targetHandler);
                _targetEvent = null;
            }

            _target = null;
        }

        private bool RaiseOpening()
        {
            var args = new RadRoutedEventArgs(OpeningEvent, this);
            RaiseEvent(args);
            return !args.Handled;
        }

        private void OnTargetContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (!RaiseOpening())
            {
                e.Handled = true;
            }
        }

        private void OnTargetEvent(object sender, RoutedEventArgs e)
        {
            if (IsOpen || !RaiseOpening())
            {
                return;
            }

            PlacementTarget = _target;
            Placement = PlacementMode.Bottom;
            IsOpen = true;
        }
    }
}
