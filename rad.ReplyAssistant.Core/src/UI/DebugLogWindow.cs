namespace rad.ReplyAssistant.Core.UI
{
  /// <summary>
  /// The debug log switch: ApplicationManager.InitializeLogging switches it on once CacheLogTarget is configured.
  /// </summary>
  public class DebugLogWindow
  {
    private static bool loggingStarted;

    /// <summary>
    /// Switches the debug log on (true) or off.
    /// </summary>
    public static void StartLogging(bool start)
    {
      loggingStarted = start;
    }
  }
}
