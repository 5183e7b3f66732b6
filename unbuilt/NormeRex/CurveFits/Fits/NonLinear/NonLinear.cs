/*
 * Fits a nonlinear curve to transformed data with a least-squares fitter, then recomputes the same
 * problem as a regression model to get goodness measures, and predicts X or Y from the fitted
 * curve. Before each fit, and again before the regression model, the optional coefficient bounds
 * are rebuilt from per-coefficient dictionaries into lower and upper vectors. Subclasses supply
 * the ordered names of constrainable coefficients and record the fitted parameters through
 * StoreFitParameters. The one curve object is shared by the fitter, the regression model and every
 * later prediction.
 */
using Extreme.Mathematics;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.Optimization;
using Extreme.Statistics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using Extreme.Mathematics.LinearAlgebra;
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits.NonLinear
{
    public abstract class NonLinear : CurveFitBase
    {
        /// <summary>
        /// Curve passed to both the fitter and the regression model, and evaluated or solved by the
        /// prediction methods.
        /// </summary>
        private readonly NonlinearCurve curve ;

        private int optimizermaxiterations = 0;    // 0 means use the default

        // fields needed to deal with constrainable coefficients
        protected DenseVector<double> LowerBoundsVector;
        /// <summary>
        /// Used only when AnyMaxBounds is true; like the lower vector, it holds one entry per
        /// constrainable coefficient in dictionary order.
        /// </summary>
        protected DenseVector<double> UpperBoundsVector;
        /// <summary>
        /// Recomputed by InitializeConstrainableRanges before each use, so a cleared constraint set
        /// stops applying on the next fit.
        /// </summary>
        protected bool AnyMinBounds;
        protected bool AnyMaxBounds;
        /// <summary>
        /// Ordered coefficient names; their positions are the indexes used into the standard
        /// deviation vector, and the constraint dictionaries are filled in this order.
        /// </summary>
        private readonly string[] constrainableCoefficients;
        /// <summary>
        /// Null when the constructor got no coefficient array; otherwise every name starts at
        /// negative infinity, meaning unbounded.
        /// </summary>
        private Dictionary<string, double> constrainableLowerBounds;
        private Dictionary<string, double> constrainableUpperBounds;
        /// <summary>
        /// Set by any successful Set...Bound call and cleared by InitializeConstraints; while
        /// false, no bounds reach the optimizer.
        /// </summary>
        private bool backingDataInitialized;
        
        /// <summary>
        /// Called after a successful fit so the subclass can record its coefficients; the standard
        /// deviations come from the fitter in coefficient order.
        /// </summary>
        public abstract void StoreFitParameters(NonlinearCurve curve, Vector<double> parameterStandardDeviations);

        /// <summary>
        /// Without a coefficient array the constraint dictionaries stay null, so bounds are never
        /// built for this fit.
        /// </summary>
        protected NonLinear(CurveFitData data, NonlinearCurve curve, string[] constrainableOrderedCoefficients = null )
            : base(data)
        {

            this.curve = curve;
            constrainableCoefficients = constrainableOrderedCoefficients;

            if (constrainableCoefficients != null)
            {
                InitializeConstraints();
            }
            
        }

        /// <summary>
        /// Resets every coefficient to the unbounded range [-infinity, +infinity] and marks the
        /// bounds as not set; used both at construction and by ClearCoeffConstraints.
        /// </summary>
        private void InitializeConstraints()
        {
            constrainableLowerBounds = new Dictionary<string, double>();
            constrainableUpperBounds = new Dictionary<string, double>();

            // lower/upper bounds default to the entire feasible range (infinity);

            foreach (var o in constrainableCoefficients)
            {
                constrainableLowerBounds.Add(o, double.NegativeInfinity);
                constrainableUpperBounds.Add(o, double.PositiveInfinity);
            }

            backingDataInitialized = false;
        }

        public NonlinearCurve NonlinearCurve
        {
            get { return curve; }
        }

        private void DebugWriteLine(string s)
        {
            // Format index 2 comes before 1, so the line reads time, display name, then the
            // message.
            MyLog.Logger.Info(String.Format("{0}: {2} {1}", DateTime.Now, s, DisplayName));
        }

        /// <summary>
        /// The guess, iteration limit, bounds and weights must all be set on the fitter before Fit
        /// runs, since each is read by that call.
        /// </summary>
        protected override FitResult FitToTransformedData()
        {
            // turn the data into the vectors needed to fit it
            var xAsVector = DataTransformed.X.AsVector();
            var yAsVector = DataTransformed.Y.AsVector();

            // do the fit
            var fit = new NonlinearCurveFitter
            {
                Curve = curve,
                XValues = xAsVector,
                YValues = yAsVector,
                InitialGuess = GetInitialGuess(xAsVector, yAsVector)
            };

            var optimizer = fit.Optimizer;
            SetOptimizerMaxIterations(optimizer);

            // Rebuilds bounds from the dictionaries; with no Set...Bound calls both flags end up
            // false and neither bound is assigned.
            InitializeConstrainableRanges();

            if (AnyMinBounds)
            {
                fit.LowerBounds = LowerBoundsVector;
            }

            if (AnyMaxBounds)
            {
                fit.UpperBounds = UpperBoundsVector;
            }
            
            if (IsWeightMethodNone == false)
            {
                fit.WeightVector = CreateWeightVector();
            }

            Vector<double> parameterStdDevs;

            // Only these three exception types become a failed result; any other exception leaves
            // this method.
            try
            {
                var coefficients = fit.Fit();
            }
            catch (NonLinearFitException ex)
            {
                return FitResult.CreateFail(this, ex.Message);
            }
            catch (InsufficientDataException)
            {
                return FitResult.CreateFail(this, "The number of data points must be greater than or equal to the number of coefficients.");
            }
            catch (System.ArgumentOutOfRangeException)
            {
                return FitResult.CreateFail(this, "Out of range error.");
            }

            // check iterations
            if (OptimizerMaxIterations != 0)
            {
                if (fit.Optimizer.IterationsNeeded == OptimizerMaxIterations)
                {
                    return FitResult.CreateFail(this, "Result not found within iterations limit.");
                }
            }
            
            // Standard deviations are taken only after the iteration check passes, so a failed
            // result never stores parameters or goodness measures.
            parameterStdDevs = fit.GetStandardDeviations();

            // Validate and Store the parameters
            StoreFitParameters(curve, parameterStdDevs);

            // Statistics
            PerformStatisticalRegression(yAsVector, xAsVector, fit);

            return FitResult.CreateSuccess(this);

        }

        /// <summary>
        /// Shared by the fitter and the regression model so both run under the same iteration
        /// limit; zero leaves the optimizer's own limit in place.
        /// </summary>
        private void SetOptimizerMaxIterations(LeastSquaresOptimizer optimizer)
        {
            if (OptimizerMaxIterations != 0)    // 0 means use the default
            {
                optimizer.MaxIterations = OptimizerMaxIterations;
            }
        }

        /// <summary>
        /// Gets the initial guess.
        /// </summary>
        /// <param name="x">The x values.</param>
        /// <param name="y">The y values.</param>
        /// <returns>The initial guess</returns>
        protected virtual Vector<double> GetInitialGuess(DenseVector<double> x, DenseVector<double> y)
        {
            // Subclasses may override this to give a better starting point than the curve's own
            // estimate.
            return curve.GetInitialFitParameters(x, y);
        }

        private void LogVector(string s, DenseVector<double> v)
        {
            // Builds one line of all elements separated by ", ", including a trailing separator.
            var sb = new StringBuilder();
            sb.Append(string.Format("Vector {0}: ", s));
            foreach (var element in v)
            {
                sb.AppendFormat("{0}, ", element);
            }
            DebugWriteLine(sb.ToString());
        }

        /// <summary>
        /// Solves the problem again with a separate regression model, using the fitter's initial
        /// guess, the same limit, bounds and weights, because the fitter itself does not give
        /// R-squared, p-value or information criteria.
        /// </summary>
        private void PerformStatisticalRegression(DenseVector<double> xValues, DenseVector<double> yValues,
                                                  NonlinearCurveFitter fitter)
        {
            // Create a regression model using the fit validator
            var model = new NonlinearRegressionModel(xValues, yValues)
            {
                Curve = curve,
                InitialGuess = fitter.InitialGuess
            };

            SetOptimizerMaxIterations(model.Optimizer);
            // Called again here so the model gets the same bounds as the fitter, even though the
            // constraint state has not changed in between.
            InitializeConstrainableRanges();

            if (AnyMinBounds)
            {
                model.Optimizer.LowerBounds = LowerBoundsVector;
            }

            if (AnyMaxBounds)
            {
                model.Optimizer.UpperBounds = UpperBoundsVector;
            }

            if (IsWeightMethodNone == false)
            {
                model.Data.Weights.Data = CreateWeightVector();
            }

            try
            {
                model.Compute();
               
                // Note that the residuals of the NonlinearCurveFitter
                // can vary from the residuals of the curve -
                // This seems to only happen when rounding the values of the curve's parameter.
                // Doing so destroys the model's ability to converge.

                if (RegressionResultsValidator(fitter, model))
                {
                    double aicc = model.GetAkaikeInformationCriterion();

                    GoodnessMeasures = new GoodnessMeasures
                                           {
                                               new GoodnessMeasure(GoodnessMeasureType.RSquared, model.RSquared),
                                               new GoodnessMeasure(GoodnessMeasureType.AdjustedRSquared, model.AdjustedRSquared),
                                               new GoodnessMeasure(GoodnessMeasureType.PValue, model.PValue),
                                               new GoodnessMeasure(GoodnessMeasureType.StandardError, model.StandardError),
                                               new GoodnessMeasure(GoodnessMeasureType.FStatistic, model.FStatistic),
                                               new GoodnessMeasure(GoodnessMeasureType.AIC, model.GetAkaikeInformationCriterion()),
                                               new GoodnessMeasure(GoodnessMeasureType.BIC, model.GetBayesianInformationCriterion()),
                                               new GoodnessMeasure(GoodnessMeasureType.DegreesOfFreedom, model.DegreesOfFreedom)
                                           };

                    // Runs after GoodnessMeasures is replaced, because assigning the new list
                    // earlier would drop the AICc entry.
                    AddToGoodnessMeasuresAICc(aicc);
                }
                else
                {
                    // Use the results from the NonlinearCurveFitter
                    GoodnessMeasures = new GoodnessMeasures
                                           {
                                               new GoodnessMeasure(GoodnessMeasureType.StandardError, fitter.StandardError)
                                           };
                }
            }
            catch (NonLinearFitException)
            {
                GoodnessMeasures = GoodnessMeasure.EmptyList;
            }
            catch (ArgumentOutOfRangeException)
            {
                GoodnessMeasures = GoodnessMeasure.EmptyList;
            }
            catch (ArgumentException)
            {
                // This could be thrown by a regression failure in Extreme's LinearRegressionHelper
                // The next best thing is the standard error.
                GoodnessMeasures = new GoodnessMeasures
                                       {
                                           new GoodnessMeasure(GoodnessMeasureType.StandardError, fitter.StandardError)
                                       };
            }

        }

        /// <summary>
        /// Called before each fit and each regression model so the flags and vectors reflect the
        /// constraint dictionaries at that moment.
        /// </summary>
        private void InitializeConstrainableRanges()
        {
            // Bounds are rebuilt only after some Set...Bound call has marked the backing data.
            // Until then no bounds are applied.
            if (backingDataInitialized == false)
            {
                AnyMinBounds = false;
                AnyMaxBounds = false;
                return;
            }

            SetConstrainableRanges();
        }

        /// <summary>
        /// Returns true only when the two standard errors are almost equal; the tolerance is
        /// whatever AlmostEqual applies.
        /// </summary>
        private static bool RegressionResultsValidator(NonlinearCurveFitter fitter, NonlinearRegressionModel model)
        {
            // The regression has failed if its standard error is not almost equal to the
            // standard error from the NonlinearCurveFitter.
            if (model.StandardError.AlmostEqual(fitter.StandardError) == false)
            {
                return false;
            }
            
            return true;
        }
        
        /// <summary>
        /// Calculates the X transformed from the Y.
        /// </summary>
        /// <param name="y">The Y value.</param>
        /// <returns>
        /// The PredictResult
        /// </returns>
        public override PredictResult CalculateXTransformed(double y)
        {
            // The mean of the transformed Y values is passed to Solve alongside the target Y, as a
            // reference for the search.
            double transformedAverageY = DataTransformed.AverageY();

            // Get a starting point
            double startingX = curve.Solve(y, transformedAverageY);

            // Did we find the correct Y?
            PredictResult possibleY = CalculateY(startingX);
            // If the first Y evaluation fails, no bisection is tried and the method reports
            // failure.
            if (possibleY.Success)
            {
                if (possibleY.Result.AlmostEqual(y))
                {
                    // We found a viable X for our Y.
                    return PredictResult.CreateSuccess(startingX);
                }

                // Okay lets try it using a the bisection method
                double startBisection = DataTransformed.X.Min();
                // Bisection searches only across the observed X range, so an X outside the data is
                // never returned by this path.
                double endBisection = DataTransformed.X.Max();

                // Bisect writes its result into startingX, which is returned on success.
                if (BisectionCurveFitBase.Bisect(CalculateY, startBisection, endBisection, y, out startingX))
                {
                    return PredictResult.CreateSuccess(startingX);
                }
            }

            return PredictResult.CreateFail("X value not found");
        }

        /// <summary>
        /// Calculates the Y transformed from the X.
        /// </summary>
        /// <param name="x">The X value.</param>
        /// <returns>
        /// The PredictResult
        /// </returns>
        public override PredictResult CalculateYTransformed(double x)
        {
            try
            {
                // Only NonLinearFitException from evaluating the curve becomes a failed
                // prediction; other exceptions propagate.
                double yValue = curve.ValueAt(x);
                return PredictResult.CreateSuccess(yValue);
            }
            catch (NonLinearFitException)
            {
                return PredictResult.CreateFail(string.Format("Cannot calculate Y for {0}", x));
            }
        }

        /// <summary>
        /// Zero means no explicit limit is set on the optimizers; any other value is both applied
        /// and used to detect non-convergence.
        /// </summary>
        public int OptimizerMaxIterations
        {
            get { return optimizermaxiterations; }
            set { optimizermaxiterations = value; }
        }

        // Sanity check and then add new fit parameter
        protected FitParameter CreateAndCheckValue(string coeffName, string description, double expectedValue, NonlinearRegressionModel model, int indexIntoModel)
        {
            // The model's value must match the expected value to within 1.0E-14; for example an
            // expected 3.0 against a model value of 3.0000000000001 gives a delta of about 1E-13
            // and throws.
            double value = model.Parameters.Values[indexIntoModel];
            double delta = Math.Abs(expectedValue - value);
            if (delta > 1.0E-14)
            {
                throw new InvalidProgramException(String.Format("Model parameter does not contain expected value: {0}", expectedValue));
            }

            // The standard error comes from the regression model at the same index as the checked
            // value.
            return new FitParameter(coeffName, description, expectedValue, model.Parameters.StandardErrors[indexIntoModel]);
        }


        /// <summary>
        /// Clears all Upper and Lower Coefficient constraints.
        /// </summary>
        public void ClearCoeffConstraints()
        {
            // With no constrainable coefficients there is nothing to clear, and the call does
            // nothing.
            if (constrainableCoefficients != null)
            {
                InitializeConstraints();
            }
        }

        /// <summary>
        /// Sets the coefficient constraint upper bound.
        /// </summary>
        /// <param name="coefficient">The coefficient.</param>
        /// <param name="value">The value.</param>
        public void SetCoeffConstraintUpperBound(string coefficient, double value)
        {
            SetConstraintBound(constrainableUpperBounds, coefficient, value);
        }

        /// <summary>
        /// Sets the coefficient constraint lower bound.
        /// </summary>
        /// <param name="coefficient">The coefficient.</param>
        /// <param name="value">The value.</param>
        public void SetCoeffConstraintLowerBound(string coefficient, double value)
        {
            SetConstraintBound(constrainableLowerBounds, coefficient, value);
        }

        /// <summary>
        /// Sets the coefficient to constraint to a fixed value.
        /// </summary>
        /// <param name="coefficient">The coefficient.</param>
        /// <param name="value">The coefficient value.</param>
        public void SetCoeffConstraintFixed(string coefficient, double value)
        {
            // Setting upper and lower to the same value, e.g. 2.5 for both, pins the coefficient
            // to 2.5 during the fit.
            SetCoeffConstraintUpperBound(coefficient, value);
            SetCoeffConstraintLowerBound(coefficient, value );
        }

        private void SetConstraintBound(Dictionary<string, double> bounds, string coefficient, double value)
        {
            // Names must match one supplied at construction; an unknown name throws and leaves the
            // existing bounds unchanged.
            if (bounds.ContainsKey(coefficient) == false)
            {
                throw new ArgumentException(string.Format("There is no constrainable coefficient: {0}", coefficient));
            }

            bounds[coefficient] = value;
            // A single bound being set is enough to turn on bound building for all coefficients;
            // the rest keep their infinite defaults.
            backingDataInitialized = true;
        }

        /// <summary>
        /// Returns values in dictionary enumeration order; the result is lazy, so callers
        /// materialize it with ToArray.
        /// </summary>
        private IEnumerable<double> ConstraintAsVector(Dictionary<string, double> bounds)
        {
            if (backingDataInitialized == false || bounds == null)
            {
                throw new ArgumentException("There are no constrained coefficients");
            }

            return bounds.Select(kv => kv.Value);
        }

        /// <summary>
        /// Example: lower {a: -inf, b: 0} and upper {a: +inf, b: +inf} give AnyMinBounds true with
        /// LowerBoundsVector [-inf, 0], and AnyMaxBounds false, so no upper vector is applied.
        /// </summary>
        private void SetConstrainableRanges()
        {
            var min = ConstraintAsVector(constrainableLowerBounds).ToArray();
            var max = ConstraintAsVector(constrainableUpperBounds).ToArray();

            AnyMinBounds = min.Any(x => !double.IsNegativeInfinity(x));
            AnyMaxBounds = max.Any(x => !double.IsPositiveInfinity(x));

            if (AnyMinBounds)
            {
                LowerBoundsVector = Vector.Create(min);
            }

            // When no upper bound is finite, UpperBoundsVector keeps its earlier value but is not
            // applied, because AnyMaxBounds is false.
            if (AnyMaxBounds)
            {
                UpperBoundsVector = Vector.Create(max);
            }

        }

        protected int OrderedCoefficientIndex( string coeff )
        {
            // Position of the name in the ordered coefficient array, which must have been given to
            // the constructor.
            return constrainableCoefficients.IndexOf(c => c.Equals(coeff));
        }

        /// <summary>
        /// Pairs a fitted value with its standard deviation, found by the coefficient's position in
        /// the ordered coefficient list.
        /// </summary>
        protected FitParameter NewFitParameter(string coefficient, string description, double source, Vector<double> parameterStandardDeviations)
        {
            return new FitParameter(
                coefficient,
                description,
                source,
                parameterStandardDeviations[OrderedCoefficientIndex(coefficient)]);
        }

        /// <summary>
        /// This exception is thrown when a nonlinear fit fails.
        /// </summary>
        [Serializable]
        public class NonLinearFitException : Exception
        {
            public NonLinearFitException()
            {
            }

            public NonLinearFitException(string message)

                : base(message)
            {
            }

            public NonLinearFitException(string message, Exception inner)
                : base(message, inner)
            {
            }

            /// <summary>
            /// Serialization constructor, needed so the exception can be rebuilt from serialized
            /// data.
            /// </summary>
            protected NonLinearFitException(
                SerializationInfo info,
                StreamingContext context)
                : base(info, context)
            {
            }
        }
    }
}
