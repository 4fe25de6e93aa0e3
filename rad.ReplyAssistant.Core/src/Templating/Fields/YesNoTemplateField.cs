using NVelocity.Runtime;
using NVelocity;
using NVelocity.Context;

namespace rad.ReplyAssistant.Core.Templating.Fields
{
	/// <summary>
	/// A template field that displays "Yes" or "No"
	/// </summary>
	public class YesNoTemplateField : TemplateField
	{
		/// <summary>
		/// Adds no state of its own and passes the name straight to the base field.
		/// </summary>
		public YesNoTemplateField( string name )
			: base( name )
		{

		}
	}
}
