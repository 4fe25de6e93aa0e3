/*
 * Tells a file chooser whether to open an existing file or save one.
 */
namespace rad.ReplyAssistant.Core.UI.Components
{
    public enum FileChooserMode
    {
        OpenFile,
        SaveFile
    }
}
