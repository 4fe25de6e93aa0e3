// Stand-in for Telerik UI for WPF: the switch for the controls' animations.
namespace Telerik.Windows.Controls.Animation
{
    public static class AnimationManager
    {
        public static bool IsGlobalAnimationEnabled { get; set; } = true;
    }
}
