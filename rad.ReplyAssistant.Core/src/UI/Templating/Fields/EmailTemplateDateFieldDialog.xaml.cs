using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Licensing;
using Telerik.Windows.Controls;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.UI.Components;

namespace rad.ReplyAssistant.Core.UI.Templating.Fields {
	/// <summary>
	/// Dialog that shows a preview of the date (and time) result
	/// </summary>
	public partial class EmailTemplateDateFieldDialog : WindowBase {
		/// <summary>
		/// Dialog Model
		/// </summary>
		private readonly EmailTemplateDateFieldDialogModel _model;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="EmailTemplateDateFieldDialog" />
		/// class.
		/// </summary>
		public EmailTemplateDateFieldDialog() {
			WindowManager.Current.OnWindowOpenened(StringTable.ReadString(80842));
			InitializeComponent();

			_model = new EmailTemplateDateFieldDialogModel();
			// Subscribed before any binding exists, so every later FieldType, Format or FieldName
			// change reaches the options, preview and OK-button refresh.
			_model.PropertyChanged += ModelOnPropertyChanged;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the name of the field.
		/// </summary>
		/// <value>The name of the field.</value>
		public string FieldName {
			get {
				return _model.FieldName;
			}
		}

		/// <summary>
		/// Gets the type of the field.
		/// </summary>
		/// <value>The type of the field.</value>
		public string FieldType {
			get {
				return _model.FieldType;
			}
		}

		/// <summary>
		/// Gets the field format (if any).
		/// </summary>
		/// <value>The format.</value>
		public string Format {
			get {
				return _model.Format;
			}
		}

		#endregion

		#region UI Event Handling
		/// <summary>
		/// Called when the UI is loaded.
		/// </summary>
		/// <param name="sender">The window being loaded.</param>
		/// <param name="e">Event Data</param>
		private void OnLoaded(object sender, RoutedEventArgs e) {
			// DataContext is set here rather than in the constructor, so the three refresh calls
			// below run right after the bindings attach and bring the window in line with the
			// model.
			DataContext = _model;

			// Rebuilding the options selects the first preset, which can push its Tag into Format
			// through the binding, so the options run before the preview that formats with it.
			OptionsUpdate();
			PreviewUpdate();
			UpdateControlsAvailability();

			// set the initial focus to the value field
			formatTextBox.Focus();
		}

		/// <summary>
		/// Called when the UI is close.
		/// </summary>
		/// <param name="sender">The window being closed.</param>
		/// <param name="e">EventArgs</param>
		private void OnClosed(object sender, EventArgs e) {
			WindowManager.Current.OnWindowClosed(StringTable.ReadString(80842));
		}

		/// <summary>
		/// Called when the user pressed the OK button.
		/// </summary>
		/// <param name="sender">The <see cref="object"/> sending this request.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void OkayButton_OnClick(object sender, RoutedEventArgs e) {
			DialogResult = true;
		}

		/// <summary>
		/// Called when the user pressed the Cancel button.
		/// </summary>
		/// <param name="sender">The <see cref="object"/> sending this request.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void CancelButton_OnClick(object sender, RoutedEventArgs e) {
			DialogResult = false;
		}

		/// <summary>
		/// Called when a key is pressed.
		/// </summary>
		/// <param name="sender">The <see cref="object"/> sending this request.</param>
		/// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
		private void OnPreviewKeyDown(object sender, KeyEventArgs e) {
			// Handled at preview level, so Enter (like OK, only with a field name) and Escape close the
			// dialog whichever control has focus. Marking them handled keeps the key from reaching that control.
			if (e.Key == Key.Return) {
				e.Handled = true;
				if (okayButton.IsEnabled) {
					DialogResult = true;
				}
			}

			if (e.Key == Key.Escape) {
				e.Handled = true;
				DialogResult = false;
			}
		}
		#endregion

