// Stand-in for Telerik UI for WPF: the window (a WPF Window) and its prompt dialog.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class WindowClosedEventArgs : EventArgs
    {
        public WindowClosedEventArgs(bool? dialogResult)
        {
            DialogResult = dialogResult;
        }

        public bool? DialogResult { get; }
    }

    /// <summary>What a predefined dialog shows, and the handler that gets its result.</summary>
    public class DialogParameters
    {
        public object Content { get; set; }

        public object Header { get; set; }

        public event EventHandler<WindowClosedEventArgs> Closed;

        internal void OnClosed(RadWindow window, bool? dialogResult)
        {
            Closed?.Invoke(window, new WindowClosedEventArgs(dialogResult));
        }
    }

    public class RadWindow : Window
    {
        /// <summary>The text entered in a prompt closed with OK; null otherwise.</summary>
        public string PromptResult { get; private set; }

        /// <summary>
        /// Shows Content above a text box, with OK and Cancel, as a modal dialog over the active
        /// window. Closed gets the window (with PromptResult) and the dialog result.
        /// </summary>
        public static void Prompt(DialogParameters dialogParameters)
        {
            var window = new RadWindow
            {
                Title = Convert.ToString(dialogParameters.Header),
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false
            };
            var owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            if (owner != null)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            var textBox = new TextBox { MinWidth = 300, Margin = new Thickness(0, 8, 0, 8) };
            var okButton = new RadButton
            {
                Content = "OK",
                IsDefault = true,
                MinWidth = 80,
                Margin = new Thickness(0, 0, 8, 0)
            };
            okButton.Click += (s, e) => window.DialogResult = true;
            var cancelButton = new RadButton
            {
                Content = "Cancel",
                IsCancel = true,
                MinWidth = 80
            };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(okButton);
            buttons.Children.Add(cancelButton);
            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new ContentPresenter { Content = dialogParameters.Content });
            panel.Children.Add(textBox);
            panel.Children.Add(buttons);
            window.Content = panel;
            window.Loaded += (s, e) => textBox.Focus();

            var result = window.ShowDialog();
            window.PromptResult = result == true ? textBox.Text : null;
            dialogParameters.OnClosed(window, result);
        }
    }
}
