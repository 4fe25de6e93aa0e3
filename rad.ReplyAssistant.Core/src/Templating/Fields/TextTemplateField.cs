namespace rad.ReplyAssistant.Core.Templating.Fields
{
    /// <summary>
    /// A field filled in as free text; a [$name] token in a template asks for one.
    /// </summary>
    public class TextTemplateField : TemplateField
    {
        public TextTemplateField(string name) : base(name)
        {
        }
    }
}
