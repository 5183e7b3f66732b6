using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	/// <summary>Sets the kind of a matrix definition (each returns the same matrix, so that calls chain).</summary>
	internal static class MatrixExtensions
	{
		public static Matrix Endpoint(this Matrix matrix)
		{
			matrix.Type = MatrixType.Endpoint;
			return matrix;
		}

		public static Matrix Scan(this Matrix matrix)
		{
			matrix.Type = MatrixType.Scan;
			return matrix;
		}

		/// <summary>Kinetics over time (one matrix a repeat loop).</summary>
		public static Matrix TimeKinetics(this Matrix matrix)
			=> matrix.Kinetics(AxisType.Time);

		/// <summary>Kinetics over the cycles (windows) of one read.</summary>
		public static Matrix CycleKinetics(this Matrix matrix)
			=> matrix.Kinetics(AxisType.Cycle);

		public static Matrix WithAxes(this Matrix matrix, params MatrixAxis[] axes)
		{
			matrix.Axes = axes;
			return matrix;
		}

		/// <summary>A copy of the definition (the model's serializer clone).</summary>
		public static Matrix Clone(this Matrix matrix)
			=> ModelSerializer.Clone(matrix);

		private static Matrix Kinetics(this Matrix matrix, AxisType xAxis)
		{
			matrix.Type = MatrixType.Kinetics;
			matrix.XAxisType = xAxis;
			matrix.XAxisTypeSpecified = true;
			return matrix;
		}
	}
}
