/*
 * Wraps an equation typed by the user as a nonlinear curve whose coefficients are the names used
 * in the equation text. EquationCurve counts and sorts those names and starts every parameter at
 * 1.0, or at supplied values or evaluated estimates. To evaluate, it loads each coefficient value
 * and x into a fresh Syncfusion calculation engine as decimal strings and parses the prepared
 * equation. ValueAt uses the current Parameters, while PredictY uses the initial estimates. Those
 * estimates and the bounds exist only when the curve is built from a UserDefinedExpression with
 * data. UserDefinedCurve exposes the names as Coefficient objects and passes the bounds through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Extreme.Mathematics.Curves;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Estimates;
using NormeRex.CurveFits.Utility;
using Syncfusion.Calculate;

namespace NormeRex.CurveFits.Fits.NonLinear.Curves
{
    public class UserDefinedCurve : NonLinearCurveBase
    {
        private class EquationCurve : NonlinearCurve
        {
            /// <summary>
            /// The base curve is sized from the coefficient count found in the text, so Parameters
            /// has one slot per coefficient.
            /// </summary>
            public EquationCurve(string equation) : base(UserDefinedEquation.CountCoefficients(equation))
            {
                NumCoeffs = Parameters.Count;

                // set the equation to be evaluated
                Equation = UserDefinedEquation.PrepareEquation(equation, true);
                // Names are kept sorted, and Parameters[i] always belongs to Coefficients[i]. If
                // this list disagrees with the counted total, construction throws.
                Coefficients = UserDefinedEquation.Coefficients(equation, true, false, true).OrderBy(c => c).ToArray();

                if (Coefficients.Length != NumCoeffs)
                    throw new NonLinearFitException();

                for (var i = 0; i < NumCoeffs; i++)
                {
                    Parameters[i] = 1.0;//default
                }
            }

            /// <summary>
            /// Values are matched to the sorted names, not to the order in which they appear. For
            /// example, "b*x+a" with {2, 3} gives a = 2 and b = 3.
            /// </summary>
            public EquationCurve(string equation, double[] coefficients) : this(equation)
            {
                if (coefficients.Length != NumCoeffs)
                    throw new NonLinearFitException(
                        "The number of equation coefficients must be equal to the number of input coefficients values.");

                for (var i = 0; i < NumCoeffs; i++)
                {
                    Parameters[i] = coefficients[i];
                }
            }

            public EquationCurve(UserDefinedExpression userDefinedExpression, CurveFitData curveFitData)
                : this(userDefinedExpression.Expression)
            {
                // Only this constructor fills InitialEstimates and the bounds; after the other two
                // they stay null, and PredictY then returns a failed result.
                InitializeFromEstimates(userDefinedExpression.Estimates, curveFitData);
            }

            private string Equation { get; }

            private string ParametersAsCommaSeparatedString
            {
                get
                {
                    return string.Join(", ", ParametersAsString());
                }
            }

            private double[] InitialEstimates { get; set; }
            public string[] Coefficients { get; }
            public int NumCoeffs { get; }
            public double[] CoefficientUpperBounds { get; private set; }
            public double[] CoefficientLowerBounds { get; private set; }

            #region Public Methods

            public PredictResult PredictY(double x)
            {
                if (InitialEstimates == null)
                {
                    return PredictResult.CreateFail("No starting estimates are available for this equation.");
                }
                using (var compute = new CalcQuickBase())
                {
                    // The argument separator follows the current culture's list separator, so
                    // function arguments in the equation parse as that culture writes them. The
                    // setting is reapplied on every evaluation.
                    CalcEngine.ParseArgumentSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator[0];
                    for (var i = 0; i < NumCoeffs; i++)
                    {
                        // The engine takes its inputs as text, so each estimate is written out as
                        // a decimal string under its coefficient name.
                        var strChange = UserDefinedEquation.DoubleAsDecimalString(InitialEstimates[i]);
                        compute[Coefficients[i]] = strChange;
                    }

                    compute["x"] = UserDefinedEquation.DoubleAsDecimalString(x);
                    try
                    {
                        return PredictResult.CreateSuccess(ComputeYFromEstimate(x, compute));
                    }
                    catch (Exception ex)
                    {
                        return PredictResult.CreateFail(ex.Message);
                    }
                }
            }



            /// <summary>
            /// Evaluation uses the current Parameters, and any NonLinearFitException from
            /// ComputeYFromEstimate reaches the caller rather than being wrapped in a result.
            /// </summary>
            public override double ValueAt(double x)
            {
                using (var compute = new CalcQuickBase())
                {
                    CalcEngine.ParseArgumentSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator[0];
                    for (var i = 0; i < NumCoeffs; i++)
                    {
                        compute[Coefficients[i]] = UserDefinedEquation.DoubleAsDecimalString(Parameters[i]);
                    }

                    compute["x"] = UserDefinedEquation.DoubleAsDecimalString(x);

                    return ComputeYFromEstimate(x, compute);
                }
            }
            #endregion Public Methods

            #region Private Methods

            private void InitializeFromEstimates(List<UserDefinedExpression.Estimate> estimates, CurveFitData data)
            {
                // A coefficient with no matching estimate keeps 0 as its initial estimate and as
                // both bounds, while its parameter stays at 1.0.
                InitialEstimates = new double[NumCoeffs];
                CoefficientLowerBounds = new double[NumCoeffs];
                CoefficientUpperBounds = new double[NumCoeffs];
                foreach (var estimate in estimates) //estimate Coefficients
                {
                    // Each estimate's expression is evaluated against the curve data, and the
                    // value becomes both the starting parameter and the initial estimate.
                    var val = EstimateExpression.Evaluate(estimate.Expression, data, true);
                    var idx = FindCoefficientIndex(estimate.Name);

                    if (idx == -1)
                        throw new NonLinearFitException("Cannot find coefficient with name: " + estimate.Name);

                    Parameters[idx] = val;
                    InitialEstimates[idx] = val;
                    // A missing min or max becomes an infinite bound. Text that is present goes
                    // through double.Parse with the current culture and throws if it is not a
                    // number.
                    CoefficientLowerBounds[idx] = NullAsInfinity(estimate.Min, double.NegativeInfinity);
                    CoefficientUpperBounds[idx] = NullAsInfinity(estimate.Max, double.PositiveInfinity);
                }
            }

            private double NullAsInfinity(string value, double infinity)
            {
                return null != value ? double.Parse(value) : infinity;
            }


            private int FindCoefficientIndex(string name)
            {
                // The match is exact and case-sensitive, and -1 means the name is not a
                // coefficient.
                return Array.FindIndex(Coefficients, c => c == name);
            }

            private double ComputeYFromEstimate(double x, CalcQuickBase compute)
            {
                try
                {
                    string eval = compute.ParseAndCompute(Equation);

                    if (!UserDefinedEquation.IsErrorValue(eval))
                        throw new NonLinearFitException(
                            string.Format(
                                "Cannot evaluate expression {0} for x = {1} with coeffs {2}. Please improve starting estimates to avoid division by zero or other invalid mathematical operations.",
                                Equation, x, ParametersAsCommaSeparatedString));

                    double result;
                    // Engine output is parsed with the current culture. Text that does not parse
                    // raises an exception that includes the engine's own output.
                    if (double.TryParse(eval, out result))
                    {
                        return result;
                    }

                    throw new NonLinearFitException(
                        $"Cannot evaluate expression {Equation} for x = {x} with coeffs {ParametersAsCommaSeparatedString}. " +
                        $"Error Message: {eval}.  Please improve starting estimates to avoid division by zero or other invalid mathematical operations.");
                }
                catch (ArgumentException e)
                {
                    var s = e.Message;
                    throw;
                }
            }

            private IEnumerable<string> ParametersAsString()
            {
                for (var i = 0; i < NumCoeffs; i++)
                {
                    // Produces name:value pairs of the current Parameters for the error messages.
                    yield return $"{Coefficients[i]}:{Parameters[i]}";
                }
            }

            #endregion Private Methods

        }

        /// <summary>
        /// All coefficients start at 1.0, and there are no estimates or bounds.
        /// </summary>
        public UserDefinedCurve(string equation) : base(new EquationCurve(equation))
        {
        }
        public UserDefinedCurve(string equation, double[] coefficients) : base(new EquationCurve(equation, coefficients))
        {
        }

        /// <summary>
        /// This is the only constructor that gives PredictY and the bounds something to work with.
        /// </summary>
        public UserDefinedCurve(UserDefinedExpression userDefinedExpression, CurveFitData curveFitData) : base(new EquationCurve(userDefinedExpression, curveFitData))
        {
        }

        private EquationCurve CurveImpl => (EquationCurve)Curve;


        /// <summary>
        /// The Coefficient array is rebuilt on every read.
        /// </summary>
        public override Coefficient[] Coefficients => CalculateCoefficients();

        public override bool IsCoefficientsSortable => true;

        /// <summary>
        /// Both bounds are null unless the curve was built from an expression with data.
        /// </summary>
        public double[] CoefficientUpperBounds => CurveImpl.CoefficientUpperBounds;
        public double[] CoefficientLowerBounds => CurveImpl.CoefficientLowerBounds;

        private Coefficient[] CalculateCoefficients()
        {
            var coeffs = new Coefficient[CurveImpl.Coefficients.Length];
            for (int i = 0; i < CurveImpl.Coefficients.Length; i++)
            {
                var item = CurveImpl.Coefficients[i];
                 // The coefficient name doubles as the identifier and inside the display label.
                 coeffs[i] = new Coefficient(item, (($"User Defined Coefficient [{CurveImpl.Coefficients[i]}]")));
            }

            return coeffs;
        }

        /// <summary>
        /// Evaluates at the initial estimates rather than the fitted parameters, and returns a
        /// failed result when there are no estimates.
        /// </summary>
        public PredictResult CalculateYFromEstimates(double x)
        {
            return CurveImpl.PredictY(x);
        }

    }
}
