/*
 * Defines curve fit names as string constants, several fits having two spellings such as with or
 * without spaces, and exposes two lazy enumerators that list subsets of those names. The
 * enumerators differ in membership and order, so code needing a specific list must pick the
 * matching one, and neither yields every constant.
 */
using System.Collections.Generic;

namespace NormeRex.CurveFits
{
    public static class FitNames
    {
        #region Linear fits
        /// <summary>
        /// Constants suffixed 1 and 2 are alternative spellings kept side by side; the enumerators
        /// below yield the 1 spelling in most cases, so a name in the 2 form will not match an
        /// enumerated entry by plain string equality.
        /// </summary>
        public const string LinearRegression1 = "Linear Regression";
        public const string LinearRegression2 = "LinearRegression";
        #endregion

        #region splines
        public const string CubicSpline1 = "Cubic Spline";
        /// <summary>
        /// The second spelling is a different text rather than a spacing variant of the first, and
        /// neither enumerator yields it.
        /// </summary>
        public const string CubicSpline2 = "Natural Cubic Spline";
        public const string PointToPoint1 = "PointToPoint";
        public const string PointToPoint2 = "Point-to-Point";
        public const string AutoSmoothedSpline1 = "AutoSmoothedSpline";
        public const string AutoSmoothedSpline2 = "Auto Smoothed Spline";
        public const string AkimaCubicSpline = "Akima Cubic Spline";
        public const string SmoothedCubicSpline = "Smoothed Cubic Spline";
        public const string SmoothingCubicSpline = "Smoothing Cubic Spline";
        #endregion

        #region ELISA fits
        public const string FourPl = "4PL";
        public const string FivePl = "5PL";
        public const string Power = "Power";
        public const string PowerCurveWithIntercept = "PowerCurveWithIntercept";
        public const string BoilingCurve = "BoilingCurve";
        #endregion

        #region Polynomials
        public const string Quadraticregression1 = "QuadraticRegression";
        public const string Quadraticregression2 = "Quadratic Regression";

        public const string CubicRegression1 = "CubicRegression";
        public const string CubicRegression2 = "Cubic Regression";

        /// <summary>
        /// PolynomialOrder4Regression and QuarticRegression1 hold different strings;
        /// GetAllUniqueCurveFitNames yields the order-4 and order-5 names while
        /// GetAllCurveFitsOnMyCurveFit yields the quartic and quintic ones instead.
        /// </summary>
        public const string PolynomialOrder4Regression = "PolynomialOrder4Regression";

        public const string PolynomialOrder5Regression = "PolynomialOrder5Regression";

        public const string QuarticRegression1 = "QuarticRegression";
        public const string QuarticRegression2 = "Quartic Regression";

        public const string QuinticRegression1 = "QuinticRegression";
        public const string QuinticRegression2 = "Quintic Regression";
        #endregion

        #region Exponentials
        public const string MichaelisMenten1 = "MichaelisMenten";
        public const string MichaelisMenten2 = "Michaelis-Menten";
        public const string ExponentialDecay1 = "ExponentialDecay";
        /// <summary>
        /// Unlike the other second spellings, this one is yielded by GetAllCurveFitsOnMyCurveFit,
        /// alongside ExponentialDecay1.
        /// </summary>
        public const string ExponentialDecay2 = "FallingExponential";
        public const string ExponentialHalfLife = "ExponentialHalfLife";
        public const string ExponentialBasic = "ExponentialBasic";
        public const string Exponential = "Exponential";
        public const string LangmuirAdsorptionIsotherm = "LangmuirAdsorptionIsotherm";
        #endregion

        #region bell shaped
        public const string Gaussian = "Gaussian";
        #endregion

        #region enumerators
        /// <summary>
        /// Yields 23 names lazily in region order, taking the first spelling of every pair and
        /// skipping the quartic and quintic names; the iterator body runs again on each
        /// enumeration, so the sequence is rebuilt rather than cached.
        /// </summary>
        public static IEnumerable<string> GetAllUniqueCurveFitNames()
        {
            // ::Linear fits
            yield return LinearRegression1;
            //:: Splines
            yield return CubicSpline1;
            yield return PointToPoint1;
            yield return AutoSmoothedSpline1;
            yield return AkimaCubicSpline;
            yield return SmoothedCubicSpline;
            yield return SmoothingCubicSpline;
            // ::ELISA fits
            yield return FourPl;
            yield return FivePl;
            yield return Power;
            yield return PowerCurveWithIntercept;
            yield return BoilingCurve;
            //::Polynomial fits
            yield return Quadraticregression1;
            yield return CubicRegression1;
            yield return PolynomialOrder4Regression;
            yield return PolynomialOrder5Regression;
            // :: Exponentials
            yield return MichaelisMenten1;
            yield return ExponentialDecay1;
            yield return ExponentialHalfLife;
            yield return ExponentialBasic;
            yield return Exponential;
            yield return LangmuirAdsorptionIsotherm;
            // :: Bell Curves
            yield return Gaussian;
        }

        /// <summary>
        /// Yields 24 names lazily; category groups recur in two passes, so related fits are not
        /// contiguous, and the set differs from GetAllUniqueCurveFitNames by dropping the order-4
        /// and order-5 polynomial names and adding the quartic, quintic and FallingExponential
        /// names.
        /// </summary>
        public static IEnumerable<string> GetAllCurveFitsOnMyCurveFit()
        {
            // ::Linear fits
            yield return LinearRegression1;
            //::Polynomial fits
            yield return Quadraticregression1;
            yield return CubicRegression1;
            // ::ELISA fits
            yield return FourPl;
            yield return FivePl;
            // :: Exponentials
            yield return MichaelisMenten1;
            yield return ExponentialBasic;
            yield return ExponentialHalfLife;
            yield return ExponentialDecay2;
            //:: Splines
            yield return CubicSpline1;
            yield return PointToPoint1;
            yield return AutoSmoothedSpline1;
            yield return AkimaCubicSpline;
            yield return SmoothedCubicSpline;
            yield return SmoothingCubicSpline;
            // ::ELISA fits
            yield return Power;
            yield return PowerCurveWithIntercept;
            yield return BoilingCurve;
            //::Polynomial fits
            yield return QuarticRegression1;
            yield return QuinticRegression1;
            // :: Exponentials
            yield return ExponentialDecay1;
            yield return Exponential;
            yield return LangmuirAdsorptionIsotherm;
            // :: Bell Curves
            yield return Gaussian;
        }
        #endregion
    }
}
