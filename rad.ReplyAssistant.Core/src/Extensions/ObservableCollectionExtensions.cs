/*
 * Appends items one by one through Add, so subscribers get one CollectionChanged notification per
 * item, in source order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace rad.ReplyAssistant.Core.Extensions
{
    public static class ObservableCollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
