// Stand-in for the outside numerics library (Extreme.Mathematics.Curves), handing the numerical work on to MathNet.Numerics.
namespace Extreme.Mathematics.Curves
{
    /// <summary>
    /// A curve that depends nonlinearly on its parameters, to be fitted by a NonlinearCurveFitter.
    /// </summary>
    public abstract class NonlinearCurve : Curve
    {
        protected NonlinearCurve(int parameterCount) : base(parameterCount)
        {
        }

        /// <summary>
        /// The starting values for a fit to the given data. By default the curve's current parameters.
        /// </summary>
        public virtual Vector GetInitialFitParameters(Vector<double> xValues, Vector<double> yValues) => Vector.Create(Parameters.ToArray());
    }
}
