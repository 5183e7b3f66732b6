/*
 * Yields numOfPoints values from Min to Max. Subclasses step the interior values, while both end
 * points are returned exactly.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.Analysis.Core.Fitting
{
	internal abstract class RangeEnumeratorBase
	{
		protected abstract double InitialValue { get; }
		protected abstract double Increment { get; }

		protected abstract double FormatValue(double value);

		protected double Min { get; }
		protected double Max { get; }
		protected int NumOfPoints { get; }

		protected RangeEnumeratorBase(double min, double max, int numOfPoints)
		{
			// At least two values are needed, because Min and Max are always yielded.
			if (numOfPoints < 2)
			{
				throw new ArgumentException("The range cannot be less than 2");
			}
			
			Min = min;
			Max = max;
			NumOfPoints = numOfPoints;
		}

		public IEnumerable<double> Enumerate()
		{
			yield return Min;
			
			double currentValue = InitialValue;
			// The loop runs NumOfPoints - 2 times, so 5 points give 3 interior values.
			for (int i = 2; i < NumOfPoints; i++)
			{
				currentValue += Increment;
				yield return FormatValue(currentValue);
			}

			yield return Max;
		}
	}
}
