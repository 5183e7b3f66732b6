/*
 * Abstract base for fits that invert y to x numerically. Subclasses supply fitting and both
 * prediction directions. They inherit a recursive bisection root finder that evaluates y through a
 * callback, plus a rule for choosing between a left and a right candidate x.
 */
using System;

using CurveFitSupport;

using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits
{
	public abstract class BisectionCurveFitBase : CurveFitBase
	{
		protected BisectionCurveFitBase(CurveFitData data)
			: base(data, WeightsStatics.WeightsSlot)
		{ }

		protected abstract override FitResult FitToTransformedData();

		public abstract override PredictResult CalculateXTransformed(double y);

		public abstract override PredictResult CalculateYTransformed(double x);

		/// <summary>
		/// Chooses between two candidate x values. A right candidate below xMax or a left candidate
		/// above xMin is discarded by marking it negative infinity, as is one already negative
		/// infinity. A lone survivor is returned, and if both survive, the one nearer its own bound
		/// wins. For example, xLeft=1, xMin=2 (delta 1) against xRight=12, xMax=10 (delta 2)
		/// returns 1. Equal distances fail.
		/// </summary>
		protected PredictResult DetermineExtrapolation(double xLeft, double xRight, double xMin, double xMax)
		{
			if (xRight < xMax)
				xRight = Double.NegativeInfinity;

			if (xLeft > xMin)
				xLeft = Double.NegativeInfinity;

			if (Double.IsNegativeInfinity(xLeft) && Double.IsNegativeInfinity(xRight))
				return PredictResult.CreateFail("POLATECODE_INANDEXFAIL");

			if (Double.IsNegativeInfinity(xLeft) && !Double.IsNegativeInfinity(xRight))
				return PredictResult.CreateSuccess(xRight);

			if (!Double.IsNegativeInfinity(xLeft) && Double.IsNegativeInfinity(xRight))
				return PredictResult.CreateSuccess(xLeft);

			var deltaLeft = Math.Abs(xLeft - xMin);
			var deltaRight = Math.Abs(xRight - xMax);

			if (deltaLeft < deltaRight)
				return PredictResult.CreateSuccess(xLeft);

			if (deltaRight < deltaLeft)
				return PredictResult.CreateSuccess(xRight);

			return PredictResult.CreateFail("POLATECODE_MULTIXWITHINRANGE");
		}

		/// <summary>
		/// Bisects against this fit's own CalculateY.
		/// </summary>
		protected bool Bisect(
			double x1,
			double x2,
			double y,
			out double result)
		{
			return Bisect(CalculateY, x1, x2, y, out result);
		}

		/// <summary>
		/// Solves calculateY(x) = y by halving [x1, x2] on each recursive call. It returns true
		/// early when the midpoint's y is within 1e-12 of the target. Any failed y evaluation
		/// returns false with NaN.
		/// </summary>
		public static bool Bisect(
			Func<double, PredictResult> calculateY,
			double x1,
			double x2,
			double y,
			out double result)
		{
			const double errorTolerance = 1e-12;
			var xMidpoint = (x1 + x2) / 2.0;
			// Once the interval has collapsed or can no longer be split, the point is accepted
			// only if its y lies within 0.01 of the target.
			if (Math.Abs(x1 - x2) < errorTolerance || xMidpoint == x1 || xMidpoint == x2)
			{
				//need to check that at these values there is a valid result, otherwise there is a chance of extrapolating
				var yResult = calculateY(x1);
				if (!yResult.Success)
				{
					result = Double.NaN;
					return false;
				}

				if (Math.Abs(y - yResult.Result) < 0.01)
				{
					result = x1;
					return true;
				}

				result = Double.NaN;
				return false;
			}

			var yMidpoint = calculateY(xMidpoint);
			if (!yMidpoint.Success)
			{
				result = Double.NaN;
				return false;
			}

			var y1 = calculateY(x1);
			if (!y1.Success)
			{
				result = Double.NaN;
				return false;
			}

			if (Math.Abs(y - yMidpoint.Result) < errorTolerance)
			{
				result = xMidpoint;
				return true;
			}

			// A negative product means y lies between y1 and the midpoint's y, so the left half is
			// kept. Otherwise the right half is kept; with an unbracketed target, the interval
			// therefore drifts toward x2.
			if ((y1.Result - y) * (yMidpoint.Result - y) < 0)
				x2 = xMidpoint;
			else
				x1 = xMidpoint;

			return Bisect(calculateY, x1, x2, y, out result);
		}
	}
}
