namespace rad.ReplyAssistant.Core.Model
{
    /// <summary>
    /// Create a reply or a new mail from a template. It is an InsertTemplateAction, so the part that inserts
    /// templates takes it from the queue when the new mail opens.
    /// </summary>
    public class CreateReplyFromTemplateAction : InsertTemplateAction
    {
        public CreateReplyFromTemplateAction(long templateId) : base(templateId)
        {
        }
    }
}
