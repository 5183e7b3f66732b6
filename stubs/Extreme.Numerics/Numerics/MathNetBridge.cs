// Stand-in for the outside numerics library (Extreme.Numerics), handing the numerical work on to MathNet.Numerics.
using System.Linq;
using Extreme.Mathematics;
using MN = MathNet.Numerics.LinearAlgebra;

namespace Extreme.Numerics
{
    /// <summary>
    /// Moves values between this library's vectors and MathNet.Numerics' vectors.
    /// </summary>
    internal static class MathNetBridge
    {
        public static MN.Vector<double> ToMathNet(Vector<double> vector) => MN.Vector<double>.Build.DenseOfArray(vector.ToArray());

        public static MN.Vector<double> ToMathNet(double[] values) => MN.Vector<double>.Build.DenseOfArray(values);

        /// <summary>
        /// The weights as an array, or all ones when no weights are given.
        /// </summary>
        public static double[] WeightsOrOnes(Vector<double> weights, int count) =>
            weights == null ? Enumerable.Repeat(1.0, count).ToArray() : weights.ToArray();
    }
}
