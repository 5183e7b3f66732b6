/*
 * Spaces values evenly in x. For example, 0 to 10 with 5 points steps by 2.5, giving 0, 2.5, 5,
 * 7.5 and 10.
 */
namespace NormeRex.Analysis.Core.Fitting
{
	internal class LinearArrangementRangeEnumerator : RangeEnumeratorBase
	{
		protected override double InitialValue { get; }
		protected override double Increment { get; }

		public LinearArrangementRangeEnumerator(double min, double max, int numOfPoints)
			: base(min, max, numOfPoints)
		{
			InitialValue = Min;
			Increment = (Max - Min) / (NumOfPoints - 1);
		}

		protected override double FormatValue(double value) => value;
	}
}
