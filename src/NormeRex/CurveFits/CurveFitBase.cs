/*
 * Base class for calibration curve fits. It holds the calibration points and weights, and a single
 * call to Fit records the log transforms chosen for x and y. Fit then builds a log-space copy of
 * the points when either transform is set, and hands off to the subclass's FitToTransformedData.
 * CalculateX and CalculateY move an input into transformed space, call the subclass's transformed
 * calculator, and anti-log a successful result back. The accuracy and difference measures
 * back-calculate x from the y values of the calibrators at a given x and compare it with that x.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CurveFitSupport;
using Extreme.Numerics;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits;
using static NormeRex.CurveFits.Data.LogTransform;

namespace NormeRex.CurveFits;

public abstract class CurveFitBase {
    /// <summary>
    /// Null until Fit runs, so DataTransformed throws before then. With no transform it refers to
    /// the same object as the calibration data.
    /// </summary>
    private CurveFitData _dataTransformed;
    private readonly CurveFitData _dataCalibration;

    protected CurveFitBase(CurveFitData data, Weights weights = null) {
        _dataCalibration = data;
        Weights = weights ?? new Weights();
    }

    public Weights Weights { get; }

    public LogType XTransform { get; private set; }
    public LogType YTransform { get; private set; }

    public virtual string DisplayName => StringExtensions.SplitPascalCase(ToString().Replace("NormeRex.", "")
        .Replace("CubicSpline.", "").Replace("CurveFits.", "").Replace("Fits.", "").Replace("NonLinear.", "")
        .Replace("Compiled", "").Replace(". ", ""));

    public CurveFitData DataTransformed => _dataTransformed ??
                                           throw new CurveFitException("Fit not called yet");

    public CurveFitData DataCalibration => _dataCalibration ??
                                           throw new CurveFitException("Fit not called yet");

    public int NumCalibrators => _dataCalibration.Count;

    public virtual int MinPointsToFit => 2;

    public FitParameters FitParameters { get; set; }

    public IEnumerable<double> FitParameterValues => FitParameters.Select(x => x.Value);

    public GoodnessMeasures GoodnessMeasures { get; set; }

    public FitResult Fit(LogType xTransform = LogType.None, LogType yTransform = LogType.None) {
        // Transforms are only set here, so only an earlier Fit with a non-None transform makes
        // this throw.
        if (XTransform != LogType.None || YTransform != LogType.None) {
            throw new CurveFitException("TransformData has already been called - it should only be performed once");
        }

        XTransform = xTransform;
        YTransform = yTransform;
        // The transformed data must exist before FitToTransformedData runs, because subclasses fit
        // against it.
        TransformData();

        return FitToTransformedData();
    }

    public virtual void SetParameterConfidenceInterval(double confidenceInterval) {
        throw new NotImplementedException("ParameterConfidenceInterval not implemented");
    }

    private void TransformData() {
        _dataTransformed = XTransform != LogType.None || YTransform != LogType.None ? TransformDataToLog() : _dataCalibration;
    }


    public abstract PredictResult CalculateXTransformed(double y);
    public abstract PredictResult CalculateYTransformed(double x);

    /// <summary>
    /// y is logged with YTransform, and a successful x is anti-logged with XTransform. Any
    /// exception, including one from the subclass, becomes a failed result carrying its message.
    /// </summary>
    public virtual PredictResult CalculateX(double y) {
        try {
            y = LogTransform.Log(y, YTransform);
            var result = CalculateXTransformed(y);
            if (result.Success) {
                return PredictResult.CreateSuccess(LogTransform.AntiLog(result.Result, XTransform));
            }

            return result;
        }
        catch (Exception e) {
            return PredictResult.CreateFail(e.Message);
        }
    }

    /// <summary>
    /// The mirror of CalculateX: x is logged with XTransform, and the result is anti-logged with
    /// YTransform.
    /// </summary>
    public virtual PredictResult CalculateY(double x) {
        try {
            x = LogTransform.Log(x, XTransform);
            var result = CalculateYTransformed(x);
            if (result.Success) {
                return PredictResult.CreateSuccess(LogTransform.AntiLog(result.Result,
                    YTransform));
            }

            return result;
        }
        catch (Exception e) {
            return PredictResult.CreateFail(e.Message);
        }
    }

    /// <summary>
    /// Compares x with the mean back-calculated x of the calibrators at x. For x=10 and a mean of
    /// 8, this gives 100*10/8 = 125. A failed back-calculation gives 0. A mean of 0 gives 100 only
    /// when x is also 0. Throws if no calibrator lies at x.
    /// </summary>
    public double CalculateAccuracyPercentage(double x) {
        if (!TryCalculateCalibratorYMean(x, out var meanY)) {
            return 0;
        }

        if (meanY == 0) {
            if (x == 0) {
                return 100;
            }

            return 0;
        }

        return 100 * (x / meanY);
    }

    public double CalculateAccuracyRatioNormalised(double x) {
        var accuracyPercentage = CalculateAccuracyPercentage(x);
        // A percentage of 105 gives 1 - 5/100 = 0.95, and 250 gives 1 - 150/100 = -0.5, which is
        // clamped to 0, so the range is 0 to 1.
        var accuracyRatioNormalised = 1.0 - Math.Abs(100 - accuracyPercentage) / 100.0;
        return accuracyRatioNormalised < 0 ? 0 : accuracyRatioNormalised;
    }

    public double CalculateAccuracyFactor(double x) {
        var accuracyPercentage = CalculateAccuracyPercentage(x);
        const double sigmaAccuracyFactor = 84.932_18;
        // A Gaussian in the distance of the percentage from 100, giving 1 at exactly 100 and
        // falling toward 0 on either side.
        return Math.Exp(-(Math.Pow(accuracyPercentage - 100, 2) / (2 *
                                                                   Math.Pow(sigmaAccuracyFactor, 2)
                               )));
    }

    /// <summary>
    /// Find difference between x and the calculated x
    /// </summary>
    public double CalculateDiff(double x) {
        // Returns NaN rather than throwing when back-calculation fails. It still throws if no
        // calibrator lies at x.
        if (TryCalculateCalibratorYMean(x, out var meanY)) {
            return Math.Abs(x - meanY);
        }

        return double.NaN;
    }

    protected abstract FitResult FitToTransformedData();

    /// <summary>
    /// Does nothing when the measures are null or hold no AIC. The AICc is added only when it is
    /// not NaN, and FitParameters must already be set.
    /// </summary>
    protected void ApplyGoodnessMeasuresAICc(GoodnessMeasures goodnessMeasure) {
        var aicGm = goodnessMeasure?.ByMeasure(GoodnessMeasureType.AIC);
        if (aicGm is null) {
            return;
        }

        var aicC = CalculateAICc(aicGm.Value);
        if (!double.IsNaN(aicC)) {
            goodnessMeasure.Add(new GoodnessMeasure(GoodnessMeasureType.AICc, aicC));
        }
    }

    /// <summary>
    /// Calibrators match when their x lies within 1e-6 of calibratorX. By default each calibrator y
    /// is back-calculated separately and the successful results are averaged. Otherwise the y
    /// values are averaged first and back-calculated once. If none succeed, meanY is NaN and the
    /// method returns false.
    /// </summary>
    private bool TryCalculateCalibratorYMean(double calibratorX, out double meanY, bool meanCalibratorCalculatedX = true) {
        var calibratorPoints = DataCalibration.XY.Where(
            xy => Math.Abs(xy.Item1 - calibratorX) < 1e-6).ToList();
        if (!calibratorPoints.Any()) {
            // Should never happen
            throw new ArgumentException($"There are no calibration points with x={calibratorX}");
        }

        var calibratorYs = calibratorPoints.Select(calibrator => calibrator.Item2);
        if (meanCalibratorCalculatedX) {
            var calibratorMeanXCalculatedList = calibratorYs.Select(CalculateX).Where(result => result.Success)
                .Select(result => result.Result).ToList();
            if (!calibratorMeanXCalculatedList.Any()) {
                meanY = double.NaN;
                return false;
            }

            meanY = calibratorMeanXCalculatedList.Average();
            return true;
        }

        var calibratorMeanY = calibratorYs.Average();
        var calibratorMeanXCalculated = CalculateX(calibratorMeanY);
        if (!calibratorMeanXCalculated.Success) {
            meanY = double.NaN;
            return false;
        }

        meanY = calibratorMeanXCalculated.Result;
        return true;
    }

    private double CalculateAICc(double aic) => AdjustedEstimateCalculator.ComputeAdjustedEstimate(aic, NumCalibrators, FitParameters.Count);

    /// <summary>
    /// Indexes the distinct calibrator x values. Ascending puts the smallest at index 0, and
    /// descending puts the largest there.
    /// </summary>
    public double GetXByIndex(int zIndex, bool isAscending) {
        var data = DataCalibration.X.Distinct();
        var orderedData = isAscending ? data.OrderBy(c => c) : data.OrderByDescending(c => c);
        var orderedDataArray = orderedData.ToArray();
        if (zIndex >= orderedDataArray.Length || zIndex < 0) {
            throw new ArgumentException(
                $"Index is out of range, there is no calibrator with index {zIndex}, valid range is 0-{orderedDataArray.Length}.  There are {orderedDataArray.Length} distinct x values.");
        }

        return orderedDataArray[zIndex];
    }

    /// <summary>
    /// Each point keeps its weight. Only X and Y go through their respective log transforms.
    /// </summary>
    private CurveFitData TransformDataToLog() {
        var newData = new CurveFitData();

        foreach (var point in _dataCalibration) {
            var newX = LogTransform.Log(point.X, XTransform);
            var newY = LogTransform.Log(point.Y, YTransform);
            newData.Add(new CurveFitData.CurveFitDataPoint(newX, newY, point.Weight));
        }

        return newData;
    }

    protected string GetInsufficientSplineFitPointsError() {
        return "The curve data must contain at least two points with distinct X values.";
    }

    protected string GetDefinedPointsDescription() {
        // With one calibrator this reads " whereas only 1 is defined", and with three it reads "
        // whereas only 3 are defined".
        return string.Format(" whereas only {0} {1} defined", NumCalibrators, NumCalibrators == 1 ? "is" : "are");
    }
}
