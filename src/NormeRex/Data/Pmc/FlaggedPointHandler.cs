/*
 * Marks the positions or points named by data point references as flagged inside a list of
 * containers. The public method returns on a null reference list and skips references whose
 * container or matrix index finds nothing. It then hands each remaining reference to the private
 * overload.
 */
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Data.Pmc
{
	public static class FlaggedPointHandler
	{
		public static void ApplyFlaggedPoints<T>(this IReadOnlyList<Container<T>> containers, IReadOnlyList<DataPointReference> dataPointReferences)
		{
			if (dataPointReferences == null)
				return;
			foreach (var reference in dataPointReferences)
			{
				var container = containers.ElementAtOrDefault(reference.Container);
				if (container == null)
					continue;
				var matrix = container.ElementAtOrDefault(reference.Matrix);
				if (matrix == null)
					continue;
				ApplyFlaggedPoints(matrix, reference);
			}
		}

		private static void ApplyFlaggedPoints<T>(IMatrix<T> matrix, DataPointReference reference)
		{
			// Position indexes that are negative or too large are ignored instead of throwing.
			if (reference.Position >= matrix.NumPositions || reference.Position < 0)
				return;
			var position = matrix[reference.Position];
			if (reference.IsPosition)
			{
				position.IsFlagged = true;
				return;
			}
			//If we don't have enough points in the position, there's nothing to do
			if(position.NumPoints <= reference.Point)
				return;
			// The stored point is replaced with the result of CloneWithFlaggedStatus(true) rather
			// than flagged on the existing object.
			position[reference.Point] = position[reference.Point].CloneWithFlaggedStatus(true);
		}
	}
}
