namespace rad.ReplyAssistant.Core.Model
{
    /// <summary>
    /// Предпочтительная форма приветствия. 
    /// Формальная, неформальная, либо формальная/неформальная при неизвестном тоне собеседника.
    /// </summary>
    public enum GreetingFormPreference : short
    {
        /// <summary>
        /// Formal is 0, so it is the default value of this enum.
        /// </summary>
        Formal,
        Informal,
        LikeSenderInDoubtFormal,
        LikeSenderInDoubtInformal
    }
}
