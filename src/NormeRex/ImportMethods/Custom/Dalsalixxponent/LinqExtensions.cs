/*
 * Returns the zero-based index of the first element that satisfies the predicate, stopping there,
 * or -1 when none does or the sequence is empty.
 */
using NormeRex.Data;
using System;
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.Dalsalixxponent
{
    public static class LinqExtensions
    {
        public static int IndexWhere<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            IEnumerator<TSource> enumerator = source.GetEnumerator();

            for (int i = 0; enumerator.MoveNext(); i++)
            {
                TSource element = enumerator.Current;
                if (predicate(element))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
