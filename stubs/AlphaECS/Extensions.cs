// Replacement for AlphaECS's collection helpers (AlphaECS): ForEachRun on sequences and RemoveAllFrom on collections.
using System;
using System.Collections.Generic;

namespace AlphaECS
{
    public static class EnumerableExtensions
    {
        /// <summary>Runs the action on each item, in order.</summary>
        public static void ForEachRun<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        /// <summary>Runs the function on each item, in order, and drops its results.</summary>
        public static void ForEachRun<T, TResult>(this IEnumerable<T> source, Func<T, TResult> function)
        {
            foreach (var item in source)
                function(item);
        }

        /// <summary>Removes each of the given items from the collection (one occurrence each).</summary>
        public static void RemoveAllFrom<T>(this ICollection<T> collection, IEnumerable<T> itemsToRemove)
        {
            foreach (var item in new List<T>(itemsToRemove))
                collection.Remove(item);
        }
    }
}
