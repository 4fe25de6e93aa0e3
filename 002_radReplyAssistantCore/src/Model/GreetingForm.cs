namespace rad.ReplyAssistant.Core.Model
{
    /// <summary>
    /// Formal is 1 and Informal is 2, so both fit in one mask.
    /// </summary>
    public enum GreetingForm : short
    {
        Unknown     = 0,
        Formal      = 1 << 0,
        Informal    = 1 << 1
    }
}
