/*
 * Runs an Action on the thread that owns a WPF Dispatcher, reached either directly or through any
 * DispatcherObject. The BeginInvoke overloads queue the action and return at once, optionally at a
 * given priority, while the Invoke overloads wait for it to finish.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace rad.ReplyAssistant.Core.Extensions
{
    public static class DispatcherObjectExtensions
    {
        public static void BeginInvokeOnUIThread(this DispatcherObject dispatcherObject, Action action)
        {
            // The empty argument array matches an Action that takes no parameters; without an
            // explicit priority, BeginInvoke queues at Normal priority.
            dispatcherObject.Dispatcher.BeginInvoke(action, new Object[] { });
        }

        public static void BeginInvokeOnUIThread(this Dispatcher dispatcher, Action action)
        {
            dispatcher.BeginInvoke(action, new Object[] { });
        }

        public static void BeginInvokeOnUIThread(this Dispatcher dispatcher, Action action, DispatcherPriority priority)
        {
            dispatcher.BeginInvoke(action, priority, new Object[] { });
        }

        public static void BeginInvokeOnUIThread(this DispatcherObject dispatcherObject, Action action, DispatcherPriority priority)
        {
            dispatcherObject.Dispatcher.BeginInvoke(action, priority, new Object[] { });
        }

        public static void InvokeOnUIThread(this DispatcherObject dispatcherObject, Action action)
        {
            // Blocks the caller until the action has run on the dispatcher thread, so exceptions
            // thrown by the action reach this caller.
            dispatcherObject.Dispatcher.Invoke(action, new Object[] { });
        }

        public static void InvokeOnUIThread(this Dispatcher dispatcher, Action action)
        {
            dispatcher.Invoke(action, new Object[] { });
        }
    }
}
