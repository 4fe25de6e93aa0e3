namespace rad.ReplyAssistant.Core.UI.Model
{
    /// <summary>
    /// Action names a view model passes to OnActionRequested and its window compares with
    /// ViewModelActionRequestEventArgs.ActionName.
    /// </summary>
    public static class ViewModelAction
    {
        public const string Close = "Close";

        public const string CommitSend = "CommitSend";
    }

    /// <summary>
    /// Navigation actions a view model requests from its window.
    /// </summary>
    public static class ViewModelActionType
    {
        public const string GoBack = "GoBack";
    }
}
