/*
 * Turns a user-typed equation into a fittable curve. The coefficient count from
 * UserDefinedEquation sizes the parameter vector, and a CompiledEquationExpression evaluates the
 * equation. Parameters start at 1, at values the caller gives, or at estimates computed from the
 * data. Estimates also carry optional lower and upper bounds per coefficient, which the outer
 * class exposes, and EvaluateWithEstimates lets a caller evaluate the curve from those estimates.
 * Coefficient names come from the compiled expression.
 */
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Estimates;
using NormeRex.CurveFits.Fits.Compiled;
using NormeRex.CurveFits.Utility;
using System;
using System.Collections.Generic;
using Extreme.Mathematics.Curves;

namespace NormeRex.CurveFits.Fits.NonLinear.Curves
{
    public class UserDefinedCompiledCurve : NonLinearCurveBase
    {
        public UserDefinedCompiledCurve(string equation, bool invariantExpressions) : base(
            new UserDefinedCurveFunction(equation, invariantExpressions))
        {
        }

        public UserDefinedCompiledCurve(string equation, double[] coefficients, bool invariantExpressions) : base(
            new UserDefinedCurveFunction(equation, coefficients,
                invariantExpressions))
        {
        }

        public UserDefinedCompiledCurve(UserDefinedExpression userDefinedExpression, CurveFitData data,
            bool invariantExpressions) : base(
            new UserDefinedCurveFunction(userDefinedExpression, data,
                invariantExpressions))
        {
        }

        /// <summary>
        /// The cast holds because all three constructors hand the base a UserDefinedCurveFunction.
        /// </summary>
        private UserDefinedCurveFunction MyCurve =>
            (UserDefinedCurveFunction)Curve;

        public override Coefficient[] Coefficients => UserDefinedCoefficients();

        public override bool IsCoefficientsSortable => true;

        /// <summary>
        /// Creates one Coefficient per compiled name, in parameter order, with the name repeated in
        /// the description.
        /// </summary>
        private Coefficient[] UserDefinedCoefficients()
        {
            var arr = new Coefficient[(MyCurve.CoefficientNames.Length)];
            for (int i = 0; i < MyCurve.CoefficientNames.Length; i++)
            {
                var name = MyCurve.CoefficientNames[i];
                arr[i] = new Coefficient(name, $"User Defined Coefficient [{MyCurve.CoefficientNames[i]}]");
            }

            return arr;
        }

        /// <summary>
        /// Both arrays stay null unless the estimate-based constructor ran.
        /// </summary>
        public double[] CoefficientUpperBounds => MyCurve.UpperBounds;
        public double[] CoefficientLowerBounds => MyCurve.LowerBounds;

        public PredictResult CalculateYFromEstimates(double x)
        {
            return MyCurve.EvaluateWithEstimates(x);
        }

        private class UserDefinedCurveFunction : NonlinearCurve
        {
            private double[] _upperBounds;
            private double[] _lowerBounds;
            private double[] _estimates;
            private readonly CompiledEquationExpression _expression;

            /// <summary>
            /// Every coefficient starts at 1, so the parameters have a defined starting point when
            /// no values are supplied.
            /// </summary>
            public UserDefinedCurveFunction(string equation, bool invariantExpressions) : base(
                UserDefinedEquation.CountCoefficients(equation))
            {
                _expression = new CompiledEquationExpression(equation, invariantExpressions, true);
                for (int i = 0; i < ParameterCount; i++)
                {
                    Parameters[i] = 1;
                }
            }

            public UserDefinedCurveFunction(string equation, double[] coefficients,
                bool invariantExpressions) : this(equation, invariantExpressions)
            {
                // The array maps by position onto the parameters, so its length must match the
                // counted coefficients exactly; a mismatch throws before any value is written.
                if (coefficients.Length != ParameterCount)
                {
                    throw new NonLinearFitException("The number of equation coefficients must be equal to the number of input coefficients values.");
                }

                for (int i = 0; i < ParameterCount; i++)
                {
                    Parameters[i] = coefficients[i];
                }
            }

            public UserDefinedCurveFunction(UserDefinedExpression userDefinedExpression, CurveFitData data,
                bool invariantExpressions) : this(userDefinedExpression.Expression, invariantExpressions)
            {
                SetCoefficientsAccordingToEstimates(userDefinedExpression.Estimates, data, invariantExpressions);
            }

            public int ParameterCount => Parameters.Count;
            public string[] CoefficientNames => _expression.Coefficients;
            public double[] UpperBounds => _upperBounds;
            public double[] LowerBounds => _lowerBounds;

            private void SetCoefficientsAccordingToEstimates(List<UserDefinedExpression.Estimate> estimates,
                CurveFitData data, bool invariantExpressions)
            {
                // The compiled names and the counted coefficients must agree, because names are
                // mapped to parameter indexes below.
                if (_expression.Coefficients.Length != ParameterCount)
                {
                    throw new NonLinearFitException();
                }

                // Fresh arrays start at zero, so a coefficient without an estimate keeps parameter
                // 1 but has 0 as its estimate and as both of its bounds.
                _estimates = new double[ParameterCount];
                _lowerBounds = new double[ParameterCount];
                _upperBounds = new double[ParameterCount];

                foreach (var estimate in estimates)
                {
                    var estimatedValue = EstimateExpression.Evaluate(estimate.Expression, data,
                        invariantExpressions);

                    // Estimates are matched by name, not by order; an unknown name throws, and a
                    // repeated name overwrites the earlier values.
                    var parameterIndex = _expression.ParameterIndexFromCoefficientName(estimate.Name);
                    if (parameterIndex == -1)
                    {
                        throw new NonLinearFitException($"Cannot find coefficient with name: {estimate.Name}");
                    }

                    Parameters[parameterIndex] = estimatedValue;
                    _estimates[parameterIndex] = estimatedValue;
                    _lowerBounds[parameterIndex] = ParseCoefficientBounds(estimate.Min, double.NegativeInfinity);
                    _upperBounds[parameterIndex] = ParseCoefficientBounds(estimate.Max, double.PositiveInfinity);
                }
            }

            /// <summary>
            /// A missing bound means unbounded on that side. Example: Min "0" and Max null give the
            /// range 0 to +∞. double.Parse uses the current culture and throws on text it cannot
            /// read.
            /// </summary>
            private double ParseCoefficientBounds(string value, double defaultValue)
            {
                return value != null ? double.Parse(value) : defaultValue;
            }

            public override double ValueAt(double x)
            {
                return _expression.Evaluate(Parameters, x);
            }

            /// <summary>
            /// Evaluates with the data-derived estimates rather than the current parameters, and
            /// turns any exception into a failed result that carries the exception's message.
            /// </summary>
            public PredictResult EvaluateWithEstimates(double x)
            {
                try
                {
                    return PredictResult.CreateSuccess(_expression.Evaluate(_estimates, x));
                }
                catch (Exception ex)
                {
                    return PredictResult.CreateFail(ex.Message);
                }
            }
        }
    }
}
