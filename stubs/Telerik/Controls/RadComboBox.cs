// Stand-in for Telerik UI for WPF: the combo box and its items, which are the WPF ComboBox and ComboBoxItem.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadComboBox : ComboBox
    {
        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new RadComboBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ComboBoxItem;
        }
    }

    public class RadComboBoxItem : ComboBoxItem
    {
    }
}
