// Stand-in for the outside numerics library (Extreme.Mathematics.Curves.Nonlinear), handing the numerical work on to MathNet.Numerics.
using System;
using System.Linq;

namespace Extreme.Mathematics.Curves.Nonlinear
{
    /// <summary>
    /// y = d + (a - d) / (1 + (x/c)^b)^m. Parameters: 0 the initial value a, 1 the final value d,
    /// 2 the center c, 3 the Hill slope b, 4 the asymmetry factor m (1 gives the four-parameter
    /// curve).
    /// </summary>
    public class FiveParameterLogisticCurve : NonlinearCurve
    {
        public FiveParameterLogisticCurve() : base(5)
        {
        }

        public double InitialValue
        {
            get => Parameters[0];
            set => Parameters[0] = value;
        }

        public double FinalValue
        {
            get => Parameters[1];
            set => Parameters[1] = value;
        }

        public double Center
        {
            get => Parameters[2];
            set => Parameters[2] = value;
        }

        public double HillSlope
        {
            get => Parameters[3];
            set => Parameters[3] = value;
        }

        public double AsymmetryFactor
        {
            get => Parameters[4];
            set => Parameters[4] = value;
        }

        public override double ValueAt(double x) =>
            FinalValue + (InitialValue - FinalValue) / Math.Pow(1 + Math.Pow(x / Center, HillSlope), AsymmetryFactor);

        public override Vector GetInitialFitParameters(Vector<double> xValues, Vector<double> yValues) =>
            Vector.Create(LogisticEstimates.Estimate(xValues.ToArray(), yValues.ToArray()).Concat(new[] { 1.0 }).ToArray());
    }
}
