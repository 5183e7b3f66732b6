/*
 * Flags points in each position's XY data whose Y strays too far from a straight line fitted to
 * their neighbours. ApplyReduction keeps only used, unflagged points and slides a fixed-size
 * window over them. It fits a line to each window and collects the index (point Index minus one)
 * of any point whose fitted value differs from its Y by at least Threshold percent. Threshold and
 * window size are set in ValidateSettingsCore, which must run before ApplyReduction, because until
 * then both fields are zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.SampleTable;
using NormeRex.Analysis.Transforms;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using static NormeRex.CurveFits.Data.LogTransform;
using NormeRex.CurveFits.Fits;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
#pragma warning disable 1591
// ReSharper disable all

namespace Charting
{
  internal sealed class OutlierRemovalTransform : OutlierRemovalTransformBase<MatrixTransformAnalysisTransformsTransformSettingsXYOutlierRemoval>
  {
    private const double DefaultThreshold = 15;
    private const int DefaultNumRegressionPoints = 3;
    private double threshold;
    private int numRegressionPoints;

    public OutlierRemovalTransform(Transform transform, ITransformContext context) : base(transform, context)
    {
    }

    private double Threshold
    {
      get
      {
        return threshold;
      }
      set
      {
        threshold = value;
      }
    }

    private int NumRegressionPoints
    {
      get
      {
        return numRegressionPoints;
      }
      set
      {
        numRegressionPoints = value;
      }
    }

    protected override void ApplyReduction(IMatrix<double> matrix, int positionIndex, IReadOnlyList<XYDataPoint> points)
    {
      var source = points;
      // Only used, unflagged points take part in the fits, and unused points are passed on
      // separately for the results.
      var usedPoints = source.Where(point => point.IsUsed && !point.IsFlagged).ToArray();
      UpdatePointsInMatrix(matrix, positionIndex, usedPoints);
      // Outliers are found from the whole set of used points first, and only then flagged in the
      // matrix.
      var outlierIndices = FindOutlierIndices(usedPoints);
      FlagOutlierPoints(matrix, positionIndex, outlierIndices);
      var positionId = LayoutDetails.GetPositionId(positionIndex);
      var unusedPoints = points.Where(point => !point.IsUsed).ToList();
      WriteOutlierResults(usedPoints, unusedPoints, positionId, positionIndex, outlierIndices);
    }

    private List<int> FindOutlierIndices(IReadOnlyList<XYDataPoint> usedPoints)
    {
      var outlierIndices = new List<int>();
      foreach (var window in EnumerateRegressionWindows(usedPoints, NumRegressionPoints))
      {
        double slope, intercept;
        if (!TryCalculateLinearRegression(window, out slope, out intercept))
          throw GetInvalidTransformConfigurationException("Failed to calculate the linear regression parameters for the given input data.");
        foreach (var point in window)
          if (Math.Abs((slope * point.X + intercept) / point.Y * 100 - 100) >= Threshold && !outlierIndices.Contains(point.Index - 1))
            outlierIndices.Add(point.Index - 1);
      }
      return outlierIndices;
    }

    private static IEnumerable<XYDataPoint> EnumerateUsedPoints(IReadOnlyList<XYDataPoint> source, int startIndex, int pointCount)
    {
      var yielded = 0;
      // The loop ends once pointCount points have been yielded or the source runs out, skipping
      // flagged and unused entries on the way.
      for (var offset = 0;
        yielded != pointCount && startIndex + offset < source.Count;
        offset++)
        if (!source[startIndex + offset].IsFlagged && source[startIndex + offset].IsUsed)
        {
          yielded++;
          yield return source[startIndex + offset];
        }
    }

    private IEnumerable<List<XYDataPoint>> EnumerateRegressionWindows(IReadOnlyList<XYDataPoint> source, int windowSize)
    {
      // With 10 points and a window of 3 this gives start indices 0 to 7; a source shorter than
      // the window gives zero or fewer windows, so none are produced.
      var windowCount = source.Count - windowSize + 1;
      for (var startIndex = 0; startIndex < windowCount; startIndex++)
      {
        var window = EnumerateUsedPoints(source, startIndex, windowSize).ToList();
        // A short window means the end of the data was reached, so no later start can fill a
        // window either.
        if (window.Count != windowSize)
          break;
        yield return window;
      }
    }

    private static bool TryCalculateLinearRegression(List<XYDataPoint> source, out double slope, out double intercept)
    {
      slope = intercept = 0;
      // LogType.None on both axes fits the raw X and Y values; the fit's "m" and "c" parameters
      // become the slope and intercept.
      var result =
        new LinearRegression(new CurveFitData(source.Select(point => new CurveFitData.CurveFitDataPoint(point.X, point.Y))), new Weights()).Fit(LogType.None, LogType.None);
      if (result.Success)
      {
        slope = result.Fit.FitParameters.ByParameter("m").Value;
        intercept = result.Fit.FitParameters.ByParameter("c").Value;
        return true;
      }
      return false;
    }

    protected override bool ValidateSettingsCore(out string error)
    {
      error = null;
      Threshold = ReadThreshold();
      NumRegressionPoints = ReadNumRegressionPoints();
      return true;
    }

    private double ReadThreshold()
    {
      double value;
      // A missing, empty or unparseable threshold falls back to 15.
      if (!string.IsNullOrEmpty(TransformSettings.Threshold))
      {
        if (!double.TryParse(TransformSettings.Threshold, out value))
          value = DefaultThreshold;
      }
      else
        value = DefaultThreshold;
      return value;
    }

    private int ReadNumRegressionPoints()
    {
      // A window needs at least two points to define a line, so unset values or values below 2
      // fall back to 3.
      if (TransformSettings.NumRegressionPointsSpecified && TransformSettings.NumRegressionPoints >= 2)
        return TransformSettings.NumRegressionPoints;
      return DefaultNumRegressionPoints;
    }

    protected override IEnumerable<string> EnumerateTransformSettings()
    {
      foreach (var setting in base.EnumerateTransformSettings())
        yield return setting;
      yield return string.Format("Threshold: {0}", Threshold);
      yield return string.Format("Number of Regression Points: {0}", NumRegressionPoints);
    }

    public override AnalysisControl CreateAnalysisControl(string id)
    {
      return BuildAnalysisControl(id, "Outlier Removal", "Position", true);
    }
  }
}
#pragma warning restore 1591
