using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace NormeRex.Data.Pmc
{
	public static class PositionExtensions
	{
		/// <summary>
		/// A position also counts as flagged when every one of its points is flagged, even if its
		/// own flag is unset; a position with no points is not.
		/// </summary>
		public static bool IsFlagged(this IPosition position)
		{
			if (position.IsFlagged)
				return true;
			return position.HasPoints && position.AsEnumerable().All(p => p.IsFlagged);
		}

		public static bool IsEmpty(this IPosition position)
		{
			// Having no points and having only valueless points are both treated as empty.
			return !position.HasPoints || position.AsEnumerable().All(p => !p.HasValue);
		}
		
		public static bool IsFlaggedOrEmpty(this IPosition position)
		{
			return position.IsEmpty() || position.IsFlagged();
		}

		/// <summary>Returns the position's first point's value or NaN if the position is flagged or empty.</summary>
		public static double GetPositionValue(this Pmc.Matrix1D<double> matrix, int zPositionIndex)
		{
			var position = matrix[zPositionIndex];
			// Only the first point is read, so later points on a measured position are ignored.
			return position.IsFlaggedOrEmpty() ? double.NaN : position[0].Value;
		}

		public static bool IsFlaggedOrEmpty(this PointBase pointBase)
		{
			return pointBase.IsFlagged || !pointBase.HasValue;
		}

		public static bool IsEmptyOrNaN(this PointBase point)
		{
			return !point.HasValue || point.IsNaN();
		}

		/// <summary>Determines whether a point has a value of NaN or infinity.</summary>
		[SuppressMessage("ReSharper", "CompareOfFloatsByEqualityOperator")]
		public static bool IsNaN(this PointBase point)
		{
			// Point types other than these three double point types are never reported as NaN.
			switch (point)
			{
				case Point1D<double> p1D:
					return IsNaNorInfinity(p1D.Value);
				case Point2D<double> p2D:
					return IsNaNorInfinity(p2D.X) || IsNaNorInfinity(p2D.Y);
				case Point3D<double> p3D:
					return IsNaNorInfinity(p3D.X) || IsNaNorInfinity(p3D.Y) || IsNaNorInfinity(p3D.Z);
				default:
					return false;
			}

			bool IsNaNorInfinity(double value)
			{
				return double.IsNaN(value) || double.IsInfinity(value);
			}
		}

		/// <summary>Sets a point at the given index and ensures the collection has enough entries for that point. If the list is already long enough, it replaces the item in that location and returns.</summary>
		/// <exception cref="InvalidOperationException">The provided item is invalid for this position.</exception>
		internal static void SetPointAt<TList, TPoint>(this TList list, PointBase point, int pointIndex) where TList : System.Collections.Generic.List<TPoint>, IPosition where TPoint : PointBase
		{
			// The type is checked before any padding, so a wrong-typed point leaves the list
			// unchanged.
			if (!(point is TPoint typedPoint))
				//The point provided is the wrong type to use in this position.
				throw new InvalidOperationException("The point type is invalid for this position type.");
			if (pointIndex < list.Count)
			{
				list[pointIndex] = typedPoint;
				return;
			}
			// Padding uses empty points made from the given point, so setting index 3 on a 1-item
			// list adds 2 empty points and then the point at index 3. A negative index falls into
			// the replace branch and lets the list indexer throw.
			while (pointIndex > list.Count)
				//We don't have enough items, pad the list with empty points.
				list.Add((TPoint)point.CreateEmpty());
			list.Add(typedPoint);
		}

		internal static TPoint GetPointAt<TList, TPoint>(this TList list, int pointIndex) where TList : System.Collections.Generic.List<TPoint>, IPosition where TPoint : PointBase
		{
			// Reports out-of-range indexes as InvalidOperationException instead of the indexer's
			// ArgumentOutOfRangeException.
			if (pointIndex < 0 || pointIndex >= list.Count)
				throw new InvalidOperationException("The provided index is outside the range of valid point indexes.");
			return list[pointIndex];
		}

	}
}
