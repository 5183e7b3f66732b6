/*
 * Index-aware LINQ helpers: find the first or every zero-based position whose item matches a
 * predicate, keep items by their position, or drop a sequence's last item. Each walks the source
 * once, and the yield-based ones run lazily, reading the source only as their result is
 * enumerated.
 */
using System;
using System.Collections.Generic;

namespace AssayRun.Utility
{
    public static class LinqExtensions
    {
        public static int IndexWhere<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            using (var iterator = source.GetEnumerator())
			{
				int index = 0;
				while (iterator.MoveNext())
				{
					var value = iterator.Current;
					if (predicate(value)) return index;
					++index;
				}
			}
			// No item matched, including when the source is empty.
			return -1;
        }

        public static IEnumerable<int> IndexesWhere<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            int index = 0;
            foreach (var item in source)
            {
                if (predicate(item)) 
                    yield return index;
                index++;
            }
        }

        public static IEnumerable<TSource> ValuesWhereIndex<TSource>(this IEnumerable<TSource> source, Func<int, bool> predicate)
        {
            int index = 0;
            foreach (var item in source)
            {
                if (predicate(index)) yield return item;
                index++;
            }
        }

        public static IEnumerable<T> TakeAllButLast<T>(this IEnumerable<T> source)
        {
            using (var it = source.GetEnumerator())
            {
                // Each item is yielded only after the next one has been read, so the final item is
                // held back; 1,2,3 yields 1,2, and an empty or single-item source yields nothing.
                bool hasRemainingItems = false;
                bool isFirst = true;
                T item = default(T);

                do
                {
                    hasRemainingItems = it.MoveNext();
                    if (hasRemainingItems)
                    {
                        if (!isFirst) yield return item;
                        item = it.Current;
                        isFirst = false;
                    }
                } while (hasRemainingItems);
            }
        }
    }
}
