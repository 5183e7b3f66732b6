/*
 * Holds the settings for one chart series of a curve fit and works out the x range the chart must
 * cover. The constructor evaluates the fit at each comma-separated value in ToCalculate, then
 * widens the calibrator range to take in those inputs or results. On a log x axis it also moves a
 * non-positive minimum up to a viewable value. The fit line and estimate line methods then sample
 * the fit across that final MinX to MaxX range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CurveFitSupport;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits;
using NormeRex.CurveFits.Utility;

namespace NormeRex.CurveFits
{
  public partial class FitParams
  {
    public FitParams(
      int reportType,
      CurveFitBase fit,
      string seriesName,
      int valuesAre,
      string toCalculate,
      double minX,
      double maxX,
      bool isXAxisLog,
      bool isYAxisLog,
      string xAxisTitle,
      string yAxisTitle)
    {
      ReportType = reportType;
      Fit = fit;
      SeriesName = seriesName;
      ValuesAre = valuesAre;
      ToCalculate = toCalculate;
      // MinXCalibrators and MaxXCalibrators keep the range as passed in, while MinX and MaxX may
      // be widened or moved below.
      MinX = MinXCalibrators = minX;
      MaxX = MaxXCalibrators = maxX;
      IsXAxisLog = isXAxisLog;
      IsYAxisLog = isYAxisLog;
      XAxisTitle = xAxisTitle;
      YAxisTitle = yAxisTitle;

      // The Select is lazy, so the fit is evaluated again each time PredictResults is enumerated,
      // including by Any() below.
      PredictResults = CreatePredictResults(ToCalculate, ValuesAre, Fit);

      bool hasPredictResults = PredictResults.Any();
      double min = 0d;
      double max = 0d;
      // The range comes from whichever side holds x values: the typed inputs when inputs are x,
      // otherwise the computed x results. For example, with calibrators over 1..100 and x inputs
      // "0.5,200", MinX becomes 0.5 and MaxX becomes 200.
      if (hasPredictResults)
        if (PredictInputsAreX
          ? NumberRangeParser.ParseRange(ToCalculate, isXAxisLog, out min, out max)
          : NumberRangeParser.ParseRange(PredictResults, isXAxisLog, out min, out max))
        {
          if (min < MinX)
            MinX = min;
          if (max > MaxX)
            MaxX = max;
        }

      // A log axis cannot show x <= 0, so the minimum falls back to the first calibrator x above
      // zero.
      if (IsXAxisLog)
        if (MinX <= 0)
        {
          // The chart x axis is log and MinX is out of range (<=0). Use the min x viewable point.
          MinX = Fit.DataCalibration.X.FirstOrDefault((c) => c > 0);
          // The prediction minimum still wins if it is lower than the calibrator value just
          // chosen.
          if (hasPredictResults)
            if (min < MinX)
              MinX = min;
          if (MinX <= 0)
            throw new ArgumentException("The chart x axis is log but there are no calibrators with an x value > 0.");
        }
    }

    public int ReportType { get; }
    public CurveFitBase Fit { get; }
    public bool IsUserDefined => IsFitUserDefined(Fit);
    public string SeriesName { get; }
    public int ValuesAre { get; }
    /// <summary>
    /// Only the PredictInput.x value makes inputs x; any other value is treated as y inputs, which
    /// give x outputs.
    /// </summary>
    public bool PredictInputsAreX => ValuesAre == (int)PredictInput.x;
    public bool PredictOutputsAreX => !PredictInputsAreX;
    public string ToCalculate { get; }
    public double MinX { get; }
    public double MaxX { get; }
    public bool IsXAxisLog { get; }
    public string XAxisTitle { get; }
    public string YAxisTitle { get; }
    public bool IsYAxisLog { get; }
    public IEnumerable<string> PredictResults { get; }
    public double MinXCalibrators { get; }
    public double MaxXCalibrators { get; }

    public Tuple<double, double>[] ToFitLineDataPointsTuple()
    {
      return FitLinePoints.CreateFitLineDataPointsTuple(Fit, MinX, MaxX, IsXAxisLog, IsYAxisLog).ToArray();
    }
    /// <summary>
    /// Draws the curve from the fit's initial estimates over the same range as the fit line.
    /// </summary>
    public Tuple<double, double>[] EstimateLineDataPointsTuple()
    {
      if (!IsFitUserDefined(Fit))
        throw new CurveFitException("Estimate line only relevant for UserDefined fit");

      return FitLinePoints.CreateFitLineDataPointsTuple(Fit, MinX, MaxX, IsXAxisLog, IsYAxisLog, useInitialEstimatesOnly: true).ToArray();
    }

    public static IEnumerable<string> CreatePredictResults(
      string toCalculate,
      int valuesAre,
      CurveFitBase fit)
    {
      // Null or empty input gives no results, so the constructor leaves the calibrator range
      // unwidened.
      if (string.IsNullOrEmpty(toCalculate))
        return Enumerable.Empty<string>();

      // Not use StringSplit.SplitCsvNoBlanksAsDouble here. We want a blank to error
      IEnumerable<string> results = StringSplit.SplitCsvAsDouble(toCalculate).Select((c) => CalculatedResult(fit, valuesAre, c));

      return results;
    }
    private static string CalculatedResult(CurveFitBase fit, int valuesAre, double point)
    {
      PredictResult predictResult;
      switch (valuesAre)
      {
        case (int)PredictInput.x:
          predictResult = fit.CalculateY(point);
          break;
        case (int)PredictInput.y:
          predictResult = fit.CalculateX(point);
          break;
        default:
          throw new ArgumentException("valuesAre parameter is invalid");
      }

      // A failed prediction becomes the text "NaN" rather than an exception, so the remaining
      // values still produce results.
      return (predictResult.Success) ? NumberFormatting.SignificantFiguresOrInteger(predictResult.Result, 7) : "NaN";
    }
  }
}
