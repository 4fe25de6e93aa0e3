/*
 * Prepares a window for high-DPI rendering by turning on pixel snapping, and turning on layout
 * rounding only when the window's device transform scales up horizontally.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Licensing;

namespace rad.ReplyAssistant.Core.UI
{
    public static class RenderHelper
    {
        /// <summary>
        /// Setups the window for high dpi.
        /// </summary>
        /// <param name="window">The window.</param>
        public static void SetupWindowForHighDPI(Window window)
        {
            try
            {
                // Before the window has a presentation source, for example before it is first
                // shown, the check returns false and layout rounding is turned off.
                window.UseLayoutRounding = IsWindowsSystemUsingHighDpiMonitor(window);
                window.SnapsToDevicePixels = true;
            }
            catch (Exception e)
            {
                ExceptionReporter.ReportDisposeFailure(e, window);
                throw;
            }
        }

        /// <summary>
        /// Determines whether the specified window is shown on a high DPI monitor.
        /// </summary>
        static bool IsWindowsSystemUsingHighDpiMonitor(Window window)
        {
            PresentationSource source = default;
            CompositionTarget target = default;
            Matrix transform = default;
            try
            {
                try
                {
                    source = PresentationSource.FromVisual(window);

                    if ((source != null))
                    {
                        target = source.CompositionTarget;

                        if ((target != null))
                        {
                            transform = target.TransformToDevice;

                            // M11 is the horizontal scale from device-independent units to pixels:
                            // 96 DPI gives 1.0 and returns false, while 144 DPI gives 1.5 and
                            // returns true. Only this axis is checked.
                            if ((transform.M11 > 1))
                            {
                                return true;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                // An exception while reading the source or transform is swallowed above and also
                // ends here as false.
                return false;
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportHandlerException(ex, window, source, target, transform);
                throw;
            }
        }
    }
}
