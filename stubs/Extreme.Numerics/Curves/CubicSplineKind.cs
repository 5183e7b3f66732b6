// Stand-in for the outside numerics library (Extreme.Mathematics.Curves), handing the numerical work on to MathNet.Numerics.
namespace Extreme.Mathematics.Curves
{
    /// <summary>
    /// How a cubic spline through data points is made.
    /// </summary>
    public enum CubicSplineKind
    {
        /// <summary>
        /// Interpolating, with end pieces that are parabolas (third derivative zero at the ends).
        /// </summary>
        Standard,
        /// <summary>
        /// Interpolating, with zero second derivative at the ends.
        /// </summary>
        Natural,
        /// <summary>
        /// Interpolating, with Akima's slopes at the knots (little overshoot).
        /// </summary>
        Akima,
        /// <summary>
        /// Smoothing; needs a smoothing parameter, see CubicSpline.CreateSmooth.
        /// </summary>
        Smoothing
    }
}
