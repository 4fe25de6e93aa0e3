/*
 * Searches the WPF visual tree with VisualTreeHelper, either upward for the nearest ancestor of a
 * type or downward for the first descendant of that type.
 */
using System.Windows;
using System.Windows.Media;

namespace rad.ReplyAssistant.Core.Extensions
{
    public static class VisualTreeExtensions
    {
        public static T FindParentByType<T>(this DependencyObject source) where T : DependencyObject
        {
            if (source == null)
            {
                return null;
            }

            // The source itself is never tested. The walk climbs one parent per call until it
            // finds a T, and at the root GetParent yields null, which the check above turns into
            // the null result.
            DependencyObject parent = VisualTreeHelper.GetParent(source);

            if (parent is T)
            {
                return (T)parent;
            }

            return FindParentByType<T>(parent);
        }

        /// <summary>
        /// Depth-first over the visual children; the source itself is skipped. Returns null when
        /// no descendant is of type T.
        /// </summary>
        public static T FindChildByType<T>(this DependencyObject source) where T : DependencyObject
        {
            if (source == null)
            {
                return null;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(source); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(source, i);
                // A child of type T is returned before its own descendants are checked; otherwise
                // its whole subtree is searched before the next sibling.
                T found = child as T ?? FindChildByType<T>(child);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
