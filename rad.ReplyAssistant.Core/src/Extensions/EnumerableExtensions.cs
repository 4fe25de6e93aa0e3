/*
 * Adds LINQ-style helpers: a lazy pre-order flattening of a tree given a child selector, and None
 * checks that report whether a sequence is empty or has no element matching a predicate. The None
 * overloads validate their arguments as soon as they are called, but FlattenHierarchy is an
 * iterator and runs only when enumerated.
 */
using System;
using System.Collections.Generic;

namespace rad.ReplyAssistant.Core.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Yields each node before its descendants: roots A and B, where A has children C and D,
        /// give A, C, D, B. A null from the selector marks a leaf. Each level of depth adds one
        /// nested iterator.
        /// </summary>
        public static IEnumerable<TSource> FlattenHierarchy<TSource>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TSource>> selector)
        {
            foreach (TSource child in source)
            {
                yield return child;

                IEnumerable<TSource> elements = selector(child);

                if (elements != null)
                {
                    foreach (TSource element in elements.FlattenHierarchy(selector))
                    {
                        yield return element;
                    }
                }
            }
        }

        /// <summary>
        /// Stops at the first match, so the remaining items are never enumerated.
        /// </summary>
        public static bool None<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (predicate == null)
            {
                throw new ArgumentNullException("predicate");
            }

            foreach (T item in source)
            {
                if (predicate(item))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Chosen at compile time for ICollection-typed variables, it answers from Count without
        /// enumerating.
        /// </summary>
        public static bool None<T>(this ICollection<T> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return source.Count == 0;
        }

        public static bool None<T>(this IEnumerable<T> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // One MoveNext is enough, and the using statement disposes the enumerator even on the
            // early return.
            using (IEnumerator<T> enumerator = source.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    return false;
                }
            }

            return true;
        }
    }
}
