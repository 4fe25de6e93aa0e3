using System;
using NVelocity;
using Licensing;

namespace rad.ReplyAssistant.Core.Templating.Fields
{
	/// <summary>
	/// Displays the current time
	/// </summary>
	public class TimeTemplateField : TemplateField
	{
		/// <summary>
		/// With this constructor, Format stays null until it is set.
		/// </summary>
		public TimeTemplateField( string name )
			: base( name )
		{

		}

		/// <summary>
		/// The format is stored as given, and null or empty is not rejected here.
		/// </summary>
		public TimeTemplateField( string name, string format )
			: base( name )
		{
			this.Format = format;
		}


		string _format;

		/// <summary>
		/// Gets or sets a custom display format for the field
		/// </summary>
		public string Format
		{
			get
			{
				try
				{
					return this._format;
				}
				catch (Exception ex)
				{
					ExceptionReporter.ReportDisposeFailure(ex, this);
					throw;
				}
			}
			set
			{
				try
				{
					this._format = value;
				}
				catch (Exception ex)
				{
					ExceptionReporter.ReportLoadException(ex, this, value);
					throw;
				}
			}
		}
	}
}
