/*
 * Template field that adds an optional, settable format string to the name that the base class
 * takes.
 */
namespace rad.ReplyAssistant.Core.Templating.Fields
{
    public class DateTimeTemplateField : TemplateField
    {
        #region ctor
        /// <summary>
        /// Format stays null until the setter assigns it.
        /// </summary>
        public DateTimeTemplateField(string name) : base(name)
        {
        }

        public DateTimeTemplateField(string name, string format) : base(name)
        {
            Format = format;
        }

        #endregion ctor

        #region properties
        public string Format { get; set; }

        #endregion properties
    }
}
