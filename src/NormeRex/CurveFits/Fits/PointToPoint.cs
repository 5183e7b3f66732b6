/*
 * Fits one straight line between each pair of neighbouring points once replicates are averaged.
 * FitToTransformedData fills the averaged data, the point pairs and the matching lines, and the
 * prediction methods read all of these, so it must run before any prediction. CalculateY returns a
 * stored y on an exact x hit, and otherwise uses the line for the segment holding x, or the end
 * line outside the range. CalculateX bisects over the averaged x span before falling back to the
 * end lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits
{
    public class PointToPoint : BisectionCurveFitBase
    {
        private CurveFitData _averagedData;
        private CurveFitData.CurveFitDataPoint[][] _adjacentPoints;
        private LinearRegression[] _curveFits;
        private int _numberOfFits;

        public PointToPoint(CurveFitData data, Weights weights = null) : base(data)
        {
        }

        public override string DisplayName { get { return "Point-to-Point"; } }

        public CurveFitData AveragedData
        {
            get { return _averagedData; }
            private set { _averagedData = value; }
        }

        /// <summary>
        /// Reads _adjacentPoints rather than its parameter, so that field must be set before
        /// enumerating; each line is fitted with the current transforms as it is yielded.
        /// </summary>
        private IEnumerable<LinearRegression> FitLines(IEnumerable<CurveFitData.CurveFitDataPoint[]> adjacentPoints)
        {
            var adjacentPointArray = _adjacentPoints;
            for (var i = 0; i < adjacentPointArray.Length; i++)
            {
                var linearRegression =
                    new LinearRegression(new CurveFitData(adjacentPointArray[i]));
                var fitResult = linearRegression.Fit(XTransform, YTransform);
                yield return linearRegression;
            }
        }

        protected override FitResult FitToTransformedData()
        {
            _averagedData = CurveFitData.AverageReplicatesNoWeights(DataCalibration);
            if (_averagedData.Count < 2)
            {
                return FitResult.CreateFail(this, GetInsufficientSplineFitPointsError());
            }
            _adjacentPoints = AveragedData.ToAdjacentPointPairs().ToArray();
            _curveFits = FitLines(_adjacentPoints).ToArray();
            // Lookups index both arrays with the same i, so a count mismatch is raised as an
            // exception.
            if (_adjacentPoints.Count() != _curveFits.Count())
            {
                throw new CurveFitException();
            }
            _numberOfFits = _curveFits.Count();

            return FitResult.CreateSuccess(this);
        }

        public override PredictResult CalculateX(double y)
        {
            var minX = AveragedData.X.Min();
            var maxX = AveragedData.X.Max();

            if (Bisect(minX, maxX, y, out double x))
                return PredictResult.CreateSuccess(x);

            // Despite their names, minY and maxY are the x values the first and last lines give
            // for y; DetermineExtrapolation weighs them against the averaged x span.
            var minY = _curveFits[0].CalculateX(y).Result;
            var maxY = _curveFits[_numberOfFits - 1].CalculateX(y).Result;

            return DetermineExtrapolation(minY, maxY, minX, maxX);
        }

        public override PredictResult CalculateY(double x)
        {
            // An x within 1e-12 of an averaged point returns that point's y directly, so a point
            // shared by two segments needs no choice of line.
            var matchingDataPoint = AveragedData.FirstOrDefault(d => Math.Abs(d.X - x) < 0.000000000001);
            if (matchingDataPoint != null)
                return PredictResult.CreateSuccess(matchingDataPoint.Y);
            var linearRegression = FindLinearRegressionWithXInRange(x);
            if (linearRegression == null)
                return PredictResult.CreateFail("Out of range of point-to-point lines");
            return linearRegression.CalculateY(x);
        }

        // The lines work on untransformed values (each does its own transform), so the transformed forms go through them.
        public override PredictResult CalculateXTransformed(double y)
        {
            var result = CalculateX(LogTransform.AntiLog(y, YTransform));
            return result.Success ? PredictResult.CreateSuccess(LogTransform.Log(result.Result, XTransform)) : result;
        }

        public override PredictResult CalculateYTransformed(double x)
        {
            var result = CalculateY(LogTransform.AntiLog(x, XTransform));
            return result.Success ? PredictResult.CreateSuccess(LogTransform.Log(result.Result, YTransform)) : result;
        }

        private LinearRegression FindLinearRegressionWithXInRange(double x)
        {
            for (var i = 0; i < _numberOfFits; i++)
            {
                // The strict bounds leave segment ends unmatched, and CalculateY handles those
                // first. Example: with averaged x of 1, 2 and 4, x = 3 selects the second line,
                // which spans 2 to 4.
                if (x > _adjacentPoints[i][0].X
                    && x < _adjacentPoints[i][1].X)
                    return _curveFits[i];
            }
            // check extrapolation
            if (x > _adjacentPoints[_numberOfFits - 1][1].X)
                return _curveFits[_numberOfFits - 1];
            if (x < _adjacentPoints[0][0].X)
                return _curveFits[0];
            // Reached when x lands on a segment end that the exact-match step did not catch, or
            // when every comparison is false, as with NaN.
            return null;
        }
    }
}
