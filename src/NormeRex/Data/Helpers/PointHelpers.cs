/*
 * Reads a point's last coordinate: Value for 1D, Y for 2D, Z for 3D. A null point, another point
 * kind or a mismatched T throws ArgumentOutOfRangeException.
 */
using System;
using NormeRex.Data.Pmc;

namespace NormeRex.Data.Helpers
{
	public static class PointHelpers
	{
		#region Methods

		public static T GetValue<T>(this PointBase point)
		{
			if (point is Point1D<T> point1D)
				return point1D.Value;

			if (point is Point2D<T> point2D)
				return point2D.Y;

			if (point is Point3D<T> point3D)
				return point3D.Z;

			throw new ArgumentOutOfRangeException(nameof(point));
		}

		#endregion
	}
}
