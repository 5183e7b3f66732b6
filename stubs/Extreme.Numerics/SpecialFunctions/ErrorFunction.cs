// Stand-in for the outside numerics library (Extreme.Mathematics.SpecialFunctions), handing the numerical work on to MathNet.Numerics.
namespace Extreme.Mathematics.SpecialFunctions
{
    /// <summary>
    /// The error function, from MathNet.Numerics.
    /// </summary>
    internal static class ErrorFunction
    {
        public static double Erf(double x) => MathNet.Numerics.SpecialFunctions.Erf(x);

        /// <summary>
        /// erf(upper) - erf(lower): 2/sqrt(pi) times the integral of exp(-t^2) from lower to upper.
        /// </summary>
        public static double Erf(double lower, double upper) => Erf(upper) - Erf(lower);
    }
}
