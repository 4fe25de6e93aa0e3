/*
 * Holds three bindable strings (field name, mask and format). Each setter stores the value and
 * calls OnPropertyChanged only when the value differs. Format starts with a default value, while
 * the other two start null.
 */
namespace rad.ReplyAssistant.Core.UI.Templating.Fields
{
	using rad.ReplyAssistant.Core.UI.Model;

	public class EmailTemplateNumericFieldDialogModel : ViewModel
	{
		private string fieidName;

		private string mask;

		private string format;

		public EmailTemplateNumericFieldDialogModel()
		{
			// The interpolation right-aligns the comma in a width of 3, so the default format is
			// "#  ,", a hash followed by two spaces and a comma.
			this.format = $"#{',',3}";
		}

		public string FieldName
		{
			get => this.fieidName;
			set
			{
				if (value != this.fieidName)
				{
					this.fieidName = value;
					this.OnPropertyChanged(nameof(this.FieldName));
				}
			}
		}

		public string Mask
		{
			get => this.mask;
			set
			{
				if (value != this.mask)
				{
					this.mask = value;
					this.OnPropertyChanged(nameof(this.Mask));
				}
			}
		}

		public string Format
		{
			get => this.format;
			set
			{
				if (value != this.format)
				{
					this.format = value;
					this.OnPropertyChanged(nameof(this.Format));
				}
			}
		}
	}
}
