/*
 * Adapts AutomaticSmoothedSplineGenerator to the curve-fit base class. Fitting averages replicate
 * points, runs the generator on them, and records the smoothing factor, iteration count and
 * inflection-point count as fit parameters and the RMS as a goodness measure. Both prediction
 * methods delegate to the generator that the last fit created.
 */
using System;
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits.CubicSpline.AutoSmoothed
{
    public class AutoSmoothedSpline : CurveFitBase
    {
        public AutoSmoothedSpline(CurveFitData data, Weights weights = null) : base(data, null)
        {
        }

        AutomaticSmoothedSplineGenerator _splineGenerator;

        public override string DisplayName => "Auto Smoothed Spline";

        /// <summary>
        /// _splineGenerator is null until FitToTransformedData has run, so predictions require a
        /// prior fit.
        /// </summary>
        public override PredictResult CalculateXTransformed(double y)
        {
            return PredictResult.CreateSuccess(_splineGenerator.CalculateX(y));
        }

        public override PredictResult CalculateYTransformed(double x)
        {
            return PredictResult.CreateSuccess(_splineGenerator.CalculateY(x));
        }

        protected override FitResult FitToTransformedData()
        {
            // A new generator for each fit discards the previous spline. With increment 0.049, s
            // runs 1, 0.951, … 0.02 at iteration 21 and is clamped to 0 at iteration 22, so the
            // loop stops by then and the limit of 100 is never reached.
            _splineGenerator = new AutomaticSmoothedSplineGenerator
            {
                MaxIterations = 100
            };
            
            try
            {

                _splineGenerator.SmoothingIncrement = .049;
                // Replicates are averaged so that each x appears once; fewer than two averaged
                // points cannot form a spline and fail the fit.
                var averageData = CurveFitData.AverageReplicatesNoWeights(DataTransformed);

                if (averageData.Count < 2)
                    return FitResult.CreateFail(this, GetInsufficientSplineFitPointsError());

                var xo = averageData.XVector;
                var yo = averageData.YVector;

                var spline = _splineGenerator.Fit(xo, yo, averageData.WeightVector);

                FitParameters = new FitParameters
                {
                    new FitParameter("S", "Smoothing Factor",_splineGenerator.SmoothingFactor),
                    new FitParameter("I", "Iterations",_splineGenerator.IterationsNeeded),
                    new FitParameter("IP", "Inflection Points", _splineGenerator.InflectionPoints.Length),
                };

                GoodnessMeasures = new GoodnessMeasures
                {
                    new GoodnessMeasure(GoodnessMeasureType.RMS, _splineGenerator.RootMeanSquare)
                };

                return FitResult.CreateSuccess(this);
            }
            catch (Exception ex)
            {
                // Any exception from averaging or fitting becomes a failed result that carries its
                // message.
                return FitResult.CreateFail(this, ex.Message);
            }

        }
    }
}
