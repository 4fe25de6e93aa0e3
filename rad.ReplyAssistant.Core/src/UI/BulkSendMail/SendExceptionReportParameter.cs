namespace rad.ReplyAssistant.Core.UI.BulkSendMail
{
    /// <summary>
    /// One named value reported with an exception (see BulkSendMailWindowModel.SendExceptionReport).
    /// </summary>
    public class SendExceptionReportParameter
    {
        public SendExceptionReportParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }

        public override string ToString()
        {
            return Name + " = " + (Value == null ? "null" : Value.ToString());
        }
    }
}
