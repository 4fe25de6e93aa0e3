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

        /// <summary>
        /// Called for every field when the fields dialog closes, by OK and by Cancel alike; the
        /// field then counts as answered and is not asked for again for the same model.
        /// </summary>
        public void Validate(bool isFilled)
        {
            IsFilled = isFilled;
        }
    }

}
