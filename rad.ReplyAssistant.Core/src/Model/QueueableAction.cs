namespace rad.ReplyAssistant.Core.Model
{
    /// <summary>
    /// Queueable action, always extend this class for queueable actions.
    /// </summary>
    public abstract class QueueableAction
    {
    }
}
