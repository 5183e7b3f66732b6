/*
 * Gives fits that must invert their curve numerically two shared helpers. Bisect recursively
 * halves an x interval until CalculateY hits a target y. DetermineExtrapolation chooses between a
 * left and a right candidate x that lie outside the data range. Subclasses still implement the fit
 * and both predictions themselves.
 */
using System;

namespace CurveFits
{
    public abstract class BisectionCurveFitBase : CurveFitBase
    {
        protected BisectionCurveFitBase(CurveFitData data) : base(data) {}

        protected abstract override FitResult FitToTransformedData();

        public abstract override PredictResult CalculateXTransformed(double y);

        public abstract override PredictResult CalculateYTransformed(double x);

        /// <summary>
        /// A candidate is kept only on its own side of the range: xLeft at or below xMin, xRight at
        /// or above xMax; negative infinity marks a rejected one. When both are kept, the one
        /// nearer its bound wins, e.g. xMin 0, xMax 10, xLeft -2, xRight 11 gives diffs 2 and 1, so
        /// 11; equal diffs fail.
        /// </summary>
        protected PredictResult DetermineExtrapolation(double xLeft, double xRight, double xMin, double xMax)
        {
            if (xRight < xMax)
            {
                xRight = double.NegativeInfinity;
            }

            if (xLeft > xMin)
            {
                xLeft = double.NegativeInfinity;
            }

            if (double.IsNegativeInfinity(xLeft) && double.IsNegativeInfinity(xRight))
            {
                return PredictResult.CreateFail("POLATECODE_INANDEXFAIL");
            }

            if (double.IsNegativeInfinity(xLeft) && !double.IsNegativeInfinity(xRight))
            {
                return PredictResult.CreateSuccess(xRight);
            }

            if (!double.IsNegativeInfinity(xLeft) && double.IsNegativeInfinity(xRight))
            {
                return PredictResult.CreateSuccess(xLeft);
            }

            var xLeftDiff = System.Math.Abs(xLeft - xMin);
            var xRightDiff = System.Math.Abs(xRight - xMax);

            if (xLeftDiff < xRightDiff)
            {
                return PredictResult.CreateSuccess(xLeft);
            }
            if (xRightDiff < xLeftDiff)
            {
                return PredictResult.CreateSuccess(xRight);
            }
            return PredictResult.CreateFail("POLATECODE_MULTIXWITHINRANGE");
        }

        /// <summary>
        /// Used both as the narrowest interval width and as the y tolerance for an exact hit at the
        /// midpoint.
        /// </summary>
        private const double NegDiff = 1e-12;

        /// <summary>
        /// f(x1) and f(x2) must straddle y. Each call halves the interval, so a width of 1 needs
        /// about 40 levels of recursion to get below 1e-12; any failed CalculateY ends the search
        /// with false and NaN.
        /// </summary>
        protected bool Bisect(double x1, double x2, double y, out double result)
        {
            var diff = System.Math.Abs(x1 - x2);
            // Once the interval is narrower than 1e-12 or can no longer be split, the endpoint is
            // accepted only if its y lies within 0.01 of the target.
            var xMid = (x1 + x2) / 2.0;
            if (diff < NegDiff || xMid == x1 || xMid == x2)
            {
                var yRes = CalculateY(x1);
                if (!yRes.Success)
                {
                    result = double.NaN;
                    return false;
                }
                var yDiff = System.Math.Abs(y - yRes.Result);
                if (yDiff < 0.01)
                {
                    result = x1;
                    return true;
                }
                result = double.NaN;
                return false;
            }

            var fxMidRes = CalculateY(xMid);
            if (!fxMidRes.Success)
            {
                result = double.NaN;
                return false;
            }

            var fx1Res = CalculateY(x1);
            if (!fx1Res.Success)
            {
                result = double.NaN;
                return false;
            }

            if (System.Math.Abs( y - fxMidRes.Result) < NegDiff)
            {
                result = xMid;
                return true;
            }

            // Opposite signs of f(x1)-y and f(xMid)-y put the crossing in the left half, so the
            // right end moves in; otherwise the left end does.
            if ((fx1Res.Result - y) * (fxMidRes.Result - y) < 0)
                x2 = xMid;
            else
                x1 = xMid;
            return Bisect(x1, x2, y, out result);
        }
    }
}
