// Stand-in for the outside numerics library (Extreme.Mathematics), handing the numerical work on to MathNet.Numerics.
using Extreme.Mathematics.SpecialFunctions;

namespace Extreme.Mathematics
{
    /// <summary>
    /// Special functions.
    /// </summary>
    public static class Special
    {
        public static double Erf(double x) => ErrorFunction.Erf(x);

        /// <summary>
        /// erf(x2) - erf(x1).
        /// </summary>
        public static double Erf(double x1, double x2) => ErrorFunction.Erf(x1, x2);

        public static double Factorial(int n) => MathNet.Numerics.SpecialFunctions.Factorial(n);
    }
}
