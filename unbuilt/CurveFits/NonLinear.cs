/*
 * Provides the shared fitting procedure for curves whose parameters enter nonlinearly. A derived
 * type passes its NonlinearCurve to the constructor. FitToTransformedData fits that curve to the
 * transformed data with NonlinearCurveFitter and has the derived type store the labelled
 * parameters. It then refits with NonlinearRegressionModel to get goodness measures and checks
 * that both agree on the standard error. Bounds and the iteration limit are shared state that
 * derived types set before fitting, and the same curve object is used afterwards to predict Y from
 * X and X from Y.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using CurveFits.Data;
using CurveFits.Fits;
using CurveFits.Utility;
using Extreme.Mathematics;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.LinearAlgebra;
using Extreme.Mathematics.Optimization;
using Extreme.Statistics;

namespace CurveFits
{
    public abstract class NonLinear : CurveFitBase
    {
        readonly NonlinearCurve _curve;
        protected DenseVector _upperBoundsVector;
        /// <summary>
        /// The bounds vectors reach the optimizers only when the matching flag is set, so a derived
        /// type must set both the flag and the vector.
        /// </summary>
        protected bool _anyMinBounds;
        protected bool _anyMaxBounds;
        protected DenseVector _lowerBoundsVector;

        protected NonLinear(CurveFitData data, NonlinearCurve curve)
            : base(data)
        {
            _curve = curve;
        }

        public NonlinearCurve NonlinearCurve
        {
            get { return _curve; }
        }

        void LogMethodInfo(string msg)
        {
            // The format places argument 2 before argument 1, so the log text reads time, then
            // DisplayName, then the message.
            Log.Write.Info(string.Format("{0}: {2} {1}", DateTime.Now, msg, DisplayName));
        }

        protected override FitResult FitToTransformedData()
        {
            var x = DataTransformed.X.ToVector();

            var y = DataTransformed.Y.ToVector();

            // InitialGuess comes from the overridable GetInitialGuess. The same guess is reused by
            // the regression model in CalculateGoodnessMeasures.
            var nonlinearCurveFitter = new NonlinearCurveFitter
                                           {
                                               Curve = _curve,
                                               XValues = x,
                                               YValues = y,
                                               InitialGuess = GetInitialGuess(x, y)
                                           };
            SetOptimizerLimits(nonlinearCurveFitter.Optimizer);
            if (_anyMinBounds)
            {
                nonlinearCurveFitter.LowerBounds = _lowerBoundsVector;
            }
            if (_anyMaxBounds)
            {
                nonlinearCurveFitter.UpperBounds = _upperBoundsVector;
            }

            // Weights apply only when a weight method is named, and the same weights are rebuilt
            // for the regression model.
            if (!string.IsNullOrEmpty(WeightMethod))
                nonlinearCurveFitter.WeightVector = Weighting.CreateWeightVector(DataTransformed, WeightMethod);
            
            // A curve reports that it cannot be evaluated by throwing NonLinearFitException, so
            // that exception becomes a failed result. Other exceptions are not caught here.
            try
            {
                nonlinearCurveFitter.Fit();
                
            }
            catch (NonLinearFitException fex)
            {
                return FitResult.CreateFail(this, fex.Message);
            }
            // Reaching exactly the iteration cap is treated as non-convergence. With
            // OptimizerMaxIterations at 0 the optimizer keeps its own limit and this check is
            // skipped.
            if (OptimizerMaxIterations != 0)
            {
                if (nonlinearCurveFitter.Optimizer.IterationsNeeded == OptimizerMaxIterations)
                {
                    return FitResult.CreateFail(this, "Result not found within iterations limit.");
                }
            }
            var parameterStandardDeviations = nonlinearCurveFitter.GetStandardDeviations();
            // Parameters are stored from the fitter's result before the regression model runs on
            // the same curve object.
            StoreFitParameters(_curve, parameterStandardDeviations);

            CalculateGoodnessMeasures(y, x, nonlinearCurveFitter);
            
            return FitResult.CreateSuccess(this);
        }

        void SetOptimizerLimits(MultidimensionalOptimizer optimizer) 
        {
            if (OptimizerMaxIterations != 0)
            {
                optimizer.MaxIterations = OptimizerMaxIterations;
            }
        }

       protected virtual Vector GetInitialGuess(Vector x, Vector y)
        {
            return _curve.GetInitialFitParameters(x, y);
        }

        void LogVector(string s, Vector vector)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(string.Format("Vector {0}: ", s));
            foreach (var d in vector)
            {
                sb.AppendFormat("{0}, ", d);      
            }
            LogMethodInfo(sb.ToString());
         }

        void CalculateGoodnessMeasures(Vector y, Vector x, NonlinearCurveFitter nonlinearCurveFitter)
        {
            // Refits with the same curve, starting guess, bounds and weights as the fitter, so
            // that its statistics describe an equivalent fit.
            var model = new NonlinearRegressionModel(y, x) { Curve = _curve, InitialGuess = (nonlinearCurveFitter).InitialGuess };
            SetOptimizerLimits(model.Optimizer);
            if (_anyMinBounds)
            {
                model.LowerBounds = _lowerBoundsVector;
            }
            if (_anyMaxBounds)
            {
                model.UpperBounds = _upperBoundsVector;
            }

            if (!string.IsNullOrEmpty(WeightMethod))
                model.WeightVector = Weighting.CreateWeightVector(DataTransformed, WeightMethod);
            
            try
            {
                model.Compute();
                // Throws InvalidProgramException when the two standard errors disagree. None of
                // the catch clauses below handle that exception, so it leaves
                // FitToTransformedData.
                CompareStandardErrors(nonlinearCurveFitter, model);

                
                GoodnessMeasures =
                    new GoodnessMeasures
                        {
                            new GoodnessMeasure(GoodnessMeasureType.RSquared, model.RSquared),
                            new GoodnessMeasure(GoodnessMeasureType.AdjustedRSquared, model.AdjustedRSquared),
                            new GoodnessMeasure(GoodnessMeasureType.PValue, model.PValue),
                            new GoodnessMeasure(GoodnessMeasureType.StandardError, model.StandardError),
                            new GoodnessMeasure(GoodnessMeasureType.FStatistic, model.FStatistic)
                        };
            }
            catch (NonLinearFitException)
            {
                GoodnessMeasures = null;
            }
            catch (ArgumentOutOfRangeException)
            {
                // ArgumentOutOfRangeException derives from ArgumentException, so this clause must
                // stay ahead of the next one. Here all measures are discarded.
                GoodnessMeasures = null;
            }
            catch (ArgumentException)
            {
                // Any other ArgumentException keeps only the standard error that the fitter had
                // already computed.
                GoodnessMeasures =
                    new GoodnessMeasures { new GoodnessMeasure(GoodnessMeasureType.StandardError, nonlinearCurveFitter.StandardError) };
            }
        }

        static void CompareStandardErrors(NonlinearCurveFitter nonlinearCurveFitter, NonlinearRegressionModel model)
        {
            // The values agree when the absolute difference is within 1e-06 or, failing that, the
            // ratio is within 1e-05, as tested by ResultComparison.CompareValues.
            if (!ResultComparison.CompareValues(model.StandardError, nonlinearCurveFitter.StandardError))
            {
                throw new InvalidProgramException ("The Standard Error calculated by the NonlinearCurveFitter does not match the value calculated by the NonlinearRegressionModel");
            }
        }

        public override PredictResult CalculateXTransformed(double y)
        {
            // Solve needs a starting x, which comes from the middle X point of the transformed
            // data.
            var xGuess = Estimates.XUsingMidXPoint(DataTransformed);
            var x = _curve.Solve(y, xGuess);
            var calculateY = CalculateY(x);
            // The solved x is accepted only if recomputing Y from it reproduces the requested y
            // within ResultComparison tolerances; otherwise it is reported as not found.
            if (calculateY.Success)
            {
                if (ResultComparison.CompareValues(calculateY.Result, y)) return PredictResult.CreateSuccess(x);
            }
            return PredictResult.CreateFail("X value not found");
        }

        public override PredictResult CalculateYTransformed(double x)
        {
            try
            {
                // A curve that cannot be evaluated at x throws NonLinearFitException, which
                // becomes a failed result naming x.
                var result = _curve.ValueAt(x);
                return PredictResult.CreateSuccess(result);
            }
            catch (NonLinearFitException)
            {
                return PredictResult.CreateFail(string.Format("Cannot calculate Y for {0}", x));
            }
        }

        [Serializable]
        public class NonLinearFitException : Exception
        {
            public NonLinearFitException() {}

            public NonLinearFitException(string message) : base(message) {}

            public NonLinearFitException(string message, Exception inner) : base(message, inner) {}

            protected NonLinearFitException(SerializationInfo info, StreamingContext context) : base(info, context) {}
        }

        /// <summary>
        /// Called after a successful fit with the fitted curve and one standard deviation per
        /// parameter, in parameter index order.
        /// </summary>
        public abstract void StoreFitParameters(NonlinearCurve curve, DenseVector parameterStandardDeviations);

        /// <summary>
        /// A value of 0 sets no limit on the optimizers and turns off the check that fails a fit
        /// for reaching the limit.
        /// </summary>
        public int OptimizerMaxIterations { get; set; }
    }
}
