/*
 * Stores QueueableAction items in a list and takes them out by type, not strictly in arrival
 * order. Dequeue<T> removes and returns the earliest-added item of type T that matches an optional
 * predicate. ExistsAction<T> runs the same search without removing anything. Items of other types
 * keep their place.
 */
using System.Collections.Generic;
using System.Linq;

namespace rad.ReplyAssistant.Core.Model
{
    public class ActionQueue
    {
        private readonly List<QueueableAction> _queue;

        public ActionQueue()
        {
            _queue = new List<QueueableAction>();
        }

        public void Enqueue(QueueableAction item)
        {
            _queue.Add(item);
        }

        public T Dequeue<T>() where T : QueueableAction
        {
            return Dequeue<T>(null);
        }

        public T Dequeue<T>(System.Func<T, bool> predicate) where T : QueueableAction
        {
            T tmp;
            // OfType<T> keeps only items of type T, and FirstOrDefault picks the earliest added of
            // them. For example, with the queue [A1, B1, A2], Dequeue<A>() returns A1 and leaves
            // [B1, A2].
            tmp = predicate != null ? _queue.OfType<T>().FirstOrDefault(predicate) : _queue.OfType<T>().FirstOrDefault();
                
            if (tmp != null)
            {
                _queue.Remove(tmp);
                return tmp;
            }
            else
            {
                // Null means no item of type T matched, which includes the case of an empty queue.
                return null;
            }
        }

        public bool ExistsAction<T>() where T : QueueableAction
        {
            return ExistsAction<T>(null);
        }

        public bool ExistsAction<T>(System.Func<T, bool> predicate) where T : QueueableAction
        {
            if (predicate == null)
            {
                return _queue.OfType<T>().Any();
            }
            else
            {
                return _queue.OfType<T>().Any(predicate);
            }
        }
    }
}
