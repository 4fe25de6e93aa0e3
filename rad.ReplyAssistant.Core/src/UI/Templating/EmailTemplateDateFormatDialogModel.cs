/*
 * Holds the editable state of a date-format dialog as three string properties, each of which
 * raises a change notification only when the assigned value differs. The constructor seeds the
 * type from the localized "DateType" string and the format from the current culture's short date
 * pattern.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.UI.Model;


namespace rad.ReplyAssistant.Core.UI.Templating
{
	public class EmailTemplateDateFormatDialogModel : ViewModel
	{
		public EmailTemplateDateFormatDialogModel() : base()
		{
			m_Type = LocalizationManager.Manager.GetString("DateType");
			// Read once at construction, so later culture changes do not alter it; under en-US
			// this gives "M/d/yyyy".
			m_Format = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
		}


		public string Type
		{
			get
			{
				return m_Type;
			}
			set
			{
				// String comparison is by value, so assigning an identical string raises no
				// notification.
				if ( value != m_Type )
				{
					m_Type = value;

					OnPropertyChanged("Type");
				}
			}
		}
		

		public string Format
		{
			get
			{
				return m_Format;
			}
			set
			{
				if ( value != m_Format )
				{
					m_Format = value;
					
					OnPropertyChanged("Format");
				}
			}
		}


		/// <summary>
		/// The date-format preset ("US", "EU" or "ISO8601") whose formats the dialog lists.
		/// </summary>
		public string SelectedTimeZoneId
		{
			get
			{
				return m_SelectedTimeZoneId;
			}
			set
			{
				if ( value != m_SelectedTimeZoneId )
				{
					m_SelectedTimeZoneId = value;

					OnPropertyChanged("SelectedTimeZoneId");
				}
			}
		}


		private string m_Type;
		private string m_Format;
		/// <summary>
		/// Stays null until first assigned, since the constructor leaves it unset.
		/// </summary>
		private string m_SelectedTimeZoneId;


	}
}
