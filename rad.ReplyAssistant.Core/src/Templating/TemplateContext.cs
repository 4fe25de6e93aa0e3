using NVelocity;

namespace rad.ReplyAssistant.Core.Templating
{
	public class TemplateContext : VelocityContext
	{
		/// <summary>
		/// Missing or null values resolve to an empty string, so references render blank.
		/// </summary>
		public override object InternalGet(string key)
		{
			object obj = base.InternalGet(key);
			if (obj == null)
			{
				obj = string.Empty;
			}
			return obj;
		}
	}
}
