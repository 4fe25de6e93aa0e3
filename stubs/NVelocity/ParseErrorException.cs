// Stand-in for NVelocity: the error a template with bad syntax raises.
namespace NVelocity.Exception
{
    public class ParseErrorException : System.Exception {
        public ParseErrorException(string message)
            : base(message) {
        }

        public ParseErrorException(string message, System.Exception innerException)
            : base(message, innerException) {
        }

        internal ParseErrorException(string message, string templateName, int line, int column)
            : base(string.Format("{0} at {1}[line {2}, column {3}]", message, templateName, line, column)) {
        }
    }
}
