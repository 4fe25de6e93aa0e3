/*
 * Shows a dialog where the user picks a date format and sees the current time rendered with it as
 * a live preview. The dialog reacts to its model's PropertyChanged events: a change to
 * SelectedTimeZoneId rebuilds the format list and refreshes the preview, and a change to Format
 * only refreshes the preview. The window is registered as open with WindowManager when constructed
 * and as closed when it closes, both under one key. Callers read Format after the dialog returns.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.UI.Components;
using Telerik.Windows.Controls;

namespace rad.ReplyAssistant.Core.UI.Templating {
    /// <summary>
    /// Interaction logic for EmailTemplateDateFormatDialog.xaml
    /// </summary>
    public partial class EmailTemplateDateFormatDialog : WindowBase {
        private const string StateKey = "EmailTemplateDateFormatDialog";

        private readonly EmailTemplateDateFormatDialogModel _model;

        public EmailTemplateDateFormatDialog() {
            // Counted as open under StateKey before the controls are built. OnClosed counts it
            // closed under the same key.
            WindowManager.Current.OnWindowOpenened(StateKey);
            this.InitializeComponent();
            _model = new EmailTemplateDateFormatDialogModel();
            // The handler is attached before OnLoaded sets the DataContext, so any model change
            // from the bindings already reaches it.
            _model.PropertyChanged += ModelOnPropertyChanged;
        }

        /// <summary>
        /// Read straight from the model, so it holds the last value even after Cancel or Escape;
        /// callers must check DialogResult first.
        /// </summary>
        public string Format {
            get { return _model.Format; } 
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e) {
            // Setting DialogResult on a window shown with ShowDialog closes it and returns this
            // value to the caller.
            this.DialogResult = false;
        }

        private void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs) {
            // The list is rebuilt before the preview is refreshed, because rebuilding selects a
            // new first item.
            if (propertyChangedEventArgs.PropertyName == "SelectedTimeZoneId") {
                this.LoadDateFormat();
                this.UpdateExampleDate();
                return;
            }
            if (propertyChangedEventArgs.PropertyName == "Format") {
                this.UpdateExampleDate();
            }
        }

        private void OkayButton_OnClick(object sender, RoutedEventArgs e) {
            this.DialogResult = true;
        }

        private void OnClosed(object sender, EventArgs e) {
            WindowManager.Current.OnWindowClosed(StateKey);
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            // LoadDateFormat runs here rather than in the constructor, once the model is the
            // DataContext.
            this.DataContext = _model;
            this.LoadDateFormat();
            this.UpdateExampleDate();
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e) {
            // Handled in the preview phase, so Return and Escape close the dialog before the
            // focused control, such as an editable combo box, can act on them.
            if (e.Key == Key.Return) {
                e.Handled = true;
                this.DialogResult = true;
            }
            if (e.Key == Key.Escape) {
                e.Handled = true;
                this.DialogResult = false;
            }
        }

        private void UpdateExampleDate() {
            try {
                // A blank or whitespace format falls back to the culture's default date and time
                // text. An invalid pattern makes ToString throw a FormatException. For example,
                // the single letter "Q" is not a standard format specifier, so it throws.
                this.PreviewTextBlock.Text = !string.IsNullOrWhiteSpace(_model.Format) ? DateTime.Now.ToString(_model.Format) : DateTime.Now.ToString();
            }
            catch (Exception) {
                // A localized message replaces the preview instead of letting the exception leave
                // the handler.
                this.PreviewTextBlock.Text = CreateLocString("eid_invalid_date_time_format", "eid_invalid_date_time_format").ToString();
            }
        }

        private void LoadDateFormat() {
            // Clearing first keeps items from piling up when the region is changed more than once.
            this.FormatComboBox.Items.Clear();
            // An id other than "US", "EU" or "ISO8601", null included, adds no regional entries.
            switch (_model.SelectedTimeZoneId) {
                case "US":
                    AddFormatItem(CreateLocString("eid_time_zone_US_M_D_Y", "eid_time_zone_US_M_D_Y"), CreateLocString("eid_date_format_mm_dd_yyyy", "eid_date_format_mm_dd_yyyy"));
                    AddFormatItem(CreateLocString("eid_time_zone_US_M_D_Y", "eid_time_zone_US_M_D_Y"), CreateLocString("eid_date_format_mm_dd_yy", "eid_date_format_mm_dd_yy"));
                    AddFormatItem(CreateLocString("eid_time_zone_US_M_D_Y", "eid_time_zone_US_M_D_Y"), CreateLocString("eid_date_format_mm_dd", "eid_date_format_mm_dd"));
                    AddFormatItem(CreateLocString("eid_time_zone_US_M_D_Y", "eid_time_zone_US_M_D_Y"), CreateLocString("eid_date_format_m_d_yyyy", "eid_date_format_m_d_yyyy"));
                    break;
                case "EU":
                    AddFormatItem(CreateLocString("eid_time_zone_EU_D_M_Y", "eid_time_zone_EU_D_M_Y"), CreateLocString("eid_date_format_dd_mm_yyyy", "eid_date_format_dd_mm_yyyy"));
                    AddFormatItem(CreateLocString("eid_time_zone_EU_D_M_Y", "eid_time_zone_EU_D_M_Y"), CreateLocString("eid_date_format_dd_mm_yy", "eid_date_format_dd_mm_yy"));
                    AddFormatItem(CreateLocString("eid_time_zone_EU_D_M_Y", "eid_time_zone_EU_D_M_Y"), CreateLocString("eid_date_format_dd_mm", "eid_date_format_dd_mm"));
                    break;
                case "ISO8601":
                    AddFormatItem(CreateLocString("eid_time_zone_ISO8601_YYYY_MM_DD", "eid_time_zone_ISO8601_YYYY_MM_DD"), CreateLocString("eid_date_format_yyyy_mm_dd", "eid_date_format_yyyy_mm_dd"));
                    AddFormatItem(CreateLocString("eid_time_zone_ISO8601_YYYY_MM_DD", "eid_time_zone_ISO8601_YYYY_MM_DD"), CreateLocString("eid_date_format_yyyy_mm", "eid_date_format_yyyy_mm"));
                    AddFormatItem(CreateLocString("eid_time_zone_ISO8601_YYYY_MM_DD", "eid_time_zone_ISO8601_YYYY_MM_DD"), CreateLocString("eid_date_format_yyyy_m_d", "eid_date_format_yyyy_m_d"));
                    AddFormatItem(CreateLocString("eid_time_zone_ISO8601_YYYY_MM_DD", "eid_time_zone_ISO8601_YYYY_MM_DD"), CreateLocString("eid_date_format_yyyy_m", "eid_date_format_yyyy_m"));
                    AddFormatItem(CreateLocString("eid_time_zone_ISO8601_YYYY_MM_DD", "eid_time_zone_ISO8601_YYYY_MM_DD"), CreateLocString("eid_date_format_yyyy_mmm_d", "eid_date_format_yyyy_mmm_d"));
                    AddFormatItem(CreateLocString("eid_time_zone_ISO8601_YYYY_MM_DD", "eid_time_zone_ISO8601_YYYY_MM_DD"), CreateLocString("eid_date_format_yyyy_mmm_d_2", "eid_date_format_yyyy_mmm_d_2"));
                    break;
            }
            // The custom entry, with an empty tag, is appended after any regional entries. For an
            // unknown region it is the only item.
            AddFormatItem(CreateLocString("eid_time_zone_custom", "eid_time_zone_custom"), "");
            // Selects the first item, or nothing if the list is empty. For "US" that is the
            // mm_dd_yyyy entry, and for an unknown region it is the custom entry.
            this.FormatComboBox.SelectedItem = this.FormatComboBox.Items.OfType<object>().FirstOrDefault<object>();
        }

        private void AddFormatItem(LocString content, object tag) {
            this.FormatComboBox.Items.Add(new RadComboBoxItem { Content = content, Tag = tag });
        }

        private static LocString CreateLocString(string key, string defaultValue) {
            // The key doubles as the default value, so a missing translation still shows the key
            // itself.
            return new LocString { Key = key, DefaultValue = defaultValue };
        }
    }
}
