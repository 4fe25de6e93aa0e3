// Stand-in for Telerik UI for WPF: the masked text box (on the WPF TextBox) and the date/time
// pickers (on the WPF DatePicker).
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    public enum MaskType
    {
        /// <summary>Each '0' of the mask stands for a digit, every other character for itself.</summary>
        Standard,

        /// <summary>The mask is a regular expression that the whole text must match.</summary>
        RegEx
    }

    /// <summary>
    /// A text box whose Value takes the text only while the text fits the Mask. A text that does
    /// not fit is marked with a red border and leaves Value as it was.
    /// </summary>
    public class RadMaskedTextBox : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(RadMaskedTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(
            "Mask", typeof(string), typeof(RadMaskedTextBox), new PropertyMetadata(null, OnMaskChanged));

        public static readonly DependencyProperty MaskTypeProperty = DependencyProperty.Register(
            "MaskType", typeof(MaskType), typeof(RadMaskedTextBox), new PropertyMetadata(MaskType.Standard, OnMaskChanged));

        private bool _isUpdatingText;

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

        public MaskType MaskType
        {
            get { return (MaskType)GetValue(MaskTypeProperty); }
            set { SetValue(MaskTypeProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (_isUpdatingText)
            {
                return;
            }

            if (CheckText())
            {
                SetCurrentValue(ValueProperty, Text);
            }
        }

        private bool CheckText()
        {
            var fits = Fits(Text);
            if (fits)
            {
                ClearValue(BorderBrushProperty);
            }
            else
            {
                BorderBrush = System.Windows.Media.Brushes.Red;
            }

            return fits;
        }

        private bool Fits(string text)
        {
            if (string.IsNullOrEmpty(Mask) || string.IsNullOrEmpty(text))
            {
                return true;
            }

            if (MaskType == MaskType.RegEx)
            {
                return Regex.IsMatch(text, "^(?:" + Mask + ")$");
            }

            var pattern = new StringBuilder("^");
            foreach (var c in Mask)
            {
                pattern.Append(c == '0' ? @"\d" : Regex.Escape(c.ToString()));
            }

            return Regex.IsMatch(text, pattern.Append('$').ToString());
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (RadMaskedTextBox)d;
            var text = Convert.ToString(e.NewValue, System.Globalization.CultureInfo.CurrentCulture) ?? string.Empty;
            if (box.Text == text)
            {
                return;
            }

            box._isUpdatingText = true;
            try
            {
                box.Text = text;
            }
            finally
            {
                box._isUpdatingText = false;
            }

            box.CheckText();
        }

        private static void OnMaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadMaskedTextBox)d).CheckText();
        }
    }

    public enum InputMode
    {
        DatePicker,
        TimePicker,
        DateTimePicker
    }

    /// <summary>
    /// A WPF DatePicker whose SelectedValue keeps the time of day as well. In the time modes the
    /// text box takes and shows the time (TimePicker) or date and time (DateTimePicker); the
    /// calendar then only changes the date part.
    /// </summary>
    public class RadDateTimePicker : DatePicker
    {
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register(
            "SelectedValue", typeof(DateTime?), typeof(RadDateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedValueChanged));

        public static readonly DependencyProperty InputModeProperty = DependencyProperty.Register(
            "InputMode", typeof(InputMode), typeof(RadDateTimePicker), new PropertyMetadata(InputMode.DatePicker, OnInputModeChanged));

        private TextBox _textBox;
        private bool _isSyncing;

        public DateTime? SelectedValue
        {
            get { return (DateTime?)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        public InputMode InputMode
        {
            get { return (InputMode)GetValue(InputModeProperty); }
            set { SetValue(InputModeProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            if (_textBox != null)
            {
                _textBox.PreviewLostKeyboardFocus -= OnTextBoxLeaving;
                _textBox.PreviewKeyDown -= OnTextBoxKeyDown;
            }

            base.OnApplyTemplate();
            _textBox = GetTemplateChild("PART_TextBox") as TextBox;
            if (_textBox != null)
            {
                _textBox.PreviewLostKeyboardFocus += OnTextBoxLeaving;
                _textBox.PreviewKeyDown += OnTextBoxKeyDown;
            }

            ApplyInputMode();
        }

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            // In TimePicker mode the DatePicker's own reading of the typed time as a date is ignored.
            if (_isSyncing || InputMode == InputMode.TimePicker)
            {
                return;
            }

            var time = SelectedValue?.TimeOfDay ?? TimeSpan.Zero;
            SetCurrentValue(SelectedValueProperty, SelectedDate?.Date + time);
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && InputMode != InputMode.DatePicker)
            {
                e.Handled = TakeText();
            }
        }

        private void OnTextBoxLeaving(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (InputMode != InputMode.DatePicker)
            {
                TakeText();
            }
        }

        /// <summary>Reads the time (or date and time) typed into the text box.</summary>
        private bool TakeText()
        {
            if (!DateTime.TryParse(_textBox.Text, out var parsed))
            {
                ShowValue();
                return false;
            }

            if (InputMode == InputMode.TimePicker)
            {
                parsed = (SelectedValue?.Date ?? DateTime.Today) + parsed.TimeOfDay;
            }

            SetCurrentValue(SelectedValueProperty, parsed);
            // The DatePicker rewrites the text as a date when the box loses focus; this puts the
            // time back afterwards.
            Dispatcher.BeginInvoke(new Action(ShowValue), System.Windows.Threading.DispatcherPriority.Input);
            return true;
        }

        private void ShowValue()
        {
            if (_textBox == null || InputMode == InputMode.DatePicker)
            {
                return;
            }

            var format = InputMode == InputMode.TimePicker ? "t" : "g";
            _textBox.Text = SelectedValue?.ToString(format) ?? string.Empty;
        }

        private void ApplyInputMode()
        {
            if (GetTemplateChild("PART_Button") is UIElement button)
            {
                button.Visibility = InputMode == InputMode.TimePicker ? Visibility.Collapsed : Visibility.Visible;
            }

            ShowValue();
        }

        private static void OnSelectedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (RadDateTimePicker)d;
            var value = (DateTime?)e.NewValue;
            picker._isSyncing = true;
            try
            {
                picker.SetCurrentValue(SelectedDateProperty, value?.Date);
            }
            finally
            {
                picker._isSyncing = false;
            }

            picker.ShowValue();
        }

        private static void OnInputModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadDateTimePicker)d).ApplyInputMode();
        }
    }

    public class RadDatePicker : RadDateTimePicker
    {
    }
}
