namespace rad.ReplyAssistant.Core.UI.BulkSendMail
{
    /// <summary>
    /// What the bulk send assistant puts around a message's body: the HTML header of an HTML
    /// message and the text in front of a plain text preview. Both stay empty unless set.
    /// </summary>
    public class BulkSendMailLayout
    {
        public string HtmlHeader { get; set; }

        public string TextContent { get; set; }
    }
}
