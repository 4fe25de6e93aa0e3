// Stand-in for Telerik UI for WPF: the masked text box (on the WPF TextBox) and the date/time
// pickers (on the WPF DatePicker).
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public enum MaskType
    {
        Standard,
        RegEx
    }

    public class RadMaskedTextBox : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(RadMaskedTextBox));

        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(
            "Mask", typeof(string), typeof(RadMaskedTextBox));

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        public MaskType MaskType { get; set; }
    }

    public enum InputMode
    {
        DatePicker,
        TimePicker,
        DateTimePicker
    }

    public class RadDateTimePicker : DatePicker
    {
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register(
            "SelectedValue", typeof(DateTime?), typeof(RadDateTimePicker));

        public DateTime? SelectedValue
        {
            get { return (DateTime?)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        public InputMode InputMode { get; set; }
    }

    public class RadDatePicker : RadDateTimePicker
    {
    }
}
