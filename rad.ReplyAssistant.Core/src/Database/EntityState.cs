/*
 * How an entity stands relative to the data context; Unknown is value 0.
 */
namespace rad.ReplyAssistant.Core.Database
{
    public enum EntityState
    {
        Unknown,
        Deleted,
        Added,
        Modified,
        NotModified
    }
}
