// Stand-in for the outside numerics library (Extreme.Mathematics.Curves), handing the numerical work on to MathNet.Numerics.
using System;
using System.Linq;

namespace Extreme.Mathematics.Curves
{
    /// <summary>
    /// A polynomial; its parameters are its coefficients, the constant term first.
    /// </summary>
    public class Polynomial : Curve
    {
        public Polynomial(double[] coefficients) : base(coefficients.Length)
        {
            for (var i = 0; i < coefficients.Length; i++)
            {
                Parameters[i] = coefficients[i];
            }
        }

        internal int Degree => Parameters.Count - 1;

        /// <summary>
        /// The coefficient of x^index.
        /// </summary>
        public double this[int index]
        {
            get => Parameters[index];
            set => Parameters[index] = value;
        }

        public override double ValueAt(double x) => MathNet.Numerics.Polynomial.Evaluate(x, Parameters.ToArray());

        public override double SlopeAt(double x) => Derivative().ValueAt(x);

        public override Curve GetDerivative() => Derivative();

        /// <summary>
        /// The real zeros, in increasing order; none for a constant.
        /// </summary>
        public override double[] FindRoots()
        {
            var coefficients = Parameters.ToArray();
            var degree = coefficients.Length - 1;
            while (degree > 0 && coefficients[degree] == 0)
            {
                degree--;
            }

            if (degree < 1)
            {
                return new double[0];
            }

            var polynomial = new MathNet.Numerics.Polynomial(coefficients.Take(degree + 1).ToArray());
            var scale = coefficients.Take(degree + 1).Max(Math.Abs) / Math.Abs(coefficients[degree]);
            return polynomial.Roots()
                .Where(root => Math.Abs(root.Imaginary) <= 1e-10 * Math.Max(1, Math.Max(Math.Abs(root.Real), scale)))
                .Select(root => root.Real)
                .OrderBy(root => root)
                .ToArray();
        }

        private Polynomial Derivative()
        {
            if (Parameters.Count <= 1)
            {
                return new Polynomial(new[] { 0.0 });
            }

            var coefficients = new double[Parameters.Count - 1];
            for (var i = 1; i < Parameters.Count; i++)
            {
                coefficients[i - 1] = i * Parameters[i];
            }

            return new Polynomial(coefficients);
        }
    }
}
