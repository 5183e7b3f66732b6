/*
 * Array helpers for editing lists. Add, RemoveAt and InsertAt return new arrays, while Move
 * reorders the given array in place and returns the element's final index. GetIndexOf searches any
 * sequence by predicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
	internal static class MatrixTransformAnalysisSequenceExtensions
	{
		public static T[] Add<T>(this T[] elements, T element)
		{
			// A null array counts as empty, so Add on null yields a one-element array.
			elements = elements ?? Array.Empty<T>();

			return elements.Concat(new T[] { element }).ToArray();
		}

		public static T[] RemoveAt<T>(this T[] elements, int index)
		{
			elements = elements.Where((a, i) => i != index).ToArray();

			// An emptied array becomes null rather than zero-length, and an index outside the
			// array removes nothing.
			return elements.Length == 0 ? null : elements;
		}

		public static Int32 Move<T>(this T[] elements, Int32 oldIndex, Int32 newIndex)
			where T : class
		{
			if (newIndex == oldIndex)
				return newIndex;

			// A negative target means the last slot: with five elements, -1 becomes 4.
			if (newIndex < 0)
				newIndex = elements.Length - 1;

			T tmp = elements[oldIndex];

			// Elements between the two positions shift one place to fill the gap. For example,
			// moving 1 to 3 copies items 2..3 down to 1..2, then puts the saved item at 3.
			if (newIndex < oldIndex)
			{
				Array.Copy(elements, newIndex, elements, newIndex + 1, oldIndex - newIndex);
			}
			else
			{
				Array.Copy(elements, oldIndex + 1, elements, oldIndex, newIndex - oldIndex);
			}

			elements[newIndex] = tmp;
			return newIndex;
		}

		public static T[] InsertAt<T>(this T[] elements, T element, Int32 position)
			where T : class
		{
			if ((elements == null || elements.Length == 0) && position > 0)
			{
				throw new ArgumentException("Position should be equals to zero for empty elements collection");
			}

			if (elements != null && position > elements.Length)
			{
				throw new ArgumentException("Position shouldn't be more than elements elements count");
			}

			// The checks above allow a null array here only at position 0.
			if (elements == null)
				return new[] { element };

			T[] first = position < 1
					? new T[0]
					: elements.Take(position).ToArray();
			// The tail keeps every item from the position onward, including repeated or equal items.
			T[] tail = elements.Skip(position).ToArray();

			return first.Add(element).Concat(tail).ToArray();
		}

		public static Int32 GetIndexOf<T>(this IEnumerable<T> elements, Predicate<T> match)
		{
			if (elements == null)
				return -1;

			// The result is -1 when nothing matches.
			var list = new List<T>(elements);

			return list.FindIndex(match);
		}
	}
}
