/*
 * Returns the zero-based position of the first sequence element that satisfies a predicate,
 * stopping at the first match.
 */
using System;
using System.Collections.Generic;

namespace MisNetEnSightXml
{
    public static class LinqExtensions
    {
        public static Int32 IndexWhere<TSource>(
            this IEnumerable<TSource> source,
            Func<TSource, Boolean> predicate)
        {
            var enumerator = source.GetEnumerator();
            
            Int32 index = 0;
            while (enumerator.MoveNext())
            {
                TSource value = enumerator.Current;
               
                if (predicate(value))
                    return index;

                index++;
            }
            // Reached only when nothing matched, including on an empty sequence.
            return -1;
        }

    }
}
