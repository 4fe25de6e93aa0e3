// Stand-in for Telerik UI for WPF: the ribbon, on top of the WPF Ribbon (System.Windows.Controls.Ribbon).
using System.Collections.ObjectModel;
using System.Windows.Controls.Ribbon;

namespace Telerik.Windows.Controls
{
    public enum ButtonSize
    {
        Small,
        Large
    }

    public class RadRibbonView : Ribbon
    {
        public event RadRoutedEventHandler HelpRequested;

        public string ApplicationName { get; set; }

        public Collection<RadRibbonContextualGroup> ContextualGroups { get; } = new Collection<RadRibbonContextualGroup>();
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
        public string Text { get; set; }

        public ButtonSize Size { get; set; }
    }

    public class RadRibbonToggleButton : RibbonToggleButton
    {
        public string Text { get; set; }
    }
}
