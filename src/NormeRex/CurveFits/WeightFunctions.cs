using System;

namespace NormeRex.CurveFits
{
    /// <summary>
    /// Weight of an observation (x, y) for each weighting method. One instance each, so callers compare delegates.
    /// </summary>
    public static class WeightFunctions
    {
        public static readonly Func<double, double, double> None = (x, y) => 1.0;
        public static readonly Func<double, double, double> OneOverX = (x, y) => 1.0 / x;
        public static readonly Func<double, double, double> OneOverY = (x, y) => 1.0 / y;
        public static readonly Func<double, double, double> OneOverXSquared = (x, y) => 1.0 / (x * x);
        public static readonly Func<double, double, double> OneOverYSquared = (x, y) => 1.0 / (y * y);
    }
}
