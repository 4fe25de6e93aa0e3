/*
 * Shows a modal prompt for a username and password and reports the choice through DialogResult: OK
 * or Enter gives true, Cancel or Escape gives false. The WindowManager is told when the dialog
 * opens and closes. The OK button is enabled only while at least one field has text.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace rad.ReplyAssistant.Core.UI
{
    public partial class WebAuthenticationDialog
    {
        public WebAuthenticationDialog()
        {
            // Registration happens before InitializeComponent; OnClosed makes the matching closed
            // call.
            WindowManager.Current.OnWindowOpenened(nameof(WebAuthenticationDialog));
            InitializeComponent();
        }

        public string Username => UsernameTextBox.Text;

        public string Password => PasswordInput.Password;

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, which then raises Closed.
            DialogResult = false;
        }

        private void OkayButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnClosed(object sender, EventArgs e)
        {
            WindowManager.Current.OnWindowClosed(nameof(WebAuthenticationDialog));
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateControls();
            UsernameTextBox.Focus();
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // stop the enter key event
                e.Handled = true;
                DialogResult = true;
            }
            // Escape is marked handled and cancels, just as the Cancel button does.
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                DialogResult = false;
            }
        }

        private void UpdateControls()
        {
            // Text in either field is enough: username "a" with an empty password enables OK, but
            // two empty fields disable it.
            OkayButton.IsEnabled = (!string.IsNullOrEmpty(Username) || !string.IsNullOrEmpty(Password));
        }

        private void UsernameTextBox_OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            UpdateControls();
        }

        private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Password edits re-run the same check as username edits.
            UpdateControls();
        }
    }
}
