// Stand-in for Telerik UI for WPF: the combo box and its items, which are the WPF ComboBox and ComboBoxItem.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadComboBox : ComboBox
    {
    }

    public class RadComboBoxItem : ComboBoxItem
    {
    }
}
