// Stand-in for the outside numerics library (Extreme.Mathematics), handing the numerical work on to MathNet.Numerics.
using System;
using Extreme.Mathematics.Algorithms;

namespace Extreme.Mathematics
{
    public static class FunctionMath
    {
        /// <summary>
        /// The zero of the function between the two bounds, whose values must differ in sign.
        /// </summary>
        public static double FindZero(Func<double, double> function, double lowerBound, double upperBound) =>
            RootSearch.InBracket(function, lowerBound, upperBound);
    }
}
