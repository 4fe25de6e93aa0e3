using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace rad.ReplyAssistant.Core.Extensions
{
    /// <summary>
    /// Holds the extensions to visual.
    /// </summary>
    public static class VisualExtensions
    {
        /// <summary>
        /// Disables the hardware acceleration on the visual.
        /// </summary>
        /// <param name="visual">The visual.</param>
        public static void DisableWPFHardwareAcceleration(this Visual visual)
        {
            // Call only once the visual is shown in a window; before that source is null and the
            // next line throws.
            var source = PresentationSource.FromVisual(visual) as HwndSource;
            HwndTarget target = source.CompositionTarget;
            target.RenderMode = RenderMode.SoftwareOnly;
        }
    }
}
