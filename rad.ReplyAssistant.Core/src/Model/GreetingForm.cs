namespace rad.ReplyAssistant.Core.Model
{
    /// <summary>
    /// Formal is 1 and Informal is 2, so both fit in one mask. The greetings the inline response
    /// menu offers and the language-specific forms of the bulk send assistant follow as bits of
    /// their own.
    /// </summary>
    public enum GreetingForm : short
    {
        Unknown     = 0,
        Formal      = 1 << 0,
        Informal    = 1 << 1,
        Custom      = 1 << 2,
        Default     = 1 << 3,
        FullDefault = 1 << 4,
        FullTitleDefault = 1 << 5,
        InformalGerman   = 1 << 6,
        FrenchFormal     = 1 << 7,
        ItalianFormal    = 1 << 8,
        Hola        = 1 << 9
    }
}
