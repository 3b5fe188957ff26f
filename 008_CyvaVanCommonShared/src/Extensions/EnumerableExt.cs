/*
 * Lazily yields every element of a sequence except the last by reading one element ahead; an empty
 * or single-element sequence yields nothing.
 */
using System.Collections.Generic;

namespace CyvaVan.Common.Shared.Extensions
{
    public static class EnumerableExt
    {
        public static IEnumerable<T> SkipLast<T>(this IEnumerable<T> source)
        {
            // Each source element is read once, and the enumerator is disposed when the caller
            // finishes or stops early.
            using (IEnumerator<T> e = source.GetEnumerator())
            {
                bool hasMore = e.MoveNext();

                while (hasMore)
                {
                    T current = e.Current;
                    hasMore = e.MoveNext();
                    // If current wasn't the last element, yield return it.
                    if (hasMore)
                        yield return current;
                }
            }
        }
    }
}
