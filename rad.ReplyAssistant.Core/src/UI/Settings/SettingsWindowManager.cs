/*
 * Keeps at most one settings window open. A static field holds the open window and a repeat call
 * only activates it. The window's Closed handler clears the field, so the next call resolves a new
 * window from the container. Because the field is static, all manager instances share that one
 * window.
 */
using Licensing;
using Unity;
using rad.ReplyAssistant.Core.Tools;
using System;

namespace rad.ReplyAssistant.Core.UI.Settings
{
    public class SettingsWindowManager
    {
        private static SettingsWindow settingsWindow = null;

        public void OpenSettingsWindow()
        {
            try
            {
                if (settingsWindow != null)
                {
                    settingsWindow.Activate();
                    return;
                }

                settingsWindow = DependencyManager.Container.Resolve<SettingsWindow>();
                // The handler is declared before it is assigned so the lambda can remove itself.
                // Once removed, the closed window holds no reference back to this manager.
                EventHandler closedHandler = null;
                closedHandler = (sender, args) =>
                {
                    try
                    {
                        settingsWindow.Closed -= closedHandler;
                        settingsWindow = null;
                    }
                    catch (Exception ex)
                    {
                        ExceptionReporter.ReportEventException(ex, this, sender, args);
                        throw;
                    }
                };
                settingsWindow.Closed += closedHandler;
                settingsWindow.Show();
            }
            catch (Exception e)
            {
                ExceptionReporter.ReportDisposeFailure(e, this);
                throw;
            }
        }
    }
}