		#region Business Logic
		/// <summary>
		/// Handles the PropertyChanged event of the Model control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="propertyChangedEventArgs">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
		private void ModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs) {
			// A new field type rebuilds the preset list, and the new selection can change Format.
			// The preview is refreshed here as well, so it matches the new list.
			if (propertyChangedEventArgs.PropertyName == "FieldType") {
				OptionsUpdate();
				PreviewUpdate();
			}

			if (propertyChangedEventArgs.PropertyName == "Format") {
				PreviewUpdate();
			}

			// This runs for every property, so with the name box bound on each keystroke, OK turns
			// on or off as the user types.
			UpdateControlsAvailability();
		}

		/// <summary>
		/// Creates a localized string from its key and its default text.
		/// </summary>
		/// <param name="key">The localization key.</param>
		/// <param name="text">The default text.</param>
		/// <returns>The localized string.</returns>
		private static LocString CreateLocString(string key, string text) {
			LocString locString = new LocString();
			locString.Key = key;
			locString.DefaultValue = text;
			return locString;
		}

		/// <summary>
		/// Update the options available for the user to pick from.
		/// </summary>
		private void OptionsUpdate() {
			// Cleared first so that switching field type never mixes presets from two types.
			formatComboBox.Items.Clear();

			string fieldType = _model.FieldType;
			if (fieldType == StringTable.ReadString(69745)) {
				formatComboBox.Items.Add(
					new RadComboBoxItem {
						Content = CreateLocString("Rad_TemplateEditor_DateFormat_Preset_YyyyMmDd", StringTable.ReadString(77061)),
						Tag = CreateLocString("Rad_TemplateEditor_DateFormat_Format_yyyy-MM-dd", StringTable.ReadString(77139))
					}
				);

				formatComboBox.Items.Add(
					new RadComboBoxItem {
						Content = CreateLocString("Rad_TemplateEditor_DateFormat_Preset_DdMmYyyy", StringTable.ReadString(77267)),
						Tag = CreateLocString("Rad_TemplateEditor_DateFormat_Format_dd.MM.yyyy", "Rad_TemplateEditor_DateFormat_Format_dd.MM.yyyy")
					}
				);

				formatComboBox.Items.Add(
					new RadComboBoxItem {
						Content = CreateLocString("Rad_TemplateEditor_DateFormat_Preset_DdMmmmYyyy", StringTable.ReadString(77462)),
						Tag = CreateLocString("Rad_TemplateEditor_DateFormat_Format_dd.MMMM.yyyy", "Rad_TemplateEditor_DateFormat_Format_dd.MMMM.yyyy")
					}
				);

				formatComboBox.Items.Add(
					new RadComboBoxItem {
						Content = CreateLocString("Rad_TemplateEditor_DateFormat_Preset_WddddMmmmDYyyy", StringTable.ReadString(77591)),
						Tag = CreateLocString("Rad_TemplateEditor_DateFormat_Format_dddd,MMMM.d'.’yyyy", "Rad_TemplateEditor_DateFormat_Format_dddd,MMMM.d'.’yyyy")
					}
				);
			} else if (fieldType == StringTable.ReadString(25391)) {
				formatComboBox.Items.Add(
					new RadComboBoxItem {
						Content = CreateLocString(StringTable.ReadString(77685), StringTable.ReadString(77778)),
						Tag = CreateLocString(StringTable.ReadString(77871), StringTable.ReadString(77910))
					}
				);

				formatComboBox.Items.Add(
					new RadComboBoxItem {
						Content = CreateLocString(StringTable.ReadString(77949), StringTable.ReadString(78093)),
						Tag = CreateLocString(StringTable.ReadString(78237), StringTable.ReadString(78237))
					}
				);

				formatComboBox.Items.Add(
					new RadComboBoxItem {
						Content = CreateLocString(StringTable.ReadString(78292), StringTable.ReadString(78401)),
						Tag = CreateLocString(StringTable.ReadString(78510), StringTable.ReadString(78510))
					}
				);
			} else if (fieldType == StringTable.ReadString(69754)) {
				formatComboBox.Items.Add(
					new RadComboBoxItem {
						Content = CreateLocString("Rad_TemplateEditor_DateFormat_Preset_YyyyMmDdTHhMm", StringTable.ReadString(78614)),
						Tag = "Rad_TemplateEditor_DateFormat_Format_yyyy-MM-dd‘T’HH:mm"
					}
				);

				formatComboBox.Items.Add(
					new RadComboBoxItem {
						Content = CreateLocString("Rad_TemplateEditor_DateFormat_Preset_YyyyMmDdTHhMmSsFffffffCcc", StringTable.ReadString(78717)),
						Tag = "Rad_TemplateEditor_DateFormat_Format_yyyy-MM-dd‘T’HH:mm:ss.fffffffzzz"
					}
				);

				formatComboBox.Items.Add(
					new RadComboBoxItem {
						Content = CreateLocString("Rad_TemplateEditor_DateFormat_Preset_DdMmYyyyHHmm", StringTable.ReadString(78798)),
						Tag = "Rad_TemplateEditor_DateFormat_Format_dd.MM.yyyy HH:mm"
					}
				);

				formatComboBox.Items.Add(
					new RadComboBoxItem {
						Content = CreateLocString("Rad_TemplateEditor_DateFormat_Preset_DdMmmmYyyyHhMm", StringTable.ReadString(78901)),
						Tag = "Rad_TemplateEditor_DateFormat_Format_dd.MMMM.yyyy HH:mm"
					}
				);

				formatComboBox.Items.Add(
					new RadComboBoxItem {
						Content = CreateLocString("Rad_TemplateEditor_DateFormat_Preset_WddddMmmmDYyyyHhMm", StringTable.ReadString(79145)),
						Tag = "Rad_TemplateEditor_DateFormat_Format_dddd,MMMM.d'.'yyyy HH:mm"
					}
				);
			}

			// This entry is added for every field type, including one that matches no branch, so
			// the list is never empty. Its empty Tag makes the preview fall back to the default
			// format.
			formatComboBox.Items.Add(
				new RadComboBoxItem {
					Content = CreateLocString("Rad_TemplateEditor_DateFormat_Preset_DefaultFormat", StringTable.ReadString(79242)),
					Tag = ""
				}
			);

			// Always selects the first entry, the first preset of the type, or this default entry
			// when the type matched nothing. A selection made before the rebuild is not kept.
			formatComboBox.SelectedItem = formatComboBox.Items.OfType<object>().FirstOrDefault();
		}

		/// <summary>
		/// Update the preview to reflect current options.
		/// </summary>
		private void PreviewUpdate() {
			try {
				// An empty or whitespace Format uses the culture's general date and time pattern.
				// Otherwise the pattern is applied as is, so "dd.MM.yyyy" gives day, month and
				// year, with day and month padded to two digits.
				previewTextBlock.Text = !String.IsNullOrWhiteSpace(_model.Format) ? DateTime.Now.ToString(_model.Format) : DateTime.Now.ToString();
			} catch (Exception) {
				// An invalid custom pattern makes DateTime.ToString throw a FormatException. The
				// preview then shows a localized message, and Format keeps the bad value.
				previewTextBlock.Text = CreateLocString("Rad_TemplateEditor_DateFormat_ErrorBadFormat", StringTable.ReadString(76975)).ToString();
			}
		}

		/// <summary>
		/// Disable or enable controls based on the current state of the model.
		/// </summary>
		private void UpdateControlsAvailability() {
			// Only the field name gates OK; an empty Format is accepted and means the default
			// format.
			okayButton.IsEnabled = (!String.IsNullOrWhiteSpace(_model.FieldName));
		}
		#endregion
	}
}
