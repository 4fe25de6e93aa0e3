/*
 * Holds one choice's text; each instance is a choice text box's data context.
 */
namespace rad.ReplyAssistant.Core.UI.Templating.Fields
{
    public class FieldChoice {
        public string Value { get; set; }
    }
}
