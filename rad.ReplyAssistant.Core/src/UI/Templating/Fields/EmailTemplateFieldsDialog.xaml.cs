/*
 * Collects values for an email template's fields in a modal window. On load it turns each field of
 * EmailTemplateModel into a label and a bound input control, stacked down FieldsGrid, so edits
 * flow straight into the field objects through two-way bindings. Enter, Escape and the two buttons
 * all go through CloseWindow, which validates every field and then sets DialogResult to accept or
 * cancel. The constructor and the Closed handler report this window's opening and closing to
 * WindowManager by the class name. EmailTemplateModel must be assigned before the window loads and
 * stays in use until it closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.Templating;
using rad.ReplyAssistant.Core.Templating.Fields;
using rad.ReplyAssistant.Core.UI.Components;
using FileEditor = rad.ReplyAssistant.Core.UI.Components.FileEditor;

namespace rad.ReplyAssistant.Core.UI.Templating.Fields
{
    /// <summary>
    /// Interaction logic for EmailTemplateFieldsDialog.xaml
    /// </summary>
    public partial class EmailTemplateFieldsDialog : WindowBase
    {
        /// <summary>
        /// Centers the window and sends the open notice to WindowManager before InitializeComponent
        /// builds the XAML content.
        /// </summary>
        public EmailTemplateFieldsDialog()
            : base(WindowPlacement.Center)
        {
            WindowManager.Current.OnWindowOpenened(nameof(EmailTemplateFieldsDialog));
            InitializeComponent();
        }

        /// <summary>
        /// The fields shown here are read on load to build the inputs and again on close to
        /// validate them. The field objects receive the user's values directly, so the caller reads
        /// results from them after the dialog returns.
        /// </summary>
        public EmailTemplateModel EmailTemplateModel { get; set; }

        /// <summary>
        /// Builds one label and one input per field in Fields order. EmailTemplateModel
        /// must be set before the window loads, or this throws.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Control firstControl = null;
            // The first field's label goes in row 3 and its input in row 4. Each field moves on by
            // 3, so the second field uses rows 6 and 7, leaving row 5 as the gap.
            var rowIndex = 3;

            foreach (var field in EmailTemplateModel.Fields)
            {
                var textBlock = new TextBlock {Text = field.Name, Margin = new Thickness(5), TextWrapping = TextWrapping.NoWrap};

                FieldsGrid.Children.Add(textBlock);
                Grid.SetRow(textBlock, rowIndex);

                Control control;
                // The is tests are tried in this order and the first matching branch wins; a type
                // matching none of them reaches the final else and throws.
                if (field is TextTemplateField)
                {
                    var textBox = new TextBox();
                    textBox.SetBinding(TextBox.TextProperty,
                        new Binding("Value")
                        {
                            Source = field,
                            Mode = BindingMode.TwoWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        });
                    control = textBox;
                }
                else if (field is DateTemplateField)
                {
                    // Date, time and date-time fields are reset to the current moment on every
                    // load, discarding any earlier value. All three use the same picker type and
                    // differ only in InputMode and bound property.
                    field.Value = DateTime.Now;
                    var dateTimePicker = new Telerik.Windows.Controls.RadDatePicker();
                    dateTimePicker.InputMode = Telerik.Windows.Controls.InputMode.DatePicker;
                    // Date mode binds SelectedDate, while the time and date-time branches below
                    // bind SelectedValue.
                    dateTimePicker.SetBinding(Telerik.Windows.Controls.RadDateTimePicker.SelectedDateProperty,
                        new Binding("Value")
                        {
                            Source = field,
                            Mode = BindingMode.TwoWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        });
                    control = dateTimePicker;
                }
                else if (field is TimeTemplateField)
                {
                    field.Value = DateTime.Now;

                    var dateTimePicker = new Telerik.Windows.Controls.RadDatePicker();
                    dateTimePicker.InputMode = Telerik.Windows.Controls.InputMode.TimePicker;

                    dateTimePicker.SetBinding(Telerik.Windows.Controls.RadDateTimePicker.SelectedValueProperty,
                        new Binding("Value")
                        {
                            Source = field,
                            Mode = BindingMode.TwoWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        });
                    control = dateTimePicker;
                }
                else if (field is DateTimeTemplateField)
                {
                    field.Value = DateTime.Now;
                    var dateTimePicker = new Telerik.Windows.Controls.RadDatePicker();
                    dateTimePicker.InputMode = Telerik.Windows.Controls.InputMode.DateTimePicker;
                    dateTimePicker.SetBinding(Telerik.Windows.Controls.RadDateTimePicker.SelectedValueProperty,
                        new Binding("Value")
                        {
                            Source = field,
                            Mode = BindingMode.TwoWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        });
                    control = dateTimePicker;
                }
                else if (field is YesNoTemplateField)
                {
                    // Starts at false, so the combo box opens with the false item selected.
                    field.Value = false;

                    var comboBox = new Telerik.Windows.Controls.RadComboBox();
                    comboBox.Items.Add(new Telerik.Windows.Controls.RadComboBoxItem
                    {
                        Content = LocalizationManager.Manager.GetString("lbl_false"),
                        Tag = false
                    });

                    comboBox.Items.Add(new Telerik.Windows.Controls.RadComboBoxItem
                    {
                        Content = LocalizationManager.Manager.GetString("lbl_true"),
                        Tag = true
                    });

                    // With SelectedValuePath set to Tag, SelectedValue is the item's bool rather
                    // than the item itself. Value therefore holds true or false, and the localized
                    // text is for display only.
                    comboBox.SelectedValuePath = "Tag";
                    comboBox.SetBinding(Selector.SelectedValueProperty,
                        new Binding("Value")
                        {
                            Source = field,
                            Mode = BindingMode.TwoWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        });
                    control = comboBox;
                }
                else if (field is NumericTemplateField)
                {
                    var numericTemplateField = (NumericTemplateField) field;
                    var textBox = new Telerik.Windows.Controls.RadMaskedTextBox();
                    textBox.HorizontalAlignment = HorizontalAlignment.Left;

                    textBox.SetBinding(Telerik.Windows.Controls.RadMaskedTextBox.ValueProperty,
                        new Binding("Value")
                        {
                            Source = field,
                            Mode = BindingMode.TwoWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        });

                    textBox.MaskType = Telerik.Windows.Controls.MaskType.RegEx;
                    // Falls back to \d+ (one or more digits) when the field's Mask is null or
                    // empty; otherwise the field's own pattern is used unchanged.
                    textBox.Mask = !string.IsNullOrEmpty(numericTemplateField.Mask)
                        ? numericTemplateField.Mask
                        : @"\d+";

                    control = textBox;
                }
                else if (field is ChoiceTemplateField)
                {
                    var choiceField = (ChoiceTemplateField) field;
                    var comboBox = new Telerik.Windows.Controls.RadComboBox();
                    // With null or empty Choices, the list stays empty and Value keeps whatever it
                    // held. Otherwise Value starts at the first choice; for example, Choices
                    // {"A","B"} preselects "A".
                    if (choiceField.Choices != null)
                    {
                        if (choiceField.Choices.Length > 0)
                        {
                            field.Value = choiceField.Choices[0];

                            foreach (var choice in choiceField.Choices)
                            {
                                comboBox.Items.Add(new Telerik.Windows.Controls.RadComboBoxItem()
                                {
                                    Content = choice,
                                    Tag = choice
                                });
                            }
                        }
                    }

                    // The combo box is editable and bound through Text rather than SelectedValue,
                    // so text the user types that matches no choice still goes into Value.
                    comboBox.IsEditable = true;
                    comboBox.SelectedValuePath = "Tag";

                    comboBox.SetBinding(Telerik.Windows.Controls.RadComboBox.TextProperty,
                        new Binding("Value")
                        {
                            Source = field,
                            Mode = BindingMode.TwoWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        });

                    control = comboBox;
                }
                else if (field is AttachmentField)
                {
                    var fileEditor = new FileEditor();

                    fileEditor.SetBinding(FileEditor.FileNameProperty,
                        new Binding("Value")
                        {
                            Source = field,
                            Mode = BindingMode.TwoWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        });

                    control = fileEditor;
                }
                else
                {
                    // Thrown from the Loaded handler mid-loop, after this field's label is already
                    // in the grid and the earlier fields are built.
                    throw new InvalidOperationException(string.Format("Unknown field type '{0}'.", field.GetType().FullName));
                }

                control.Margin = new Thickness(5);
                FieldsGrid.Children.Add(control);
                Grid.SetRow(control, rowIndex + 1);

                // Three rows are appended per field: an Auto one for its input, a 10-unit gap and an
                // Auto one for the next label.
                FieldsGrid.RowDefinitions.Add(new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)});
                FieldsGrid.RowDefinitions.Add(new RowDefinition {Height = new GridLength(10)});
                FieldsGrid.RowDefinitions.Add(new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)});

                rowIndex += 3;

                // Remembers the first input built, which gets keyboard focus once all fields
                // exist.
                if (firstControl == null)
                {
                    firstControl = control;
                }
            }

            // With no fields there is no control to focus.
            if (firstControl != null)
            {
                firstControl.Focus();
            }
        }

        /// <summary>
        /// Preview handling sees Enter and Escape before the focused input does. Marking them
        /// handled keeps the input from also acting on them, so Enter in any field accepts the
        /// dialog.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                CloseWindow(false);
            }
            else if (e.Key == Key.Enter)
            {
                e.Handled = true;
                CloseWindow(true);
            }
        }

        private void CloseWindow(bool accept)
        {
            // Every field is validated with true on both accept and cancel, before the result is
            // set.
            foreach (var field in EmailTemplateModel.Fields)
            {
                field.Validate(true);
            }

            // Setting DialogResult on a window shown with ShowDialog closes it and makes
            // ShowDialog return this value.
            DialogResult = accept;
        }

        private void OkayButton_OnClick(object sender, RoutedEventArgs e)
        {
            CloseWindow(true);
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            CloseWindow(false);
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // Pairs with the open notice in the constructor, using the same name.
            WindowManager.Current.OnWindowClosed(nameof(EmailTemplateFieldsDialog));
        }
    }
}
