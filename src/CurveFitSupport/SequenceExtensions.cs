/*
 * Sequence helpers that find match positions, filter by position, drop the final element, compute
 * a median and pick the element with the smallest key. The index-based and SkipLast helpers run
 * lazily in one pass. MinBy runs at once in one pass, and Median copies its input to an array
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// ReSharper disable CheckNamespace

namespace CurveFitSupport
{
    internal static class SequenceExtensions
    {
        /// <summary>
        /// Counts positions from zero and stops at the first item the predicate accepts. A result
        /// of -1 means nothing matched, which includes an empty sequence.
        /// </summary>
        internal static int FindIndex<TSource>(
            this IEnumerable<TSource> source,
            Func<TSource, bool> predicate)
        {
            var enumerator = source.GetEnumerator();
            var index = 0;
            while (enumerator.MoveNext())
            {
                var item = enumerator.Current;
                if (predicate(item))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        /// <summary>
        /// Iterator version of the same scan. It runs only as the caller enumerates and yields
        /// every matching zero-based position in ascending order.
        /// </summary>
        internal static IEnumerable<int> FindIndices<TSource>(
            this IEnumerable<TSource> source,
            Func<TSource, bool> predicate)
        {
            var enumerator = source.GetEnumerator();
            var index = 0;
            while (enumerator.MoveNext())
            {
                var item = enumerator.Current;
                if (predicate(item))
                {
                    yield return index;
                }

                index++;
            }
        }

        internal static IEnumerable<TSource> WhereIndex<TSource>(
            this IEnumerable<TSource> source,
            Func<int, bool> predicate)
        {
            var enumerator = source.GetEnumerator();
            var index = 0;
            while (enumerator.MoveNext())
            {
                // The predicate sees only the position, so Current is read only for positions it
                // selects.
                if (predicate(index))
                {
                    yield return enumerator.Current;
                }

                index++;
            }
        }

        internal static IEnumerable<T> SkipLast<T>(
            this IEnumerable<T> source)
        {
            var enumerator = source.GetEnumerator();
            var isFirst = true;
            var previous = default(T);
            while (enumerator.MoveNext())
            {
                // Each item is held back one step and released when a successor arrives, so the
                // final item is never yielded. An empty or one-item sequence yields nothing.
                if (!isFirst)
                {
                    yield return previous;
                }

                previous = enumerator.Current;
                isFirst = false;
            }
        }

        public static double Median<T>(
            this IEnumerable<T> source)
            where T : struct
        {
            var values = source as T[];
            if (!(source is T[]))
            {
                values = source.ToArray();
            }

            var count = values.Count();
            if (count == 0)
            {
                throw new ArgumentException();
            }

            var ordered = values.OrderBy(value => value);

            // For four sorted values middle is 2, so the result averages the elements at positions
            // 1 and 2. For three values it is the element at position 1.
            var middle = count/2;
            var middleValue = Convert.ToDouble(ordered.ElementAt(middle));
            return count%2 == 0
                ? (Convert.ToDouble(ordered.ElementAt(middle - 1)) + middleValue)/2
                : middleValue;
        }

        public static T MinBy<
            T, TKey>(
            this IEnumerable<T> source,
            Func<T, TKey> selector)
            where TKey : IComparable<TKey>
        {
            var result = default(T);
            var minKey = default(TKey);
            var hasValue = false;
            foreach (var item in source)
            {
                var key = selector(item);
                // The >= test keeps the earliest item when keys tie. An empty source returns
                // default(T).
                if (hasValue && key.CompareTo(minKey) >= 0)
                {
                    continue;
                }

                minKey = key;

                result = item;

                hasValue = true;
            }

            return result;
        }


    }
}
