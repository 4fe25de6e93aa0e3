namespace rad.ReplyAssistant.Core.UI.Components
{
    /// <summary>
    /// Where a window opens (see WindowBase).
    /// </summary>
    public enum WindowPlacement
    {
        Center
    }
}
