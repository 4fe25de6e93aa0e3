// Stand-in for Telerik UI for WPF: the application theme and the Direction enum.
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

    public class Windows8Theme : Theme
    {
    }

    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }
    }
}
