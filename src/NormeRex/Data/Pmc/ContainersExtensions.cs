/*
 * Resolves a DataPointReference step by step through containers, matrices, positions and points,
 * and clears positions whose points carry nothing. Each getter reuses the previous one's lookup,
 * so an index that is out of range fails at the first level that cannot resolve it.
 */
using System.Linq;

namespace NormeRex.Data.Pmc
{
	public static class ContainersExtensions
	{
		public static IMatrix GetMatrix(this IContainers containers, DataPointReference address)
		{
			return containers[address.Container][address.Matrix];
		}

		public static IPosition GetPosition(this IContainers containers, DataPointReference address)
		{
			return containers.GetMatrix(address)[address.Position];
		}

		public static PointBase GetPoint(this IContainers containers, DataPointReference address)
		{
			return containers.GetPosition(address)[address.Point];
		}

		public static void UnifyNotMeasuredPositions(this Containers<double> containers)
		{
			containers.ForEach(c =>
			{
				foreach (var matrix in c)
				{
					for (var i = 0; i < matrix.NumPositions; i++)
					{
						var position = matrix[i];
						if (position.IsFlagged)
							continue;
						if (position.HasPoints)
						{
							// A position that has points, none of them flagged or holding a value,
							// is reset via SetEmptyPosition; flagged positions and positions
							// without points are left untouched.
							if(!position.AsEnumerable().Any(p => p.IsFlagged || p.HasValue))
								matrix.SetEmptyPosition(i);
						}
					}
				}
			});
		}
	}
}
