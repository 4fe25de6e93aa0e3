/*
 * Template field that adds optional format and mask strings to the name that the base class takes;
 * each longer constructor sets one more of them, format first.
 */
namespace rad.ReplyAssistant.Core.Templating.Fields
{
    public class NumericTemplateField : TemplateField
    {
        #region ctor
        /// <summary>
        /// Format and Mask stay null here, and both can still be set afterwards.
        /// </summary>
        public NumericTemplateField(string name) : base(name)
        {
        }

        public NumericTemplateField(string name, string format) : base(name)
        {
            Format = format;
        }

        public NumericTemplateField(string name, string format, string mask) : base(name)
        {
            Format = format;
            Mask = mask;
        }

        #endregion ctor

        #region properties
        public string Mask { get; set; }
        public string Format { get; set; }

        #endregion properties
    }
}
