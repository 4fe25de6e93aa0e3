/*
 * Holds one validation failure: the item checked, the property name and the message; only Item can
 * be changed after construction.
 */
namespace rad.ReplyAssistant.Core.Database
{
    public class ValidationError
    {
        public ValidationError(object item, string propertyName, string errorMessage)
        {
            Item = item;
            PropertyName = propertyName;
            ErrorMessage = errorMessage;
        }

        public object Item { get; set; }

        public string PropertyName { get; private set; }

        public string ErrorMessage { get; private set; }
    }
}
