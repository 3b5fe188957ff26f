/*
 * Static helpers for generic lists; AddOrUpdate replaces the first item matching the predicate in
 * place, keeping its position, or appends when none matches.
 */
using System.Collections.Generic;

namespace CyvaVan.Common.Shared.Utils
{
    public static class ListHelper<T>
    {
        public static List<T> Create()
        {
            return new List<T>();
        }

        public static void AddOrUpdate(List<T> collection, T item, System.Predicate<T> comparer)
        {
            var index = collection.FindIndex(comparer);
            if (index < 0)
            {
                collection.Add(item);
            }
            else
            {
                collection[index] = item;
            }
        }
    }
}
