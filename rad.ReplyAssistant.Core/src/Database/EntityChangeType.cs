/*
 * The three kinds of change an entity can undergo: insert, update and delete.
 */
namespace rad.ReplyAssistant.Core.Database
{
    public enum EntityChangeType
    {
        Insert,
        Update,
        Delete
    }
}
