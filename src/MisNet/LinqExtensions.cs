/*
 * Adds IndexWhere, which returns the zero-based position of the first element the predicate
 * accepts, stopping there, or -1 when none does, including for an empty sequence.
 */
using System;
using System.Collections.Generic;

namespace MisNet
{
    public static class LinqExtensions
    {
        public static int IndexWhere<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            var enumerator = source.GetEnumerator();
            int index = 0;

            while (enumerator.MoveNext())
            {
                TSource current = enumerator.Current;
                if (predicate(current))
                    return index;
                index++;
            }


            return -1;
        }
    }


}
