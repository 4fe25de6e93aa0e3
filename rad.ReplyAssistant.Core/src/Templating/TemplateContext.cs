/*
 * A Velocity context whose lookups return an empty string instead of null for missing or null
 * keys.
 */
using NVelocity;

namespace rad.ReplyAssistant.Core.Templating
{
	public class TemplateContext : VelocityContext
	{
		public override object InternalGet(string key)
		{
			object value = base.InternalGet(key);
			if (value == null)
			{
				value = string.Empty;
			}
			return value;
		}
	}
}
