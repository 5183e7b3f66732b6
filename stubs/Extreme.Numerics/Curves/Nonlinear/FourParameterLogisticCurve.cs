// Stand-in for the outside numerics library (Extreme.Mathematics.Curves.Nonlinear), handing the numerical work on to MathNet.Numerics.
using System;

namespace Extreme.Mathematics.Curves.Nonlinear
{
    /// <summary>
    /// y = d + (a - d) / (1 + (x/c)^b). Parameters: 0 the initial value a (y as x goes to 0), 1
    /// the final value d, 2 the center c, 3 the Hill slope b.
    /// </summary>
    public class FourParameterLogisticCurve : NonlinearCurve
    {
        public FourParameterLogisticCurve() : base(4)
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

        public override double ValueAt(double x) => FinalValue + (InitialValue - FinalValue) / (1 + Math.Pow(x / Center, HillSlope));

        public override Vector GetInitialFitParameters(Vector<double> xValues, Vector<double> yValues) =>
            Vector.Create(LogisticEstimates.Estimate(xValues.ToArray(), yValues.ToArray()));
    }
}
