/*
 * Tracks template editors by template id and opens new ones. OpenEditWindow activates the window
 * registered under a given id instead of opening a second, optionally running a callback when it
 * closes. Otherwise it resolves a new window, applies its inputs and shows it modally. The id map
 * changes only through RegisterEditWindow and UnregisterEditWindow; OpenEditWindow and
 * CloseEditWindow only read it.
 */
using System;
using System.Collections.Generic;
using Licensing;
using Unity;
using rad.ReplyAssistant.Core.Tools;

namespace rad.ReplyAssistant.Core.UI.Templating
{
    public class EditEmailTemplateWindowManager
    {
        /// <summary>
        /// Holds one window per template id, since Dictionary.Add throws on a duplicate key.
        /// </summary>
        private readonly Dictionary<long, EditEmailTemplateWindow> editWindows;

        public EditEmailTemplateWindowManager()
        {
            editWindows = new Dictionary<long, EditEmailTemplateWindow>();
        }

        /// <summary>
        /// An id with no registered window is ignored. The entry stays in the map, because removal
        /// happens only in UnregisterEditWindow.
        /// </summary>
        public void CloseEditWindow(long templateId)
        {
            EditEmailTemplateWindow window = default;
            try
            {
                if (editWindows.TryGetValue(templateId, out window))
                {
                    window.Close(true);
                }
            }
            catch (Exception e)
            {
                ExceptionReporter.ReportEventException(e, this, templateId, window);
                throw;
            }
        }

        /// <summary>
        /// A null templateId skips the lookup, so every call without an id opens a new window.
        /// </summary>
        public void OpenEditWindow(long? templateId,
                long? copyFromTemplateId,
                long? folderId,
                string templateBody, 
                System.Action<EditEmailTemplateWindow> windowClosedAction = null)
        {
            EditEmailTemplateWindow existingWindow = default;
            EditEmailTemplateWindow newWindow = default;
            try
            {              
                EventHandler closedHandler = null;
                // Attached only to an already open window, and only when windowClosedAction is
                // set, so the callback exists when this runs. It removes itself, so each
                // attachment fires once. Repeated calls for the same open window each add their
                // own handler, and each callback then runs once on close.
                closedHandler = (sender, args) =>
                {
                    EditEmailTemplateWindow window = null;
                    try
                    {
                        window = sender as EditEmailTemplateWindow;
                        // Closed events from senders that are not template editors are ignored.
                        if (window == null)
                        {
                            return;
                        }
                        window.Closed -= closedHandler;
                        windowClosedAction(window);
                    }
                    catch (Exception ex)
                    {
                        ExceptionReporter.ReportHandlerException(ex, this, sender, args, window);
                        throw;
                    }
                };
                if (templateId != null)
                {
                    if (editWindows.TryGetValue(templateId.Value,
                                        out existingWindow))
                    {
                        existingWindow.Activate();
                        if (windowClosedAction != null)
                        {
                            existingWindow.Closed += closedHandler;
                        }

                        // The open window is the editor of this template; a second one would
                        // register the same id again.
                        return;
                    }
                }

                // Otherwise a new window is resolved from the container, and its inputs are applied
                // before it is shown.
                newWindow = DependencyManager.Container.Resolve<EditEmailTemplateWindow>();
                newWindow.TemplateId = templateId;
                newWindow.FolderId = folderId;
                newWindow.CopyFromTemplateId = copyFromTemplateId;
                newWindow.TemplateBody = templateBody;
                // ShowDialog blocks until the new window closes, so the callback below runs after
                // closing without any Closed handler.
                newWindow.ShowDialog();

                if (windowClosedAction != null)
                {
                    windowClosedAction(newWindow);
                }
            }
            catch (Exception e)
            {
                ExceptionReporter.ReportOpenException(e, this, templateId, copyFromTemplateId, folderId, templateBody, windowClosedAction, existingWindow, newWindow);
                throw;
            }
        }

        public void RegisterEditWindow(long templateId, EditEmailTemplateWindow window)
        {
            try
            {
                // A second registration for the same id throws ArgumentException, which is
                // reported and rethrown, so the id must be unregistered first.
                editWindows.Add(templateId, window);
            }
            catch (Exception e)
            { 
                ExceptionReporter.ReportEventException(e, this, templateId, window);
                throw;
            }
        }

        public void UnregisterEditWindow(long templateId)
        {
            try
            {
                // Removing an id that is not registered returns false and is not an error.
                editWindows.Remove(templateId);
            }
            catch (Exception e)
            {
                ExceptionReporter.ReportLoadException(e, this, templateId);
                throw;
            }
        }
    }
}
