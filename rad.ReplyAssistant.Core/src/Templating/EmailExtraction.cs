namespace rad.ReplyAssistant.Core.Templating
{
    /// <summary>
    /// The additional fields of a mail-merge recipient (BulkSendMailRecipient.CustomValue1 to 20),
    /// numbered as the mail inspector's "additional fields" menu lists them.
    /// </summary>
    public enum EmailExtractionType
    {
        AdditionalField1 = 1,
        AdditionalField2,
        AdditionalField3,
        AdditionalField4,
        AdditionalField5,
        AdditionalField6,
        AdditionalField7,
        AdditionalField8,
        AdditionalField9,
        AdditionalField10,
        AdditionalField11,
        AdditionalField12,
        AdditionalField13,
        AdditionalField14,
        AdditionalField15,
        AdditionalField16,
        AdditionalField17,
        AdditionalField18,
        AdditionalField19,
        AdditionalField20
    }

    public static class EmailExtraction
    {
        /// <summary>
        /// The placeholder of the field in a mail-merge text, a template reference such as
        /// "$AdditionalField1".
        /// </summary>
        public static string EnumToFormatString(EmailExtractionType extractionType)
        {
            return "$" + extractionType;
        }
    }
}
