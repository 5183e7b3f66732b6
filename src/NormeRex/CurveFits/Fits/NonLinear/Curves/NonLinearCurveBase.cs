/*
 * Adapts a library NonlinearCurve to the INonLinearCurve interface used by the fitting code.
 * Subclasses pass their curve function to the constructor and supply coefficient names, while
 * evaluation, solving and initial parameters are forwarded to that wrapped curve.
 */
using Extreme.Mathematics;
using Extreme.Mathematics.LinearAlgebra;
using NormeRex.CurveFits.Data;
using Extreme.Mathematics.Curves;
using System;

namespace NormeRex.CurveFits.Fits.NonLinear.Curves
{
    public abstract class NonLinearCurveBase : INonLinearCurve
    {
        private readonly NonlinearCurve _curve;
        public abstract Coefficient[] Coefficients { get; }

        protected NonLinearCurveBase(NonlinearCurve curve)
        {
            _curve = curve;
        }

        public virtual bool IsCoefficientsSortable => false;
        public virtual bool IsInvertedFunctionImplemented => false;
        public NonlinearCurve Curve => _curve;
        public Vector<double> Parameters => _curve.Parameters;

        public double Solve(double y, double estimateForX)
        {
            return _curve.Solve(y, estimateForX);
        }

        /// <summary>
        /// Only NonLinearFitException is turned into a failed result; any other exception from
        /// ValueAt propagates to the caller.
        /// </summary>
        public virtual PredictResult CalcY(double x)
        {
            try
            {
                return PredictResult.CreateSuccess(_curve.ValueAt(x));
            }
            catch (NonLinearFitException ex)
            {
                return PredictResult.CreateFail($"Cannot calculate Y for {x}");
            }
        }

        /// <summary>
        /// Subclasses that override this also return true from IsInvertedFunctionImplemented, as
        /// the Michaelis–Menten and power curves do.
        /// </summary>
        public virtual PredictResult CalcX(double y)
        {
            throw new NotImplementedException();
        }

        public Vector<double> GetInitialFitParameters(DenseVector<double> xValues, DenseVector<double> yValues)
        {
            return _curve.GetInitialFitParameters(xValues, yValues);
        }
    }
}
