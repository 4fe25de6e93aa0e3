// Stand-in for Telerik UI for WPF: the progress bar (the WPF ProgressBar) and the busy indicator.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadProgressBar : ProgressBar
    {
    }

    public class RadBusyIndicator : ContentControl
    {
        public bool IsBusy { get; set; }
    }
}
