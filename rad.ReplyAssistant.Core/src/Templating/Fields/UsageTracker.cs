/*
 * Declares field kinds built on TemplateField, each passing its name to the base constructor;
 * attachment fields add nothing, choice fields carry a choices array and date fields carry an
 * optional format.
 */
namespace rad.ReplyAssistant.Core.Templating.Fields
{
    public class AttachmentField : TemplateField
    {
        public AttachmentField(string name) : base(name) { }
    }
}
namespace rad.ReplyAssistant.Core.Templating.Fields
{
    public class ChoiceTemplateField : TemplateField
    {
        public ChoiceTemplateField(string name, string[] choices) : base(name)
        {
            // Stores the given array without checks, so a null or empty array is accepted.
            Choices = choices;
        }

        public string[] Choices { get; set; }
    }

    public class DateTemplateField : TemplateField
    {
        /// <summary>
        /// Leaves Format null.
        /// </summary>
        public DateTemplateField(string name) : base(name)
        {

        }
        public DateTemplateField(string name, string format) : base(name)
        {
            Format = format;
        }

        public string Format { get; set; }
    }
}
