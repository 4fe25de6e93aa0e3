namespace rad.ReplyAssistant.Core.UI.Templating.Fields {
    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    using rad.ReplyAssistant.Core.UI.Components;

    #endregion

    /// <summary>
    /// Handles the user input for an email message template field. <br />
    /// Is a window dialog.
    /// </summary>
    public partial class EmailTemplateNumericFieldDialog : WindowBase {
        #region Fields

        /// <summary>
        /// The model.
        /// </summary>
        private readonly EmailTemplateNumericFieldDialogModel model;

        private static readonly Logging.Logger _logger = Logging.LogManager.GetLogger(typeof(EmailTemplateNumericFieldDialog));

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailTemplateNumericFieldDialog"/> class.
        /// </summary>
        public EmailTemplateNumericFieldDialog() {
            // Counted as open before the controls are built, and OnClosed counts it closed under
            // the same name, so both calls must keep using the same name.
            WindowManager.Current.OnWindowOpenened(nameof(EmailTemplateNumericFieldDialog));
            this.InitializeComponent();

            this.model = new EmailTemplateNumericFieldDialogModel();
            // Both defaults equal the Tag of the first preset in each combo box, so that preset
            // shows as selected when the dialog opens.
            this.model.Format = @"0.000";
            this.model.Mask = @"0.000";
            // Subscribing after setting the defaults means they raise no update here, so OnLoaded
            // has to compute the first preview and OK state itself.
            this.model.PropertyChanged += this.ModelOnPropertyChanged;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the name of the field.
        /// </summary>
        public string FieldName {
            // Each getter logs a failure and rethrows it, so the caller still sees the exception.
            get {
                try {
                    return this.model.FieldName;
                }
                catch (Exception ex) {
                    _logger.Fatal(ex, this);
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the format.
        /// </summary>
        public string Format {
            get {
                try {
                    return this.model.Format;
                }
                catch (Exception ex) {
                    _logger.Fatal(ex, this);
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the mask.
        /// </summary>
        public string Mask {
            get {
                try {
                    return this.model.Mask;
                }
                catch (Exception ex) {
                    _logger.Fatal(ex, this);
                    throw;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handles the click of the CancelButton.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CancelButton_OnClick(object sender, RoutedEventArgs e) {
            try {
                // Setting DialogResult closes the dialog; WPF allows this only when it was shown
                // with ShowDialog.
                this.DialogResult = false;
            }
            catch (Exception ex) {
                _logger.Fatal(ex, this, sender, e);
                throw;
            }
        }

        /// <summary>
        ///     Handles the OnPropertyChanged event of this model.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="propertyChangedEventArgs">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs) {
            try {
                // Only a Format change alters the preview; every change, including FieldName,
                // re-evaluates the OK button.
                if (propertyChangedEventArgs.PropertyName == "Format") {
                    this.UpdateExampleLabel();
                }

                this.UpdateOkayButton();
            }
            catch (Exception ex) {
                _logger.Fatal(ex, this, sender, propertyChangedEventArgs);
                throw;
            }
        }

        /// <summary>
        /// Handles the OkayButton_OnClick.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OkayButton_OnClick(object sender, RoutedEventArgs e) {
            try {
                this.DialogResult = true;
            }
            catch (Exception ex) {
                _logger.Fatal(ex, this, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Handles the Closed event of the Window control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnClosed(object sender, EventArgs e) {
            try {
                // Closed under the same name that the constructor opened.
                WindowManager.Current.OnWindowClosed(nameof(EmailTemplateNumericFieldDialog));
            }
            catch (Exception ex) {
                _logger.Fatal(ex, this, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Handles the Loaded event of the Window control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnLoaded(object sender, RoutedEventArgs e) {
            try {
                // The bindings resolve against the model from here on, and the combo boxes are
                // filled afterwards so their Tags can match the bound Format and Mask.
                this.DataContext = this.model;

                this.UpdateFormatComboBox();
                this.UpdateMaskComboBox();
                this.UpdateExampleLabel();
                this.UpdateOkayButton();

                this.valueTextBox.Focus();
            }
            catch (Exception ex) {
                _logger.Fatal(ex, this, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Handles the OnPreviewKeyDown event of the Window control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e) {
            try {
                // PreviewKeyDown tunnels, so the window sees Enter and Escape before the focused
                // control does; marking them handled keeps them from reaching that control.
                if (e.Key == Key.Enter) {
                    e.Handled = true;
                    if (this.okayButton.IsEnabled) {
                        this.DialogResult = true;
                    }
                }

                if (e.Key == Key.Escape) {
                    e.Handled = true;
                    this.DialogResult = false;
                }
            }
            catch (Exception ex) {
                _logger.Fatal(ex, this, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Updates the format combo box.
        /// </summary>
        private void UpdateFormatComboBox() {
            try {
                // Clearing first keeps repeated calls from adding the presets twice.
                this.formatComboBox.Items.Clear();

                this.formatComboBox.Items.Add(new Telerik.Windows.Controls.RadComboBoxItem {
                    Content = "BETTER double (1.234)",
                    Tag = @"0.000"
                });

                this.formatComboBox.Items.Add(new Telerik.Windows.Controls.RadComboBoxItem {
                    Content = "paren double ((1.234))",
                    Tag = @"(0.000)"
                });

                this.formatComboBox.Items.Add(new Telerik.Windows.Controls.RadComboBoxItem {
                    Content = "BETTER int (1)",
                    Tag = "0"
                });

                this.formatComboBox.Items.Add(new Telerik.Windows.Controls.RadComboBoxItem {
                    Content = "paren int ((1))",
                    Tag = @"(0)"
                });

                // This Tag repeats the "0" above, and the Tag on the last entry repeats "0.0"; the
                // bound value alone cannot tell such entries apart.
                this.formatComboBox.Items.Add(new Telerik.Windows.Controls.RadComboBoxItem {
                    Content = "numeric (123)",
                    Tag = @"0"
                });

                this.formatComboBox.Items.Add(new Telerik.Windows.Controls.RadComboBoxItem {
                    Content = "numeric, 1 decimal (123.4)",
                    Tag = @"0.0"
                });

#pragma warning disable SA1010 // Opening square brackets should be spaced correctly
				this.formatComboBox.Items.Add(new Telerik.Windows.Controls.RadComboBoxItem { Content = "Manual Entry BUT MUST use a Mask Type below (-1234.56)[RevealedSelection]", Tag = @"0.0" });
#pragma warning restore SA1010 // Opening square brackets should be spaced correctly
            }
            catch (Exception ex) {
                _logger.Fatal(ex, this, this.formatComboBox, this.formatComboBox.Items);
                throw;
            }
        }

        /// <summary>
        /// Updates the example label.
        /// </summary>
        private void UpdateExampleLabel() {
            try {
                try {
                    // Formatting uses the current culture; with "0.000" it gives 1234.560, with
                    // "(0)" (1235), with "0.0" 1234.6, and a blank Format gives 1234.56.
                    this.previewTextBlock.Text = !string.IsNullOrWhiteSpace(this.model.Format) ? 1234.56.ToString(this.model.Format) : 1234.56.ToString();
                }
                catch (Exception) {
                    this.previewTextBlock.Text = "Select or enter a Numeral format";
                }
            }
            catch (Exception ex) {
                _logger.Fatal(ex, this);
                throw;
            }
        }

        /// <summary>
        /// Updates the mask combo box.
        /// </summary>
        private void UpdateMaskComboBox() {
            try {
                this.maskPresetComboBox.Items.Clear();

                this.maskPresetComboBox.Items.Add(new Telerik.Windows.Controls.RadComboBoxItem {
                    Content = "BETTER double (1.234)",
                    Tag = @"0.000"
                });

                this.maskPresetComboBox.Items.Add(new Telerik.Windows.Controls.RadComboBoxItem {
                    Content = "paren double ((1.234))",
                    Tag = @"(0.000)"
                });

                this.maskPresetComboBox.Items.Add(new Telerik.Windows.Controls.RadComboBoxItem {
                    Content = "BETTER int (1)",
                    Tag = "0"
                });

                this.maskPresetComboBox.Items.Add(new Telerik.Windows.Controls.RadComboBoxItem {
                    Content = "paren int ((1))",
                    Tag = @"(0)"
                });

                this.maskPresetComboBox.Items.Add(new Telerik.Windows.Controls.RadComboBoxItem {
                    Content = "numeric (123)",
                    Tag = @"0"
                });

                this.maskPresetComboBox.Items.Add(new Telerik.Windows.Controls.RadComboBoxItem {
                    Content = "numeric, 1 decimal (123.4)",
                    Tag = @"0.0"
                });

                // The empty Tag lets the user clear the mask; the format list has no such entry.
                this.maskPresetComboBox.Items.Add(new Telerik.Windows.Controls.RadComboBoxItem {
                    Content = "Nothing Selected",
                    Tag = ""
                });
            }
            catch (Exception ex) {
                _logger.Fatal(ex, this, this.maskPresetComboBox, this.maskPresetComboBox.Items);
                throw;
            }
        }

        /// <summary>
        /// Updates the okay button.
        /// </summary>
        private void UpdateOkayButton() {
            try {
                // OK is enabled only while FieldName holds a non-blank value, and it is recomputed
                // on every model property change.
                this.okayButton.IsEnabled = !string.IsNullOrWhiteSpace(this.model.FieldName);
            }
            catch (Exception ex) {
                _logger.Fatal(ex, this);
                throw;
            }
        }

        #endregion
    }
}
