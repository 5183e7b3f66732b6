// Stand-in for the outside numerics library (Extreme.Mathematics.Curves), handing the numerical work on to MathNet.Numerics.
using System;
using Extreme.Mathematics.Algorithms;
using Extreme.Mathematics.Calculus;

namespace Extreme.Mathematics.Curves
{
    /// <summary>
    /// A real function of one variable that depends on a vector of parameters.
    /// </summary>
    public abstract class Curve
    {
        private readonly Vector _parameters;

        protected Curve(int parameterCount)
        {
            _parameters = Vector.Create(parameterCount);
        }

        /// <summary>
        /// The curve's own parameter vector: writing to it changes the curve.
        /// </summary>
        public Vector<double> Parameters => _parameters;

        public abstract double ValueAt(double x);

        /// <summary>
        /// The first derivative at x; numerical unless a curve knows it exactly.
        /// </summary>
        public virtual double SlopeAt(double x) => NumericalDerivative.At(ValueAt, x);

        /// <summary>
        /// The first derivative of this curve, as a curve.
        /// </summary>
        public virtual Curve GetDerivative() => new DerivativeCurve(this);

        /// <summary>
        /// All real zeros of the curve. Only curves whose zeros can all be found (polynomials) have them.
        /// </summary>
        public virtual double[] FindRoots()
        {
            throw new NotSupportedException("All zeros can be found only for polynomials.");
        }

        /// <summary>
        /// The straight line that touches the curve at x.
        /// </summary>
        public Polynomial TangentAt(double x)
        {
            var slope = SlopeAt(x);
            return new Polynomial(new[] { ValueAt(x) - slope * x, slope });
        }

        /// <summary>
        /// An x where the curve takes the value y, searched for from the guess. NaN when none is found.
        /// </summary>
        public double Solve(double y, double guess) => RootSearch.NearGuess(x => ValueAt(x) - y, SlopeAt, guess);

        private sealed class DerivativeCurve : Curve
        {
            private readonly Curve _curve;

            public DerivativeCurve(Curve curve) : base(0)
            {
                _curve = curve;
            }

            public override double ValueAt(double x) => _curve.SlopeAt(x);
        }
    }
}
