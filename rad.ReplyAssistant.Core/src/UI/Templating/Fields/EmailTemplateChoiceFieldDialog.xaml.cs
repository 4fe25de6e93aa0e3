/*
 * A dialog edits a field name and a list of choices held by its model, and exposes both read-only
 * to the caller once it closes. Every add, remove, focus change or model property change ends in
 * UpdateFrontEnd. That method re-enables Remove only while choices exist, and OK only while the
 * field name has non-whitespace text. Enter and Escape close the dialog like OK and Cancel.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Licensing;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.UI.Components;
using Telerik.Windows.Controls;

namespace rad.ReplyAssistant.Core.UI.Templating.Fields {
    /// <summary>
    /// Interaction logic for EmailTemplateChoiceFieldDialog.xaml
    /// </summary>
    public partial class EmailTemplateChoiceFieldDialog : WindowBase {
        private readonly EmailTemplateChoiceFieldDialogModel _model;

        /// <summary>
        /// Choice whose text box last got focus. It is not cleared when that choice is removed, so
        /// the remove handler checks it is still in the list.
        /// </summary>
        private FieldChoice _focusedChoice;

        public EmailTemplateChoiceFieldDialog() {
            // The same string-table entry is passed to OnWindowClosed in OnClosed.
            WindowManager.Current.OnWindowOpenened(StringTable.ReadString(101368));

            InitializeComponent();

            _model = new EmailTemplateChoiceFieldDialogModel();
            _model.PropertyChanged += ModelOnPropertyChanged;
        }

        public ObservableCollection<FieldChoice> Choices {
            get { return _model.Choices; }
        }

        public string FieldName {
            get { return _model.FieldName; }
        }

        private void AddChoiceButton_OnClick(object sender, RoutedEventArgs e) {
            _model.AddChoice();

            UpdateFrontEnd();

            // Forces the items control to generate a container for the new choice now; otherwise
            // ContainerFromItem can return null and focus would not move.
            choicesItemsControl.UpdateLayout();

            // A null container leaves focus unchanged.
            var newItem = choicesItemsControl.ItemContainerGenerator.ContainerFromItem(_model.Choices.Last()) as FrameworkElement;

            if(newItem == null)
                return;

            var textBox = newItem.FindChildByType<TextBox>();
            if(textBox != null)
                textBox.Focus();
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e) {
            DialogResult = false;
        }

        private void ChoiceTextBox_OnGotFocus(object sender, RoutedEventArgs e) {
            var textBox = sender as TextBox;

            if(textBox == null)
                return;

            var dataContext = textBox.DataContext as FieldChoice;

            if(dataContext == null)
                return;

            _focusedChoice = dataContext;

            UpdateFrontEnd();
        }

        private void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs) {
            UpdateFrontEnd();
        }

        private void OkayButton_OnClick(object sender, RoutedEventArgs e) {
            DialogResult = true;
        }

        private void OnClosed(object sender, EventArgs e) {
            WindowManager.Current.OnWindowClosed(StringTable.ReadString(101368));
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            // Bindings attach here, then button states are set once, so OK starts disabled while
            // the field name is blank.
            DataContext = _model;

            UpdateFrontEnd();

            newChoiceTextBox.Focus();
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e) {
            if(e.Key == Key.Enter) {
                // Enter is consumed even when OK is disabled, so it never reaches a text box.
                e.Handled = true;
                if (okayButton.IsEnabled) {
                    DialogResult = true;
                }
            }

            if(e.Key == Key.Escape) {
                e.Handled = true;
                DialogResult = false;
            }
        }

        private void RemoveChoiceButton_OnClick(object sender, RoutedEventArgs e) {
            if(!_model.Choices.Any())
                return;
            // With A, B, C and B focused, B is removed. If B was already removed, C goes.
            if(_focusedChoice != null && _model.Choices.Contains(_focusedChoice))
                _model.RemoveChoice(_focusedChoice);
            else
                _model.RemoveChoice(_model.Choices.Last());

            UpdateFrontEnd();
        }

        private void UpdateFrontEnd() {
            removeChoiceButton.IsEnabled = _model.Choices.Any();
            // A name of only spaces keeps OK disabled.
            okayButton.IsEnabled = !string.IsNullOrWhiteSpace(_model.FieldName);
        }
    }
}
