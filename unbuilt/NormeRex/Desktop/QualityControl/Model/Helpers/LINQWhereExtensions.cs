/*
 * Extension methods that find element positions and matching neighbour pairs in any enumerable.
 * Each walks the sequence once with a hand-driven enumerator and a running zero-based position.
 * IndexWhere stops at the first match, while IndexesWhere and AdjacentPairWhere are iterators and
 * do their work only as the caller enumerates.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.Desktop.QualityControl.Model.Helpers
{
    public static class LINQWhereExtensions
    {
        /// <summary>
        /// Returns the zero-based position of the first element the predicate accepts, or -1 for an
        /// empty sequence or no match; for example, {5, 8, 9} with an even test returns 1.
        /// </summary>
        public static int IndexWhere<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            var enumerator = source.GetEnumerator();
            var index = 0;

            while (enumerator.MoveNext())
            {
                var item = enumerator.Current;
                if (predicate(item))
                    return index;
                ++index;
            }

            return -1;
        }

        /// <summary>
        /// Yields every matching position in ascending order. The predicate runs lazily, so an
        /// unenumerated result evaluates nothing.
        /// </summary>
        public static IEnumerable<int> IndexesWhere<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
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

        /// <summary>
        /// Tests each consecutive pair once, in order; for example, {1, 3, 2, 5} with previous &lt;
        /// current yields (1,3) and (2,5). Fewer than two elements yields nothing.
        /// </summary>
        public static IEnumerable<Tuple<TSource, TSource>> AdjacentPairWhere<TSource>(this IEnumerable<TSource> source, Func<TSource, TSource, bool> predicate)
        {
            var enumerator = source.GetEnumerator();
            TSource current = default(TSource);
            var previousFound = false;
            if (!enumerator.MoveNext()) yield break;

            while (true)
            {
                TSource previous;
                // The first pass takes the opening element as previous, and later passes reuse the
                // last current, so each element is read from the enumerator only once.
                if (!previousFound)
                {
                    previous = enumerator.Current;
                    previousFound = true;
                }
                else
                {
                    previous = current;
                }

                if (!enumerator.MoveNext()) yield break;

                current = enumerator.Current;
                if (predicate(previous, current))
                {
                    yield return new Tuple<TSource,TSource>(previous, current);
                }
            }
        }
    }
}
