using System.Collections.Generic;
using System.Linq;

namespace rad.ReplyAssistant.Core.Templating
{
    public class TemplateRenderResult
    {
        public bool IsCanceled { get; set; }

        /// <summary>
        /// True when the template has field or property markers and went through the engine.
        /// </summary>
        public bool HasFields { get; set; }

        public string RenderedTemplate { get; set; }

        public string Template { get; private set; }

        private readonly List<string> _errors;

        public List<string> Errors { get { return _errors; } }

        /// <summary>
        /// True as soon as any message is in Errors.
        /// </summary>
        public bool HasErrors {get {return _errors.Any();}}


        /// <summary>
        /// Keeps the source template beside its rendered text; Template is fixed here.
        /// </summary>
        public TemplateRenderResult(string template)
        {
            this.Template = template;
            _errors = new List<string>();
        }
    }
}
