/*
 * Spaces values evenly in log10 and raises 10 to each. For example, 1 to 1000 with 4 points gives
 * 1, 10, 100 and 1000. Both limits must be positive.
 */
using System;

namespace NormeRex.Analysis.Core.Fitting
{
	internal class LogArrangementRangeEnumerator : RangeEnumeratorBase
	{
		protected override double InitialValue { get; }
		protected override double Increment { get; }

		public LogArrangementRangeEnumerator(double min, double max, int numOfPoints)
			: base(min, max, numOfPoints)
		{
			double logMin = Math.Log10(Min);
			double logMax = Math.Log10(Max);
			InitialValue = logMin;
			Increment = (logMax - logMin) / (NumOfPoints - 1);
		}

		protected override double FormatValue(double value) => Math.Pow(10, value);

	}
}
