using System;

using NormeRex.Data;

namespace NormeRex.Analysis.Core.Generators.TransformContentGenerators
{
	/// <summary>
	/// Adjusts Y bounds for Excel charts. Excel automatic adjustment algorithm is not known and does not conform to autoscale or autocaliper bounds calculated by the algorithms in application.
	/// </summary>
	internal static class ExcelChartYBounds
	{
		public static bool CanUseAuto(Bounds bounds)
		{
			// Zero max avoids dividing by zero below.
			if (bounds.Max == 0)
				return true;

			// Automatic bounds are used when min is under 20% of max or within about 17% of it;
			// e.g. 10/100 = 0.1 passes, 50/100 = 0.5 does not.
			var dr = bounds.Min / bounds.Max;
			return dr < 0.20 || dr > (1/1.2);
		}

		public static Bounds Evaluate(Bounds bounds)
		{
			var step = GetStep(bounds);
			// Bounds are widened outward to whole steps, e.g. step 10 turns 13..97 into 10..100.
			var floored = Math.Floor(bounds.Min / step) * step;
			var ceiled = Math.Ceiling(bounds.Max / step) * step;

			return new Bounds(floored, ceiled);
		}

		private static double GetStep(Bounds bounds)
		{
			var distance = bounds.GetDistance();
			// Range padded by 5% and split into about ten intervals; a distance of 84 gives a raw
			// step of 8.82.
			var rawStep = distance * 1.05 * 0.1;
			return GetExcelStep(rawStep);
		}

		private static double GetExcelStep(double rawStep)
		{
			var order = rawStep.GetFloorOrder();
			var m = Math.Pow(10, order);
			var nd = rawStep / m;
			// Rounds up to 2, 5 or 10 times the power of ten; 8.82 has mantissa 8.82 and becomes
			// 10.
			if (nd < 2)
				return 2 * m;
			if (nd < 5)
				return 5 * m;

			return 10 * m;
		}
	}
}
