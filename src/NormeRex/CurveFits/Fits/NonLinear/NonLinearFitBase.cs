/*
 * Fits a nonlinear curve to the transformed data by weighted least squares, then fits the same
 * curve a second time as a regression model to get per-coefficient statistics and goodness
 * measures. FitToTransformedData builds a NonlinearCurveFitter from the data, the weights and the
 * curve's own initial guess, and runs it. If the iteration limit was not hit, it builds a
 * NonlinearRegressionModel from the same initial guess, optimizer settings and weights.
 * Coefficient bounds live in two dictionaries keyed by coefficient name and are turned into bound
 * vectors each time optimizer settings are applied. Predictions go through the curve, falling back
 * to solving and bisection when the curve has no inverse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Extreme.DataAnalysis;
using Extreme.Mathematics;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.LinearAlgebra;
using Extreme.Mathematics.Optimization;
using Extreme.Statistics;
using CurveFitSupport;
using C = NormeRex.CurveFits.Data.GoodnessMeasureType;
using G = NormeRex.CurveFits.Data.GoodnessMeasures;
using O = NormeRex.CurveFits.Data.GoodnessMeasure;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits.NonLinear.Curves;

namespace NormeRex.CurveFits.Fits.NonLinear
{
    public abstract class NonLinearFitBase : CurveFitBase
    {
        #region Properties

        /// <summary>
        /// When a derived fit returns false, every fitted parameter gets ConfidenceInterval.Empty()
        /// instead of an interval at ParameterConfidenceInterval.
        /// </summary>
        protected abstract bool IsParameterConfidenceIntervalSupported { get; }

        /// <summary>
        /// Holds one entry per curve coefficient, keyed by name; negative infinity means no lower
        /// bound. Values are read in enumeration order to build the positional bound vector.
        /// </summary>
        private Dictionary<string, double> CoeffBoundsLower { get; set; }
        /// <summary>
        /// Holds one entry per curve coefficient, keyed by name; positive infinity means no upper
        /// bound.
        /// </summary>
        private Dictionary<string, double> CoeffBoundsUpper { get; set; }
        /// <summary>
        /// Set by any bound setter and cleared only by ClearCoefficientConstraints; while false,
        /// bound vectors are not rebuilt.
        /// </summary>
        private bool AnyConstrainedCoeffs { get; set; }
        protected DenseVector<double> LowerBoundsVector { get; set; }
        protected DenseVector<double> UpperBoundsVector { get; set; }
        protected bool AnyMinBounds { get; set; }
        protected bool AnyMaxBounds { get; set; }
        public INonLinearCurve NonlinearCurve { get; }
        /// <summary>
        /// Zero leaves the optimizer's own limit in place and also skips the iteration-limit
        /// failure check in Fit.
        /// </summary>
        public int OptimizerMaxIterations { get; set; }
        /// <summary>
        /// Fraction in the range 0 to 1 passed to each parameter's interval calculation; it stays 0
        /// until SetParameterConfidenceInterval is called.
        /// </summary>
        public double ParameterConfidenceInterval { get; private set; }

        /// <summary>
        /// Needs at least one point per coefficient, so a three-coefficient curve needs three
        /// points.
        /// </summary>
        public override int MinPointsToFit => NonlinearCurve.Coefficients.Length;

        #endregion

        #region Constructor

        protected NonLinearFitBase(CurveFitData data, INonLinearCurve nonlinearCurve, Weights weights = null)
            : base(data, weights)
        {
            NonlinearCurve = nonlinearCurve;
            // This must follow the assignment above, because it reads the coefficient names from
            // NonlinearCurve.
            ClearCoefficientConstraints();
        }

        #endregion

        #region Public Methods

        public override PredictResult CalculateXTransformed(double y)
        {
            // Curves without an analytic inverse are inverted numerically.
            if (!NonlinearCurve.IsInvertedFunctionImplemented) return CalcXByBisection(y);
            return NonlinearCurve.CalcX(y);
        }

        public override PredictResult CalculateYTransformed(double x)
        {
            return NonlinearCurve.CalcY(x);
        }

        /// <summary>
        /// Resets every coefficient to unbounded on both sides.
        /// </summary>
        public void ClearCoeffConstraints()
        {
            ClearCoefficientConstraints();
        }

        public void SetCoeffConstraintUpperBound(string coefficient, double value)
        {
            SetCoefficientConstraintValue(CoeffBoundsUpper, coefficient, value);
        }

        public void SetCoeffConstraintLowerBound(string coefficient, double value)
        {
            SetCoefficientConstraintValue(CoeffBoundsLower, coefficient, value);
        }

        public void SetCoeffConstraintFixed(string coefficient, double value)
        {
            // A fixed value is an upper and a lower bound that are equal. An unknown name throws
            // on the first call, before either dictionary changes.
            SetCoeffConstraintUpperBound(coefficient, value);
            SetCoeffConstraintLowerBound(coefficient, value);
        }

        public override void SetParameterConfidenceInterval(double confidenceInterval)
        {
            // Both ends are inclusive, so 0 and 1 are accepted.
            if (confidenceInterval < 0 || confidenceInterval > 1)
                throw new ArgumentOutOfRangeException(nameof(ParameterConfidenceInterval), "The parameter confidence interval cannot be less than zero or greater than 1.");
            ParameterConfidenceInterval = confidenceInterval;
        }

        #endregion

        #region Non-Public Methods

        protected override FitResult FitToTransformedData()
        {
            // This is outside the try, so exceptions raised while building the fitter are not
            // turned into failed results.
            var fitter = PrepareFitter();
            
            try
            {
                return Fit(fitter);
            }
            catch (NonLinearFitException e)
            {
                return FitResult.CreateFail(this, e.Message);
            }
            catch (InsufficientDataException)
            {
                // For example, a three-coefficient curve with two distinct X values fails here
                // with the count 3 in the message.
                return FitResult.CreateFail(this,
                    $"The number of unique data points must be greater than or" +
                    $" equal to the number of coefficients ({MinPointsToFit}){GetDefinedPointsDescription()}.");
            }
            catch (ArgumentOutOfRangeException)
            {
                return FitResult.CreateFail(this, "Out of range error.");
            }
        }
        /// <summary>
        /// A slower but more reliable way to invert an inverted function
        /// </summary>
        private PredictResult CalcXByBisection(double y)
        {
            // Uses the mean of the transformed X values as the starting point for the curve's
            // solver.
            var xAverage = CurveFitUtilities.AverageX(DataTransformed);
            var x = NonlinearCurve.Solve(y, xAverage);
            var yResult = CalculateY(x);
            if (yResult.Success)
            {
                // The solver's answer is kept only if it reproduces y. Otherwise bisection
                // searches the observed X range, for example from 1 to 10 when the data span that.
                // If the solver's X cannot be evaluated, there is no bisection.
                if (FloatingPointComparison.AreApproximatelyEqual(yResult.Result, y))
                    return PredictResult.CreateSuccess(x);
                var min = DataTransformed.X.Min();
                var max = DataTransformed.X.Max();
                if (BisectionCurveFitBase.Bisect(CalculateY, min, max, y, out x))
                {
                    return PredictResult.CreateSuccess(x);
                }
            }
            return PredictResult.CreateFail("X value not found");
        }

        private void ClearCoefficientConstraints()
        {
            // Building new dictionaries makes every coefficient present with infinite bounds,
            // which SetCoefficientConstraintValue relies on to reject unknown names.
            CoeffBoundsLower = new Dictionary<string, double>();
            CoeffBoundsUpper = new Dictionary<string, double>();

            var coefficients = NonlinearCurve.Coefficients;
            for (int i = 0; i < coefficients.Length; i++)
            {
                var coefficient = coefficients[i];
                CoeffBoundsLower.Add(coefficient.Name, double.NegativeInfinity);
                CoeffBoundsUpper.Add(coefficient.Name, double.PositiveInfinity);
            }
            // The bound vectors are left as they were, but they are not applied while these flags
            // are false.
            AnyConstrainedCoeffs = false;
            AnyMinBounds = false;
            AnyMaxBounds = false;
        }

        private FitResult Fit(NonlinearCurveFitter f)
        {
            f.Fit();
            // A run that used exactly the whole limit is reported as a failure, even if it
            // converged on its last iteration.
            if (OptimizerMaxIterations != 0 && f.Optimizer.IterationsNeeded == OptimizerMaxIterations)
            {
                return FitResult.CreateFail(this, "Result not found within iterations limit.");
            }
            // The regression model refits from the fitter's initial guess and supplies the
            // parameter values, the intervals and the statistics. The standard deviations come
            // from the fitter.
            var model = CreateRegressionModel(f);
            model.Fit();
            var stdDevs = f.GetStandardDeviations();

            FitParameters = CreateFitParameters(model, stdDevs);
            GoodnessMeasures = CreateGoodnessMeasures(f, model);
            return FitResult.CreateSuccess(this);
        }

        private FitParameters CreateFitParameters(NonlinearRegressionModel model, Vector<double> stdDevs)
        {
            var parameters = new List<FitParameter>();
            // The index i lines up model parameters, standard deviations and curve coefficients,
            // so their orders must match.
            for (int i = 0; i < NonlinearCurve.Coefficients.Length; i++)
            {
                var parameter = model.Parameters[i];
                var confidenceInterval = GetConfidenceInterval(parameter);
                var coeff = NonlinearCurve.Coefficients[i];
                parameters.Add(new FitParameter(coeff.Name, coeff.Description, parameter.Value, stdDevs[i], confidenceInterval));
            }

            if (NonlinearCurve.IsCoefficientsSortable)
            {
                // Sorting happens after each value is paired with its name and description, so the
                // labels travel with the values.
                parameters = parameters.OrderBy(x => x.Parameter).ToList();
            }

            return new FitParameters(parameters);
        }

        private GoodnessMeasures CreateGoodnessMeasures(NonlinearCurveFitter f, NonlinearRegressionModel model)
        {
            try
            {
                return GetGoodnessMeasures(f, model);
            }
            catch (ArgumentOutOfRangeException)
            {
                // ArgumentOutOfRangeException derives from ArgumentException, so it has to be
                // caught first. It yields all-NaN measures, while other argument errors keep only
                // the fitter's standard error.
                return G.NaN;
            }
            catch (ArgumentException)
            {
                // model standardError uses (N - p) so may have N - p == 0
                return new GoodnessMeasures {new O(C.StandardError, f.StandardError) };
            }
        }

        private GoodnessMeasures GetGoodnessMeasures(NonlinearCurveFitter f, NonlinearRegressionModel model)
        {
            // The full set of measures is reported only when the model's standard error agrees
            // with the fitter's.
            if (IsModelValid(f, model))
            {
                var measures = new GoodnessMeasures
                {
                    new O(C.RSquared, model.RSquared),
                    new O(C.AdjustedRSquared, model.AdjustedRSquared),
                    new O(C.PValue, model.PValue),
                    new O(C.StandardError, model.StandardError),
                    new O(C.SumOfSquaredErrors, model.ResidualSumOfSquares),
                    new O(C.FStatistic, model.FStatistic),
                    new O(C.AIC, model.GetAkaikeInformationCriterion()),
                    new O(C.BIC, model.GetBayesianInformationCriterion()),
                    new O(C.DegreesOfFreedom, model.DegreesOfFreedom)
                };
                // AICc is added after the base measures.
                ApplyGoodnessMeasuresAICc(measures);
                return measures;
            }
            return new GoodnessMeasures {new O(C.StandardError, f.StandardError) };
        }

        private static bool IsModelValid(NonlinearCurveFitter f, NonlinearRegressionModel model)
        {
            // the model may be `messed up` rather than null, which we are now detecting
            if (FloatingPointComparison.AreApproximatelyEqual(model.StandardError, f.StandardError)) return true; // do this first as it may cause ArgumentException exception

            return false;
        }

        private NonlinearCurveFitter PrepareFitter()
        {
            // The curve computes the initial guess from the transformed data. The regression model
            // later reuses this same guess.
            var fitter = new NonlinearCurveFitter
            {
                Curve = NonlinearCurve.Curve,
                XValues = DataTransformed.XVector,
                YValues = DataTransformed.YVector,
                WeightVector = Weights.GetWeightVector(DataTransformed),
                InitialGuess = NonlinearCurve.GetInitialFitParameters(DataTransformed.XVector, DataTransformed.YVector)
            };

            // Settings are applied here and again for the regression model, so both optimizers get
            // the same bounds, limit and scaling.
            ApplyOptimizerSettings(fitter.Optimizer);

            return fitter;
        }

        private NonlinearRegressionModel CreateRegressionModel(NonlinearCurveFitter f)
        {
            // This constructor takes Y before X.
            var model = new NonlinearRegressionModel(DataTransformed.YVector, DataTransformed.XVector)
            {
                Curve = NonlinearCurve.Curve,
                InitialGuess = f.InitialGuess
            };

            ApplyOptimizerSettings(model.Optimizer);
            // These are the same weights the fitter used, so both fits minimize the same weighted
            // objective.
            model.Data.Weights.Data = Weights.GetWeightVector(DataTransformed);
            return model;
        }

        private void ApplyOptimizerSettings(LeastSquaresOptimizer optimizer)
        {
            // Auto scaling is turned off on every optimizer configured here.
            LevenbergMarquardtOptimizerCast.Cast(optimizer).AutoScale = false;
            ApplyOptimizerMaxIterations(optimizer);
            // The bound vectors are rebuilt before the flags are read, so bounds set since the
            // last fit take effect.
            ApplyCoefficientConstraints();
            if (AnyMinBounds) optimizer.LowerBounds = LowerBoundsVector;
            if (AnyMaxBounds) optimizer.UpperBounds = UpperBoundsVector;
        }

        private void ApplyOptimizerMaxIterations(LeastSquaresOptimizer optimizer)
        {
            if (OptimizerMaxIterations == 0) return;
            // This runs only for a nonzero limit.
            optimizer.MaxIterations = OptimizerMaxIterations;
        }

        private void ApplyCoefficientConstraints()
        {
            if (!AnyConstrainedCoeffs)
                return;
            CreateMinAndMaxBoundsVectors();
        }

        private void SetCoefficientConstraintValue(Dictionary<string, double> coeffBounds, string coefficient, double value)
        {
            // Only names of curve coefficients are accepted. The value is not checked against the
            // opposite bound.
            if (!coeffBounds.ContainsKey(coefficient))
                throw new ArgumentException($"There is no constrainable coefficient: {coefficient}");
            coeffBounds[coefficient] = value;
            // The flag stays true even if a bound is later set back to infinity;
            // CreateMinAndMaxBoundsVectors then decides each side separately.
            AnyConstrainedCoeffs = true;
        }
        private IEnumerable<double> GetConstrainedValues(Dictionary<string, double> coeffBounds)
        {
            // ApplyCoefficientConstraints calls this only after checking the flag, so the throw is
            // not reached from there.
            if (!AnyConstrainedCoeffs || coeffBounds == null)
                throw new ArgumentException("There are no constrained coefficients");
            return coeffBounds.Select(x => x.Value);
        }

        private void CreateMinAndMaxBoundsVectors()
        {
            // For example, with three coefficients and only a lower bound of 0 on the second, the
            // lower array is [-inf, 0, -inf] and the upper array is all +inf. That gives
            // AnyMinBounds true and AnyMaxBounds false, so only LowerBounds is set.
            var minBoundsArray = GetConstrainedValues(CoeffBoundsLower).ToArray();
            var maxBoundsArray = GetConstrainedValues(CoeffBoundsUpper).ToArray();

            // use vectors - only use arrays to determine whether min/max vector required
            AnyMinBounds = minBoundsArray.Any(x => !double.IsNegativeInfinity(x));
            AnyMaxBounds = maxBoundsArray.Any(x => !double.IsPositiveInfinity(x));
            if (AnyMinBounds)
            {
                LowerBoundsVector = Vector.Create(minBoundsArray);
            }
            if (AnyMaxBounds)
            {
                UpperBoundsVector = Vector.Create(maxBoundsArray);
            }
        }

        private ConfidenceInterval GetConfidenceInterval(Parameter parameter)
        {
            // An unsupported interval returns Empty without touching ParameterConfidenceInterval.
            if (!IsParameterConfidenceIntervalSupported) return ConfidenceInterval.Empty();
            var interval = parameter.GetConfidenceInterval(ParameterConfidenceInterval);
            // Create is given the center, then the upper bound, then the lower bound.
            return ConfidenceInterval.Create(interval.Center, interval.UpperBound, interval.LowerBound);
        }

        #endregion
    }
}
