/*
 * Adds an IndexWhere extension that returns the zero-based position of the first element matching
 * a predicate, or -1 when none does. ImportMultiplex uses it to find the Median block header.
 */
using System;
using System.Collections.Generic;

namespace MisNetXponent
{
    public static class LinqExtensions
    {
        public static int IndexWhere<TSource>(this IEnumerable<TSource> source,
                                              Func<TSource, bool> predicate)
        {
            IEnumerator<TSource> iter = source.GetEnumerator();
            int index = 0;

            while (iter.MoveNext())
            {
                TSource val = iter.Current;
                if (predicate(val))
                    return index;
                index++;
            }

            return -1;
        }
    }
}
