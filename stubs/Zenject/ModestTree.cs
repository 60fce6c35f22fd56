// Replacement for Zenject's ModestTree helpers (Zenject): only the LINQ ForEach extension the game calls.
using System;
using System.Collections.Generic;

namespace ModestTree
{
    public static class LinqExtensions
    {
        /// <summary>Runs the action on each item, in order.</summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}
