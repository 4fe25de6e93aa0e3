// Stand-in for Telerik UI for WPF: the ribbon, on top of the WPF Ribbon (System.Windows.Controls.Ribbon).
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    public enum ButtonSize
    {
        Small,
        Large
    }

    /// <summary>
    /// A WPF Ribbon with a help button at the right of the tab row (and F1) that raises
    /// HelpRequested, and ApplicationName shown as the ribbon's title.
    /// </summary>
    public class RadRibbonView : Ribbon
    {
        public static readonly RoutedEvent HelpRequestedEvent = EventManager.RegisterRoutedEvent(
            "HelpRequested", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadRibbonView));

        public RadRibbonView()
        {
            var helpButton = new RibbonButton
            {
                Label = "?",
                ToolTip = "Help"
            };
            helpButton.Click += (s, e) => RaiseHelpRequested();
            HelpPaneContent = helpButton;
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, (s, e) => RaiseHelpRequested()));
        }

        public event RadRoutedEventHandler HelpRequested
        {
            add { AddHandler(HelpRequestedEvent, value); }
            remove { RemoveHandler(HelpRequestedEvent, value); }
        }

        public string ApplicationName
        {
            get { return Title as string; }
            set { Title = value; }
        }

        public Collection<RibbonContextualTabGroup> ContextualGroups
        {
            get { return ContextualTabGroups; }
        }

        private void RaiseHelpRequested()
        {
            RaiseEvent(new RadRoutedEventArgs(HelpRequestedEvent, this));
        }
    }

    public class RadRibbonContextualGroup : RibbonContextualTabGroup
    {
    }

    public class RadRibbonTab : RibbonTab
    {
    }

    public class RadRibbonGroup : RibbonGroup
    {
    }

    public class RadRibbonButton : RibbonButton
    {
        private ButtonSize _size;

        public string Text
        {
            get { return Label; }
            set { Label = value; }
        }

        public ButtonSize Size
        {
            get { return _size; }
            set
            {
                _size = value;
                ControlSizeDefinition = new RibbonControlSizeDefinition
                {
                    ImageSize = value == ButtonSize.Large ? RibbonImageSize.Large : RibbonImageSize.Small,
                    IsLabelVisible = true
                };
            }
        }
    }

    public class RadRibbonToggleButton : RibbonToggleButton
    {
        public string Text
        {
            get { return Label; }
            set { Label = value; }
        }
    }
}
