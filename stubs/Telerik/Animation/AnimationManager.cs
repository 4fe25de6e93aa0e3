// Stand-in for Telerik UI for WPF: the switch for the controls' animations.
namespace Telerik.Windows.Controls.Animation
{
    /// <summary>
    /// Whether the controls animate. The stand-in controls have no animations of their own, so
    /// this only records the choice.
    /// </summary>
    public static class AnimationManager
    {
        public static bool IsGlobalAnimationEnabled { get; set; } = true;
    }
}
