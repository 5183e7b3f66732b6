/*
 * Wraps a nonlinear fit whose curve is a UserDefinedCompiledCurve built from an equation string or
 * a UserDefinedExpression, with an optional analytic inverse. Fitting itself is left to
 * NonLinearFitBase, and the expression-based constructor also copies the curve's coefficient
 * bounds into the base bound vectors. CalculateXTransformed uses the inverse equation when one is
 * set, compiling it on first use and feeding it the fitted parameters reordered by coefficient
 * name. Otherwise it defers to the base implementation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CurveFitSupport;
using Extreme.Mathematics;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits.NonLinear;
using NormeRex.CurveFits.Fits.NonLinear.Curves;

namespace NormeRex.CurveFits.Fits.Compiled
{
    public class UserDefinedCompiled : NonLinearFitBase
    {
        public UserDefinedCompiled(CurveFitData data, string equation, bool isInvariantExpressions,
            Weights weights = null, string equationInverse = null) : base(data, new UserDefinedCompiledCurve(equation, isInvariantExpressions), weights)
        {
            InvariantExpressions = isInvariantExpressions;
            // Null alone means there is no inverse. CalculateXTransformed tests with
            // IsNullOrEmpty, so an empty string would otherwise quietly fall back to the base
            // method.
            if (equationInverse == "")
            {
                throw new ArgumentException("Inverse equation cannot be an empty string, use null if it not specified.");
            }

            _equation = equation;
            EquationInverse = equationInverse;
        }

        public UserDefinedCompiled(CurveFitData data, UserDefinedExpression userDefinedExpression, bool invariantExpressions, Weights weights = null, string equationInverse = null)
            : base(data, new UserDefinedCompiledCurve(userDefinedExpression, data, invariantExpressions), weights)
        {
            InvariantExpressions = invariantExpressions;
            if (equationInverse == "")
            {
                throw new ArgumentException("Inverse equation cannot be an empty string, use null if it not specified.");
            }

            _equation = userDefinedExpression.Expression;

            _userDefinedExpression = userDefinedExpression;
            EquationInverse = equationInverse;
            // Bounds are applied only in this constructor, and the string-equation constructor
            // leaves the base bounds as they are.
            var curve = (UserDefinedCompiledCurve)NonlinearCurve;
            SetParameterBounds(curve.CoefficientLowerBounds, curve.CoefficientUpperBounds);
        }

        protected override bool IsParameterConfidenceIntervalSupported => false;

        private string _equationInverse;

        public string EquationInverse
        {
            get => _equationInverse;
            set => _equationInverse = value;

        }

        private bool _invariantExpressions;

        public bool InvariantExpressions
        {
            get => _invariantExpressions;
            set => _invariantExpressions = value;
        }

        private readonly UserDefinedExpression _userDefinedExpression;

        public UserDefinedExpression UserDefinedExpression => _userDefinedExpression;


        private readonly string _equation;

        public string Equation => _equation;

        /// <summary>
        /// Cached compiled inverse. AnalyticInverse creates it when it is null, and the public
        /// setter lets a caller supply it or clear it to force a recompile.
        /// </summary>
        private CompiledEquationExpression _inverseCompiledEquationExpression;

        public CompiledEquationExpression InverseCompiledEquationExpression
        {
            get => _inverseCompiledEquationExpression;
            set => _inverseCompiledEquationExpression = value;
        }

        private void SetParameterBounds(double[] lb, double[] ub)
        {
            // An infinite entry means unbounded, so a vector is created only when some coefficient
            // has a finite limit. For example, lb {-∞, 0} sets AnyMinBounds and LowerBoundsVector,
            // while ub {+∞, +∞} leaves UpperBoundsVector unset.
            AnyMinBounds = lb.Any(x => !double.IsNegativeInfinity(x));
            AnyMaxBounds = ub.Any(x => !double.IsPositiveInfinity(x));
            if (AnyMaxBounds)
            {
                UpperBoundsVector = Vector.Create(ub);
            }

            if (AnyMinBounds)
            {
                LowerBoundsVector = Vector.Create(lb);
            }
        }

        public PredictResult CalculateYFromEstimates(double x)
        {
            var curve = (UserDefinedCompiledCurve)NonlinearCurve;
            return curve.CalculateYFromEstimates(x);
        }

        public override PredictResult CalculateXTransformed(double y)
        {

            if (!string.IsNullOrEmpty(EquationInverse))
            {
                return AnalyticInverse(y);
            }

            return base.CalculateXTransformed(y);
        }


        /// <summary>
        /// Returns the curve parameters in the order of the inverse equation coefficients
        /// </summary>
        private IEnumerable<double> InverseParameters()
        {
            var curve = (UserDefinedCompiledCurve)NonlinearCurve;
            var source = curve;


            var coefficients = InverseCompiledEquationExpression.Coefficients;
            // Each inverse coefficient name is matched against the curve's coefficients, so the
            // output follows the inverse's order. For example, inverse {b, a} over curve {a, b}
            // yields Parameters[1], then Parameters[0].
            for (int i = 0; i < coefficients.Length; i++)
            {
                var indexOf = SequenceExtensions.FindIndex(source.Coefficients, x => x.Name == coefficients[i]);
                var pm2 = source.Parameters[indexOf];
                yield return pm2;
            }
        }

        private PredictResult AnalyticInverse(double yi)
        {
            // Because it is compiled once and then reused, a later change to EquationInverse has
            // no effect until this cache is cleared.
            if (InverseCompiledEquationExpression == null)
            {
                InverseCompiledEquationExpression = new CompiledEquationExpression(EquationInverse, _invariantExpressions, false);
            }

            try
            {
                // Parameter lookup and evaluation both run inside the try, so any exception from
                // either becomes a failed result carrying its message.
                var parameters = InverseParameters().ToArray();
                return PredictResult.CreateSuccess(InverseCompiledEquationExpression.Evaluate(parameters, yi));
            }
            catch (Exception e)
            {
                return PredictResult.CreateFail(e.Message);
            }
        }
    }
}
