// Stand-in for Telerik UI for WPF: the ribbon for the rich text box. Its DataContext is the editor's
// command set, and RichTextCommand hands one of those commands to a ribbon button.
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telerik.Windows.Controls.RichTextBoxUI
{
    public class RadRichTextBoxRibbonUI : RadRibbonView
    {
        public static readonly DependencyProperty RichTextCommandProperty = DependencyProperty.RegisterAttached(
            "RichTextCommand", typeof(ICommand), typeof(RadRichTextBoxRibbonUI), new PropertyMetadata(null, OnRichTextCommandChanged));

        public static ICommand GetRichTextCommand(DependencyObject element)
        {
            return (ICommand)element.GetValue(RichTextCommandProperty);
        }

        public static void SetRichTextCommand(DependencyObject element, ICommand value)
        {
            element.SetValue(RichTextCommandProperty, value);
        }

        private static void OnRichTextCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ButtonBase button)
            {
                button.Command = (ICommand)e.NewValue;
            }
        }
    }
}
