using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace NormeRex.ImportMethods.Custom.Dalsalix21
{
    public static class LinqExtensions
    {
        /// <summary>
        /// Finds the index of the first item matching an expression in an enumerable.
        /// </summary>
        /// <typeparam name="TSource">The type of the items in the enumerable.</typeparam>
        /// <param name="source">The enumerable to search.</param>
        /// <param name="predicate">The expression to test the items against.</param>
        /// <returns>The index of the first matching item, or -1 if no items match.</returns>
        public static int IndexWhere<TSource>(this IEnumerable<TSource> source, [NotNull] Func<TSource, bool> predicate)
        {
            // The enumerator is walked by hand so the index counts items as they are visited; the
            // search stops at the first match, so later items are never read.
            var enumerator = source.GetEnumerator();

            for (int i = 0; enumerator.MoveNext(); i++)
            {
                if (predicate(enumerator.Current))
                {
                    return i;
                }
            }

            // Returned for an empty source too, so callers test for -1 rather than catching an
            // exception.
            return -1;
        }
    }
}
