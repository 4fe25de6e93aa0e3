/*
 * Code-behind for a dialog in which the user checks templates in a tree and exports them. The
 * model comes from the Unity container, is initialized and bound on load, and is disposed when the
 * window closes. Each check or uncheck re-evaluates whether Export is enabled.
 */
using System.Linq;
using System.Windows;
using Unity;
using rad.ReplyAssistant.Core.Extensions;
using rad.ReplyAssistant.Core.Tools;
using rad.ReplyAssistant.Core.UI.Components;
using rad.ReplyAssistant.Core.UI.Export.Nodes;

namespace rad.ReplyAssistant.Core.UI.Export
{
    public partial class ExportTemplatesWindow : WindowBase
    {
        private readonly ExportTemplatesWindowModel Model;

        public ExportTemplatesWindow()
        {
            InitializeComponent();
            Model = DependencyManager.Container.Resolve<ExportTemplatesWindowModel>();
        }

        private void ExportButton_OnClick( object sender, RoutedEventArgs e )
        {
            if ( Model.ExportTemplates() )
            {
                // When ExportTemplates returns false, DialogResult is left unset, so the dialog
                // stays open for the user to change the selection or cancel.
                DialogResult = true;
            }
        }

        private void CancelButton_OnClick( object sender, RoutedEventArgs e )
        {
            DialogResult = false;
        }

        private void UpdateControls()
        {
            // Export is enabled if any node at any depth is checked. IsChecked is compared with
            // true, so nodes whose state is null do not count.
            ExportButton.IsEnabled = Model.ExportNodes.FlattenHierarchy(( ExportNode e ) => e.Children).Any(( ExportNode n ) => n.IsChecked == true);
        }

        private void OnLoaded( object sender, RoutedEventArgs e )
        {
            // Initialize must run before UpdateControls, which walks Model.ExportNodes.
            Model.Initialize();
            DataContext = Model;
            UpdateControls();
        }

        private void TemplatesTreeView_OnChecked( object sender, Telerik.Windows.RadRoutedEventArgs e )
        {
            UpdateControls();
        }

        private void TemplatesTreeView_OnUnchecked( object sender, Telerik.Windows.RadRoutedEventArgs e )
        {
            UpdateControls();
        }

        private void OnClosing( object sender, System.ComponentModel.CancelEventArgs e )
        {
            Model.Dispose();
        }
    }
}
