using System;
using System.Collections.Generic;

namespace NormeRex.Data.Helpers
{
    public static class LINQWhereExtensions
    {
        /// <summary>
        /// Returns the index of the first matched condition against the predicate in a collection.
        /// <para>
        /// If no items match the predicate, -1 is returned.
        /// </para>
        /// </summary>
        public static int IndexWhere<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            int index = 0;
            // The index counts every item visited, so it is the item's position in the whole
            // source, not among matches.
            foreach (TSource item in source)
            {
                if (predicate(item))
                    return index;

                index++;
            }

            return -1;
        }

        /// <summary>
        /// Returns the indexes of all matching conditions against the predicate in a collection.
        /// </summary>
        public static IEnumerable<int> IndexesWhere<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            int index = 0;
            foreach (TSource item in source)
            {
                // This is deferred: the predicate runs only as the result is enumerated, and again
                // on each enumeration.
                if (predicate(item))
                    yield return index;

                index++;
            }
        }

        /// <summary>
        /// Returns a collection of <see cref="Tuple"/>s where each <see cref="Tuple"/> is a pairing of two adjacent items in the collection.
        /// <para>
        /// This method inportantly takes into account if the item at the pair index passes the supplied predicate and only returns <see cref="Tuple"/>s that pass.
        /// </para></summary>
        public static IEnumerable<Tuple<TSource, TSource>> AdjacentPairWhere<TSource>(this IEnumerable<TSource> source, Func<TSource, TSource, bool> predicate)
        {
            // Disposing the enumerator ends any iteration early if the caller stops consuming
            // pairs.
            using (IEnumerator<TSource> enumerator = source.GetEnumerator())
            {
                TSource value1;
                TSource value2 = default(TSource);
                bool value2Mode = false;

                // An empty source yields no pairs; a single item also yields none, because the
                // first MoveNext in the loop fails.
                if (!enumerator.MoveNext())
                    yield break;

                while (true)
                {
                    // Only the first pass reads value1 from the enumerator; after that the
                    // previous value2 becomes value1, so each item is read once. For example, a,
                    // b, c gives the pairs (a,b) and (b,c).
                    if (!value2Mode)
                    {
                        value1 = enumerator.Current;
                        value2Mode = true;
                    }
                    else
                        value1 = value2;

                    if (!enumerator.MoveNext())
                        break;

                    value2 = enumerator.Current;

                    // A pair the predicate rejects is skipped, but its second item still opens the
                    // next pair.
                    if (predicate(value1, value2))
                    {
                        yield return new Tuple<TSource, TSource>(value1, value2);
                    }
                }
            }
        }
    }
}
