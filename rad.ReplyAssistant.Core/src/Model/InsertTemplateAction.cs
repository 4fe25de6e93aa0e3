/*
 * A queueable action that carries the id of the template to insert, fixed at construction.
 */
namespace rad.ReplyAssistant.Core.Model
{
    /// <summary>
    /// Insert a template.
    /// </summary>
    public class InsertTemplateAction : QueueableAction
    {
        public InsertTemplateAction(long templateId)
        {
            TemplateId = templateId;
        }

        public long TemplateId { get; private set; }
    }
}
