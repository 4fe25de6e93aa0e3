namespace rad.ReplyAssistant.Core.UI.Export
{
    #region Using Directives

    using System.Linq;
    using Unity;
    using rad.ReplyAssistant.Core.Extensions;
    using rad.ReplyAssistant.Core.Tools;
    using rad.ReplyAssistant.Core.UI.Components;
    using rad.ReplyAssistant.Core.UI.Export.Nodes;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using Telerik.Windows;

    #endregion

    /// <summary>
    /// Represents the import templates window.
    /// </summary>
    public partial class ImportTemplatesWindow : WindowBase
    {
        #region Fields

        private readonly ImportTemplatesWindowModel _model;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportTemplatesWindow"/> class.
        /// </summary>
        public ImportTemplatesWindow()
        {
            this.InitializeComponent();

            // The model comes from the container here rather than by injection, so it exists
            // before Loaded or any tree event can use it.
            _model = DependencyManager.Container.Resolve<ImportTemplatesWindowModel>();
            _model.PropertyChanged += this.ModelOnPropertyChanged;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handles the OnClick event of the CancelButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CancelButton_OnClick( object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Handles the OnClick event of the ImportButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ImportButton_OnClick( object sender, RoutedEventArgs e)
        {
            // Import runs first; if it throws, DialogResult is never set and the dialog stays
            // open.
            _model.ImportTemplates();

            this.DialogResult = true;
        }

        private void ModelOnPropertyChanged( object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Templates load only when ExportFilePath changes to an existing file; a missing path
            // loads nothing and raises no error here.
            if ( propertyChangedEventArgs.PropertyName == "ExportFilePath" &&
                 File.Exists( _model.ExportFilePath))
            {
                _model.LoadExport();
            }
            // Runs after every model property change, not only FileName.
            this.UpdateImportButtonState();
        }

        /// <summary>
        /// Handles the Closing event of the ImportTemplatesWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CancelEventArgs"/> instance containing the event data.</param>
        private void OnClosing( object sender, CancelEventArgs e)
        {
            // Runs on every close, including Cancel, so the model is disposed whether or not
            // anything was imported.
            _model.Dispose();
        }

        /// <summary>
        /// Handles the Loaded event of the ImportTemplatesWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnLoaded( object sender, RoutedEventArgs e)
        {
            // The model is initialized before DataContext is set, so bindings first read the
            // target folder it chose.
            _model.Initialize();
            this.DataContext = _model;

            this.UpdateImportButtonState();
        }

        /// <summary>
        /// Enables the ImportButton only while some loaded node, at any depth, is ticked.
        /// </summary>
        private void UpdateImportButtonState()
        {
            this.ImportButton.IsEnabled = _model.ImportNodes != null &&
                _model.ImportNodes.FlattenHierarchy( n => n.Children).Any( n => n.IsChecked == true);
        }

        private void TemplatesTreeView_OnChecked( object sender, RadRoutedEventArgs e)
        {
            this.UpdateImportButtonState();
        }

        private void TemplatesTreeView_OnUnchecked( object sender, RadRoutedEventArgs e)
        {
            this.UpdateImportButtonState();
        }

        #endregion
    }
}
