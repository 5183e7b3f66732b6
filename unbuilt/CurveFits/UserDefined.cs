/*
 * Fits an equation typed by the user. A Syncfusion CalcQuickBase calculator evaluates the equation
 * text at each x, with every coefficient and x set as variables, so the NonLinear base class can
 * fit it like any other curve. Coefficient names and count come from UserDefinedEquation. When a
 * UserDefinedExpression is given, its estimates supply starting values, a separate copy of those
 * values for evaluation, and optional lower and upper bounds. The iteration limit is fixed at 250,
 * so the base class reports a fit that reaches it as failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Calculate;
using CurveFits.Data;
using CurveFits.Utility;
using Extreme.Mathematics;
using Extreme.Mathematics.Curves;

namespace CurveFits
{
    public class UserDefined : NonLinear
    {
        /// <summary>
        /// Built from text alone, every coefficient starts at 1.0, no bounds are set and no
        /// starting estimates are kept, so CalculateYFromEstimates reports failure.
        /// </summary>
        public UserDefined(CurveFitData data, string equation)
            : base(data, new CurveCalculator(equation, data))
        {
            Equation = equation;
            SetupOptimizerMaxIterations();
        }

        public UserDefined(CurveFitData data, UserDefinedExpression userDefinedExpression)
            : base(data, new CurveCalculator(userDefinedExpression, data))
        {
            Equation = userDefinedExpression.Expression;
            UserDefinedExpression = userDefinedExpression;
            SetupOptimizerMaxIterations();
            // Bounds can be set after the base constructor because they are only read when
            // FitToTransformedData runs.
            SetupBounds(userDefinedExpression.Estimates);
        }

        void SetupBounds(List<UserDefinedExpression.Estimate> estimates)
        {
            // Both queries follow the order of the estimates list, so each bounds vector has one
            // entry per estimate in that order. Example: minimums "0", null, "5" give lower bounds
            // [0, −∞, 5].
            var minimums = from x in estimates select x.Min;
            var maximums = from x in estimates select x.Max;

            // A single non-null limit turns on that side's bounds. Missing entries then become
            // infinities.
            _anyMinBounds = minimums.FirstOrDefault(m => m != null) != null;
            _anyMaxBounds = maximums.FirstOrDefault(m => m != null) != null;

            if (_anyMaxBounds)
            {
                var maxBounds = maximums.Select(x => ConvertLimitToBound(x, double.PositiveInfinity)).ToArray();
                _upperBoundsVector = Vector.Create(maxBounds);
            }
            if (_anyMinBounds)
            {
                var minBounds = minimums.Select(x => ConvertLimitToBound(x, double.NegativeInfinity)).ToArray();
                _lowerBoundsVector = Vector.Create(minBounds);
            }
        }

        double ConvertLimitToBound(string s, double @default)
        {
            if (s == null)
            {
                return @default;
            }
            // Non-null limits are parsed with double.Parse under the current culture and throw on
            // text that is not a number.
            return double.Parse(s);
        }

        void SetupOptimizerMaxIterations()
        {
            OptimizerMaxIterations = 250;
        }

        public UserDefinedExpression UserDefinedExpression { get; private set; }

        public string Equation { get; private set; }

        public override void StoreFitParameters(NonlinearCurve curve, Extreme.Mathematics.LinearAlgebra.DenseVector parameterStandardDeviations)
        {
            var udCurve = curve as UserDefined.CurveCalculator;
            var fitParameters = new List<FitParameter>();
            // Parameters are labelled in coefficient order. The coefficient name serves as the
            // parameter name and also appears in the description.
            for (int i = 0; i < udCurve.NumCoeffs; i++)
            {
                fitParameters.Add(new FitParameter(udCurve.Coefficients[i], string.Format("User Defined Coefficient [{0}]", udCurve.Coefficients[i]), udCurve.Parameters[i],
                                          parameterStandardDeviations[i]));
            }
            FitParameters = new FitParameters(fitParameters);
        }

        /// <summary>
        /// Evaluates the equation at x using the starting estimates instead of fitted values, so a
        /// caller can check the estimates before fitting.
        /// </summary>
        public PredictResult CalculateYFromEstimates(double x)
        {
            var udc = (CurveCalculator)NonlinearCurve;
            return udc.CalculateYFromEstimates(x);
        }

        class CurveCalculator : NonlinearCurve
        {
            readonly string _equation;
            double[] _initialEstimates;
            public string[] Coefficients { get; private set; }

            public int NumCoeffs { get; private set; }

            public CurveCalculator(string equation, CurveFitData data)
                : base(UserDefinedEquation.CountCoefficients(equation))
            {
                // equation that is prepared so we can use syncfusion expression calculator to evaluate the expression, without causing errors due to 
                // using unrecognised operators
                _equation = UserDefinedEquation.PrepareEquation(equation);
                // The parameter count was set by the base constructor from CountCoefficients. It
                // must match the number of names read below, or InvalidProgramException is thrown.
                NumCoeffs = Parameters.Count;
                // Names are read from the original equation text, while evaluation uses the
                // prepared text.
                Coefficients = UserDefinedEquation.Coefficients(equation, false, true).ToArray();
                // sanity check
                if (Coefficients.Length != NumCoeffs)
                {
                    throw new InvalidProgramException();
                }

                for (int i = 0; i < NumCoeffs; i++)
                {
                    // 1.0 is the start for every coefficient that is not given an estimate.
                    Parameters[i] = 1.0;
                }
            }

            public CurveCalculator(UserDefinedExpression userDefinedExpression, CurveFitData data)
                : this(userDefinedExpression.Expression, data)
            {
                SetStartingValues(userDefinedExpression.Estimates);
            }

            void SetStartingValues(List<UserDefinedExpression.Estimate> estimates)
            {
                //sanity check
                if (Coefficients.Length != NumCoeffs)
                {
                    throw new InvalidProgramException();
                }

                // This array starts zero-filled. A coefficient with no estimate therefore keeps
                // 1.0 in Parameters but 0 here, and CalculateYFromEstimates uses 0 for it. If two
                // estimates name the same coefficient, the later one wins.
                _initialEstimates = new double[NumCoeffs];
                // for each estimate, calculate it's value and set the appropriate parameter with that value
                foreach (var estimate in estimates)
                {
                    var value = EvaluateEstimateExpression(estimate.Expression);
                    var parameterIndex = ParameterIndexFromCoefficientName(estimate.Name);
                    // An estimate that names an unknown coefficient stops construction.
                    if (parameterIndex == -1)
                    {
                        throw new InvalidProgramException(string.Format("Cannot find coefficient with name: {0}", estimate.Name));
                    }
                    Parameters[parameterIndex] = value;
                    _initialEstimates[parameterIndex] = value;
                }
            }

            int ParameterIndexFromCoefficientName(string name)
            {
                return Array.FindIndex(Coefficients, x => x == name);
            }

            double EvaluateEstimateExpression(string expression)
            {
                // The estimate is computed as a standalone expression with no coefficients or x
                // set. A result flagged as an error falls back to 1.0.
                using (var calculate = new CalcQuickBase())
                {
                    // evaluate the expression
                    var calcResult = calculate.ParseAndCompute(expression);
                    // result is valid
                    if (IsCalcQuickParseResultValid(calcResult))
                    {
                         return double.Parse(calcResult);
                    }
                    // error encountered during evaluation
                    return 1.0;
                }
            }

            public override double ValueAt(double x)
            {
                // A fresh calculator on each call holds only this call's variables, and values are
                // passed as strings from DoubleAsDecimalString.
                using (var calculate = new CalcQuickBase())
                {
                    // set coefficients
                    for (int i = 0; i < NumCoeffs; i++)
                    {
                        calculate[Coefficients[i]] = UserDefinedEquation.DoubleAsDecimalString(Parameters[i]);
                    }
                    // set x (independent variable)
                    calculate["x"] = UserDefinedEquation.DoubleAsDecimalString(x);
                    return ParseAndCompute(x, calculate);
                }
            }

            double ParseAndCompute(double x, CalcQuickBase calculate)
            {
                try        
                {
                    // calculate the value
                    var computeResult = calculate.ParseAndCompute(_equation);
                    // An error marker means the expression could not be evaluated at these
                    // coefficients. The exception carries the current values, for example "a:1,
                    // b:2", and NonLinear turns it into a failed fit or prediction.
                    if (!IsCalcQuickParseResultValid(computeResult))
                    {
                        throw new NonLinearFitException(string.Format("Cannot evaluate expression {0} for x = {1} with coeffs {2}. Please improve starting estimates to avoid division by zero or other invalid mathematical operations.", _equation, x, ParamCoeffs));
                    }
                    double d;
                    // Text that is not an error marker may still not be a number, and that case
                    // also throws, with the calculator's text included.
                    if (double.TryParse(computeResult, out d))
                    {
                        return d;
                    }
                    throw new NonLinearFitException(string.Format("Cannot evaluate expression {0} for x = {1} with coeffs {2}. Error Message: {3}.  Please improve starting estimates to avoid division by zero or other invalid mathematical operations.", _equation, x, ParamCoeffs, computeResult));
                }
                catch (ArgumentException aex)
                {
                    throw aex;
                }
            }

            public PredictResult CalculateYFromEstimates(double x)
            {
                // Null only when the object was built from equation text without estimates.
                if (_initialEstimates == null)
                {
                    return PredictResult.CreateFail("No starting estimates are available for this equation.");
                }
                using (var calculate = new CalcQuickBase())
                {
                    // set coefficients to their initial estimated values
                    for (int i = 0; i < NumCoeffs; i++)
                    {
                        var s = UserDefinedEquation.DoubleAsDecimalString(_initialEstimates[i]);
                        calculate[Coefficients[i]] = s;
                    }
                    // set x (independent variable)
                    calculate["x"] = UserDefinedEquation.DoubleAsDecimalString(x);

                    try
                    {
                        var computeResult = ParseAndCompute(x, calculate);
                        return PredictResult.CreateSuccess(computeResult);
                    }
                    catch (Exception ex)
                    {
                        // Any evaluation failure, including NonLinearFitException, becomes a
                        // failed result instead of propagating.
                        return PredictResult.CreateFail (ex.Message);
                    }
                }
            }

            static bool IsCalcQuickParseResultValid(string calcResult)
            {
                // Only these three markers count as invalid. Any other text passes here, and the
                // caller then checks whether it is numeric.
                return calcResult != "#VALUE!" && calcResult != "#NUM!" && calcResult != "#NAME?";
            }

            IEnumerable<string> BuildParamCoeffs()
            {
                for (int i = 0; i < NumCoeffs; i++)
                {
                    // Each item pairs a coefficient name with its current value, for example
                    // "b:0.5".
                    yield return string.Format("{0}:{1}", Coefficients[i], Parameters[i]);
                }
            }

            string ParamCoeffs
            {
                get
                {
                    return string.Join(", ", BuildParamCoeffs());
                }
            }
        }
    }
}
