/*
 * Subtracts the right input's value from the left input's value at each point, and logs every
 * subtraction at the detailed level.
 */
using NormeRex.Data.Pmc;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;

using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Transforms
{
	public sealed class MatrixDifference : DualEndpointInputPerPointBase
	{
		public MatrixDifference(Transform transform, ITransformContext transformContext) : base(transform, transformContext) { }

		protected override bool ValidateSettings(out string errorMessage)
		{
			return this.ValidateSettingsOfType<TransformSettingsMatrixDifference>(out errorMessage);
		}

		protected override Point1D<double> Calculate(Variable left, Variable right)
		{
			var lVal = left.Value;
			var rVal = right.Value;
			// Left 7.5 and right 2 give 5.5, returned as an unflagged point.
			var result = lVal - rVal;

			CurrentLog.Write($"{lVal} - {rVal} = {result}", CalculationLogLevel.Detailed);

			return new Point1D<double>(result, false);
		}
	}
}
