/*
 * Adds an extension that returns the zero-based position of the first element satisfying a
 * predicate, stopping at the first match and giving -1 when nothing matches.
 */
using System.Collections.Generic;

namespace MisNetEnSightXml20
{
    public static class LinqExtensions
    {
        /// <summary>
        /// Return index or -1 if not found
        /// </summary>
        public static int IndexWhere<TSource>(this IEnumerable<TSource> source, System.Func<TSource, bool> predicate)
        {
            IEnumerator<TSource> enumerator = source.GetEnumerator();
            int count = 0;
            while (enumerator.MoveNext())
            {
                TSource item = enumerator.Current;
                if (predicate(item))
                {
                    // For elements a, b, c where only b matches, count is 1 here.
                    return count;
                }
                count += 1;
            }
            return -1;
        }
    }
}
