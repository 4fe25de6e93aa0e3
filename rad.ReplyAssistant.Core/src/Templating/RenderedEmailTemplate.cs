using System.Collections.Generic;
using System.Linq;

namespace rad.ReplyAssistant.Core.Templating
{
    /// <summary>
    /// Output of rendering a template, paired with the model it was built from.
    /// </summary>
    public class RenderedEmailTemplate
    {
        private readonly List<string> _errors = new List<string>();
        private string _body;
        private bool _isCanceled;
        private EmailTemplateModel _model;
        private string _subject;
        private string _to;

        public string Body
        {
            get { return _body; }

            set { _body = value; }
        }

        /// <summary>
        /// The list is created once and has no setter, so callers add errors to it rather than
        /// replace it.
        /// </summary>
        public List<string> Errors
        {
            get { return _errors; }

        }

        public bool HasErrors { get { return _errors.Any(); } }

        /// <summary>
        /// True when the body, the recipients or the subject has field or property markers.
        /// </summary>
        public bool HasFields { get; set; }

        public bool IsCanceled
        {
            get { return _isCanceled; }
            set { _isCanceled = value; }
        }

        public EmailTemplateModel Model
        {
            get { return _model; }
            set { _model = value; }
        }

        public string Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }

        public string To
        {
            get { return _to; }
            set { _to = value; }
        }

        /// <summary>
        /// Pairs the result with the model it is rendered from, before any part is rendered.
        /// </summary>
        internal void InitVariant(EmailTemplateModel model)
        {
            _model = model;
        }
    }
}
