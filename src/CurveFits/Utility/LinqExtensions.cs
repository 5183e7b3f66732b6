using System;
using System.Collections.Generic;

namespace CurveFits.Utility
{
	public static class LinqExtensions
	{
		/// <summary>Given a sequence, returns the first index which satisfies a predicate, or -1 if none does.</summary>
		/// <typeparam name="TSource">Type of items in the sequence.</typeparam>
		/// <param name="source">Sequence of items.</param>
		/// <param name="predicate">Predicate which must be satisfied.</param>
		public static int IndexWhere<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) {
			// The enumerator is not disposed here. Indices are zero-based positions in enumeration
			// order.
			var enumerator = source.GetEnumerator();
			var index = 0;
			while (enumerator.MoveNext()) {
				var item = enumerator.Current;
				// Stops at the first match, so items after it are never enumerated.
				if (predicate(item)) return index;
				index++;
			}
			return -1;
		}

		/// <summary>Returns a sequence of indexes for a given sequence that match a predicate.</summary>
		/// <typeparam name="TSource">Type of items in the sequence.</typeparam>
		/// <param name="source">Sequence of items.</param>
		/// <param name="predicate">The predicate the items must match.</param>
		public static IEnumerable<int> IndexesWhere<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) {
			var enumerator = source.GetEnumerator();
			for (var index = 0; enumerator.MoveNext(); index++) {
				var item = enumerator.Current;
				if (predicate(item)) yield return index;
			} 
		}


		/// <summary>Returns the values of a sequence that satisfy a predicate on the sequence's indexes.</summary>
		/// <typeparam name="TSource">Type of the items in the sequence.</typeparam>
		/// <param name="source">Sequence of items.</param>
		/// <param name="predicate">Predicate on the index of the items.</param>
		/// <returns>Source sequence of items for which the index satisfies the predicate.</returns>
		public static IEnumerable<TSource> ValuesWhereIndex<TSource>(this IEnumerable<TSource> source, Func<int, bool> predicate) {
			var enumerator = source.GetEnumerator();
			for (var index = 0; enumerator.MoveNext(); index++) {
				if (predicate(index)) yield return enumerator.Current;
			}
		}

		/// <summary>Returns all of the items except the last.</summary>
		/// <typeparam name="T">Type of the items in the enumerable.</typeparam>
		/// <param name="source">Enumerable containing the items.</param>
		/// <returns>A new enumerable containing all but the last item.</returns>
		public static IEnumerable<T> TakeAllButLast<T>(this IEnumerable<T> source) {
			var e = source.GetEnumerator();
			bool hasRemainingItems;
			bool isFirst = true;
			var item = default(T);

			do {
				hasRemainingItems = e.MoveNext();
				if (hasRemainingItems) {
					if (!isFirst) yield return item;
					item = e.Current;
					isFirst = false;
				}
			} while (hasRemainingItems);
		}



	}
}
