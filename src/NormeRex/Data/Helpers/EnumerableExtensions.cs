/*
 * Sequence helpers that find the first index, or every index, where a predicate holds, and that
 * reduce a sequence of ints to its single shared value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Data.Helpers
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Stops at the first match and returns its zero-based index, or -1 if nothing matches or
        /// the source is empty.
        /// </summary>
        public static int IndexWhere<TSource>(this IEnumerable<TSource> source, Func<TSource, Boolean> predicate)
        {
            int index = 0;
            foreach (TSource element in source)
            {
                if (predicate(element))
                    return index;
                index++;
            }

            return -1;
        }

        /// <summary>
        /// Returns indexes of source sequence for which <paramref name="predicate"/> is true 
        /// </summary>
        public static IEnumerable<int> IndexesWhere<TSource>(this IEnumerable<TSource> source, Func<TSource, Boolean> predicate)
        {
            // Runs lazily: the predicate runs only as results are read, and each new enumeration
            // walks the source again.
            int index = 0;
            foreach (TSource element in source)
            {
                if (predicate(element))
                    yield return index;
                index++;
            }
        }

        /// <summary>
        /// {3,3,3} gives 3, while {3,4} or an empty sequence gives defaultValue.
        /// </summary>
        public static int AllEqualOrDefault(this IEnumerable<int> values, int defaultValue = 0)
        {
            var distinct = values.Distinct().ToArray();
            return distinct.Count() == 1 ? distinct[0] : defaultValue;
        }
    }
}
