/*
 * Reduces each partition of XY points to one number and plots it. The number comes from running a
 * subclass-supplied function over the Y values of the partition's unflagged points. CalculateArea
 * computes and logs the value, then passes it to PlotResult. PlotResult draws the used and unused
 * points, a flat marker line at the result, a label and an annotation, plus the X extremes.
 * Subclasses supply only the function and its display name. That name also titles the analysis
 * control and the settings text.
 */
namespace Charting
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using NormeRex.Analysis.Transforms;

  using NormeRex.Data;
  using NormeRex.Data.Xml;

  using NormeRex.PlugIns;

  abstract class FunctionRangeTransform<TRange> : XYReductionTransform2<TRange>
    where TRange : XYRangedBase
  {
    protected abstract string FunctionName { get; }

    protected abstract Func<IEnumerable<double>, double> Calculator { get; }

    protected FunctionRangeTransform(Transform transform, ITransformContext context)
      : base(transform, context)
    {
    }

    protected override Double? CalculateArea(XYReductionTransform2<TRange>.DataPointPartition partition, String position)
    {
      var valueIndex = GetPositionNumber(position);
      var calculator = Calculator;
      // Only unflagged points feed the function, while the used and unused sets are what gets
      // plotted.
      var x = calculator(partition.UnflaggedPoints.Select(w => w.Y).ToArray());

      CurrentLog.Write(String.Format("{0} = {1}", FunctionName, x), CalculationLogLevel.Detailed);

      PlotResult(partition.UsedPoints, partition.UnusedPoints, x, position, valueIndex);

      return x;
    }

    void PlotResult(
      IReadOnlyList<XYDataPoint> usedPoints,
      IReadOnlyList<XYDataPoint> unusedPoints,
      Double? result,
      String position,
      Int32 positionNumber)
    {
      AddFlaggableSeries(usedPoints, position, PointType.Unfit, positionNumber, InputMatrix.ZIndex);
      AddFlaggableSeries(unusedPoints, position, PointType.Mean, positionNumber, InputMatrix.ZIndex);

      // With no result, only the point series and the extremes are drawn.
      if (result.HasValue)
      {
        AddTextContent(position, CurveFitSupport.ThreeStringConcatenator.Concat(FunctionName, " is ", FormatValueAsOutputMatrix(result.Value, YAxisUnits, CultureHolder.Culture)));

        // Sorting by X makes the first and last items the leftmost and rightmost used points, so
        // the marker spans their range at the result's height. For example, used X values 5, 1, 3
        // give a line from X=1 to X=5.
        var i = usedPoints.OrderBy(w => w.X).ToList();

        var x = new[] { i.First(), i.Last() };

        AddMarkerSeries(new List<XYDataPoint> { new XYDataPoint(x[0].Index, x[0].X, result.Value, true, false), new XYDataPoint(x[1].Index, x[1].X, result.Value, true, false) }, position, PointType.Fitted, positionNumber);
        AddAnnotation(new XYDataPoint(x[0].Index, x[0].X, result.Value, true, false), position, FunctionName, PointType.Fitted);
      }

      AddExtremeSeries(position, XMin, positionNumber, true);
      AddExtremeSeries(position, XMax, positionNumber, false);
    }

    public override AnalysisControl CreateAnalysisControl(String id)
    {
      return BuildAnalysisControl(id, FunctionName, "Position", true);
    }

    protected override IEnumerable<string> EnumerateTransformSettings()
    {
      // Base settings are yielded first, then the function line is appended.
      foreach (var w in base.EnumerateTransformSettings()) yield return w;
      yield return StringConcatenator2.JoinNoteText("Function: ", FunctionName);
    }
  }
}
