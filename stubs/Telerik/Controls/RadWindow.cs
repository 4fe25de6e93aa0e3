// Stand-in for Telerik UI for WPF: the window (a WPF Window) and its prompt dialog.
using System;
using System.Windows;

namespace Telerik.Windows.Controls
{
    public class WindowClosedEventArgs : EventArgs
    {
        public bool? DialogResult { get; set; }
    }

    public class DialogParameters
    {
        public object Content { get; set; }

        public object Header { get; set; }

        public event EventHandler<WindowClosedEventArgs> Closed;
    }

    public class RadWindow : Window
    {
        public string PromptResult { get; set; }

        public static void Prompt(DialogParameters dialogParameters)
        {
        }
    }
}
