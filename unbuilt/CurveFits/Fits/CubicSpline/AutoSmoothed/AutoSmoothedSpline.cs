/*
 * Fits an automatically smoothed cubic spline to the transformed data and predicts with it in both
 * directions. Each fit builds a fresh generator and fits it to averaged vectors. It then copies
 * the smoothing factor, iteration count, inflection-point count and RMS into the shared fit
 * results. Both Calculate methods delegate to that generator, so they need a prior fit.
 */
using System;
using CurveFits.Data;
using CurveFits.Fits.CubicSpline.AutoSmoothed;
using Extreme.Mathematics.Optimization;

namespace CurveFits.Fits.CubicSpline.AutoSmoothed
{
    public class AutoSmoothedSpline : CurveFitBase
    {
        /// <summary>
        /// Null until FitToTransformedData runs, and replaced on every fit.
        /// </summary>
        private AutomaticSmoothedSplineGenerator _automaticSmoothedSplineGenerator;

        public AutoSmoothedSpline(CurveFitData data) : base(data){}

        public override string DisplayName
        {
            get { return "Auto Smoothed Spline"; }
        }

        public override PredictResult CalculateXTransformed(double y)
        {
            double result = _automaticSmoothedSplineGenerator.CalculateX(y);
            return PredictResult.CreateSuccess(result);
        }

        public override PredictResult CalculateYTransformed(double x)
        {
            double result =  _automaticSmoothedSplineGenerator.CalculateY(x);
            return PredictResult.CreateSuccess(result);
        }

        protected override FitResult FitToTransformedData()
        {
            // A new generator per fit keeps state from an earlier fit from carrying over; the
            // search is capped at 100 iterations.
            _automaticSmoothedSplineGenerator = new AutomaticSmoothedSplineGenerator()
            {
                MaxIterations = 100
            };
            try
            {
                // The setter rejects zero or less, and because this runs inside the try, such a
                // rejection would become a failed FitResult.
                _automaticSmoothedSplineGenerator.SmoothingIncrement = 0.049;

                // The fit uses the averaged x, y and weight vectors rather than the raw
                // transformed points.
                var averageReplicatesNoWeights = CurveFitData.AverageReplicatesNoWeights(DataTransformed);
                var result = _automaticSmoothedSplineGenerator.Fit(averageReplicatesNoWeights.XVector,
                    averageReplicatesNoWeights.YVector, averageReplicatesNoWeights.WeightVector);

                FitParameters = new FitParameters
                {
                    new FitParameter("S", "Smoothing Factor", _automaticSmoothedSplineGenerator.SmoothingFactor),
                    new FitParameter("I", "Iterations", _automaticSmoothedSplineGenerator.IterationsNeeded),
                    new FitParameter("IP","Inflection Points", _automaticSmoothedSplineGenerator.InflectionPoints.Length )
                };
                GoodnessMeasures = new Data.GoodnessMeasures
                {
                    new Data.GoodnessMeasure(Data.GoodnessMeasureType.RMS, _automaticSmoothedSplineGenerator.RootMeanSquare)
                };
                return FitResult.CreateSuccess(this);
            }
            catch (Exception e)
            {
                // Any exception from the fit becomes a failed result carrying its message instead
                // of propagating.
                return FitResult.CreateFail(this, e.Message);
            }
        }
    }
}
