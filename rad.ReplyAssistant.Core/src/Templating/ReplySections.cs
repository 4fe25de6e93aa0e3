namespace rad.ReplyAssistant.Core.Templating
{
    /// <summary>
    /// The parts that frame a reply, as templates see them under "_reply" ($_reply.Salutation,
    /// $_reply.Closing). Read from the model when the template asks, so later changes show.
    /// </summary>
    public class ReplySections
    {
        private readonly EmailTemplateModel _model;

        public ReplySections(EmailTemplateModel model)
        {
            _model = model;
        }

        public string Closing { get { return _model.Closing; } }

        public string Salutation { get { return _model.Salutation; } }
    }
}
