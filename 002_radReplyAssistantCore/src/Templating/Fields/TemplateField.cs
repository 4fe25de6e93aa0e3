namespace rad.ReplyAssistant.Core.Templating.Fields
{
    public abstract class TemplateField
    {
        protected TemplateField(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public object Value { get; set; }

        /// <summary>
        /// IsFilled is set independently of Value; nothing here keeps the two in step.
        /// </summary>
        public bool IsFilled { get; set; }
    }

}
