namespace rad.ReplyAssistant.Core.UI
{
    /// <summary>
    /// Тип пользовательского интерфейса.
    /// </summary>
    public enum ExplorerUserInterfaceType
    {
        /// <summary>
        /// Лента.
        /// </summary>
        Ribbon,
        
        /// <summary>
        /// Панель команд.
        /// </summary>
        CommandBar
    }
}
