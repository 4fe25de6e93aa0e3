// Stand-in for Telerik UI for WPF: application theme, localization of the controls' own texts,
// and the Direction enum.
using System.Collections.Generic;

namespace Telerik.Windows.Controls
{
    public enum Direction
    {
        Left,
        Right,
        Up,
        Down
    }

    public abstract class Theme
    {
    }

    /// <summary>
    /// The Windows 8 look. The stand-in controls draw with the WPF system themes, so this only
    /// records the choice.
    /// </summary>
    public class Windows8Theme : Theme
    {
    }

    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }
    }

    /// <summary>
    /// Supplies the texts the controls show themselves (dialog buttons and captions). An
    /// application replaces them by setting Manager to a subclass that overrides GetStringOverride.
    /// </summary>
    public class LocalizationManager
    {
        private static readonly Dictionary<string, string> Defaults = new Dictionary<string, string>
        {
            { "RadWindow_Ok", "OK" },
            { "RadWindow_Cancel", "Cancel" },
            { "RadRibbon_Help", "Help" },
            { "RadRichTextBox_InsertHyperlink", "Insert hyperlink" },
            { "RadRichTextBox_Address", "Address:" },
            { "RadRichTextBox_Find", "Find" },
            { "RadRichTextBox_FindWhat", "Find what:" }
        };

        public static LocalizationManager Manager { get; set; }

        public static string GetString(string key)
        {
            string text;
            return Manager?.GetStringOverride(key) ?? (Defaults.TryGetValue(key, out text) ? text : key);
        }

        /// <summary>The text for a key, or null to keep the default text.</summary>
        public virtual string GetStringOverride(string key)
        {
            return null;
        }
    }
}
