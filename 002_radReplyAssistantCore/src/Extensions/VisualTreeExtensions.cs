using System.Windows;
using System.Windows.Media;

namespace rad.ReplyAssistant.Core.Extensions
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The source itself is skipped. Returns null when no ancestor is of type T.
        /// </summary>
        public static T FindParentByType<T>(this DependencyObject source) where T : DependencyObject
        {
            if (source == null)
            {
                return null;
            }

            DependencyObject parent = VisualTreeHelper.GetParent(source);

            if (parent is T)
            {
                return (T)parent;
            }

            return FindParentByType<T>(parent);
        }
    }
}
