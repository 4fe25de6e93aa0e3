// Stand-in for Telerik UI for WPF: the ribbon for the rich text box, with the attached command of
// its buttons.
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.Controls.RichTextBoxUI
{
    public class RadRichTextBoxRibbonUI : RadRibbonView
    {
        public static readonly DependencyProperty RichTextCommandProperty = DependencyProperty.RegisterAttached(
            "RichTextCommand", typeof(ICommand), typeof(RadRichTextBoxRibbonUI));

        public static ICommand GetRichTextCommand(DependencyObject element)
        {
            return (ICommand)element.GetValue(RichTextCommandProperty);
        }

        public static void SetRichTextCommand(DependencyObject element, ICommand value)
        {
            element.SetValue(RichTextCommandProperty, value);
        }
    }
}
