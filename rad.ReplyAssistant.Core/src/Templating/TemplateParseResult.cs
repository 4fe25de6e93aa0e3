/*
 * Holds parse output text and a list of error messages; HasErrors becomes true once any error is
 * added to Errors.
 */
using System.Collections.Generic;
using System.Linq;

namespace rad.ReplyAssistant.Core.Templating
{
    public class TemplateParseResult
    {
        public string Result { get; set; }

        private readonly List<string> _errors;

        public List<string> Errors { get { return _errors; } }

        public bool HasErrors { get { return _errors.Any(); } }


        public TemplateParseResult()
        {
            _errors = new List<string>();
        }
    }
}
