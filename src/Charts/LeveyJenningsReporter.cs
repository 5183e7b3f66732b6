/*
 * Builds the series for a control chart: the observed values, a mean line, paired plus and minus
 * multiples of the standard deviation up to a configured limit, and marker series flagging values
 * outside the chart's range. The constructor rounds the configured limit and derives DataRange
 * through CalculateDataRange from Mean, SD and that limit. GetChartSeries adds the series in a
 * fixed order (data, mean, intervals, outliers), and the outlier pass reads the data series it has
 * just built. Validation runs the base checks, then the upper bound, then the integer check, and
 * stops at the first failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;

namespace Charts;

/// <summary>
/// Supplies only its own title; every series comes from the base class.
/// </summary>
internal class LeveyJenningsChart : ControlChartBase
{
    protected internal LeveyJenningsChart(ObservationSet observations) : base(observations)
    {
    }

    protected override string DefaultTitle =>
        "Levey–Jennings"; // en-dash rather than hyphen
}

internal abstract class ControlChartBase : ChartReportBase
{
    private const double MaxLimit = 3;
    /// <summary>
    /// Tolerance for comparing the configured limit: 3.0005 still passes the bound check, while
    /// 3.002 fails it.
    /// </summary>
    private const double DoubleDelta = 0.001;

    private const string AboveRange = "Above Range";
    private const string BelowRange = "Below Range";
    private const string OutOfRange = "Above/Below Range";

    private readonly double sdLimits;

    protected ControlChartBase(ObservationSet observations) : base(observations)
    {
        // Rounded so that a value accepted by the integer check within tolerance, such as 2.0004,
        // drives exactly 2 interval pairs.
        sdLimits = Math.Round(Settings.SDLimits);
        DataRange = CalculateDataRange(Mean, SD, SDLimits);
    }

    private double SDLimits => sdLimits;

    protected override bool TryValidate(
        out string error)
    {
        // Short-circuits, so error holds the message from the first failing check only.
        if (base.TryValidate(out error))
        {
            if (CheckRanges(out error))
            {
                return CheckIntegers(out error);
            }
        }
        return false;
    }

    bool CheckRanges(
        out string error)
    {
        error = null;
        if (Settings.SDLimits <= MaxLimit + DoubleDelta)
        {
            return true;
        }
        error = "SD Limits cannot be greater than 3.";
        return false;
    }

    bool CheckIntegers(
        out string error)
    {
        error = null;
        // Example: 2.5 rounds to 2 by banker's rounding, the difference is 0.5, which exceeds
        // 0.001, so the check fails.
        if (Math.Abs(Settings.SDLimits - Math.Round(Settings.SDLimits)) <= DoubleDelta)
        {
            return true;
        }
        error = "SD limits must be an integer.";
        return false;
    }

    protected override IEnumerable<ReportChartSeries> GetChartSeries()
    {
        var series = new List<ReportChartSeries>();
        var dataSeries = BuildDataSeries();
        series.Add(dataSeries);
        series.Add(BuildMeanSeries());
        series.AddRange(BuildIntervalSeries());
        series.AddRange(BuildOutliersSeries(dataSeries));
        return series;
    }

    ReportChartSeries BuildDataSeries()
    {
        // X is the 1-based position as text, so the first result is plotted at "1".
        var points = EvaluationResults.Select(
            (result, i) => new ReportChartSeriesPoint
            {
                X = (i + 1).ToString(),
                Y = result
            }).ToArray();
        return CreateSeries("Data", "Blue", "Blue", points);
    }

    IReadOnlyList<ReportChartSeries> BuildOutliersSeries(
        ReportChartSeries dataSeries)
    {
        var above = new List<ReportChartSeriesPoint>();
        var below = new List<ReportChartSeriesPoint>();
        foreach (var dataPoint in dataSeries.Point)
        {
            // Outliers are clamped onto the range edge so their markers sit on the boundary. With
            // Max 10, a value of 12 gets a marker at 10. A value exactly equal to Max or Min is
            // not flagged.
            if (dataPoint.Y > DataRange.Max)
            {
                above.Add(
                    new ReportChartSeriesPoint
                    {
                        X = dataPoint.X,
                        Y = DataRange.Max
                    });
            }
            else if (dataPoint.Y < DataRange.Min)
            {
                below.Add(
                    new ReportChartSeriesPoint
                    {
                        X = dataPoint.X,
                        Y = DataRange.Min
                    });
            }
        }
        var series = new List<ReportChartSeries>();
        if (above.Any())
        {
            series.Add(BuildAboveRangeSeries(above));
        }
        if (below.Any())
        {
            series.Add(BuildBelowRangeSeries(below));
        }
        // The combined series is added only when at least one outlier exists. It is the only
        // outlier series with a visible legend, and it draws circles on Item3.
        if (series.Any())
        {
            series.Add(BuildOutOfRangeSeries(above.Concat(below)));
        }
        return series;
    }

    ReportChartSeries BuildAboveRangeSeries(
        List<ReportChartSeriesPoint> points) =>
        BuildMarkerSeries(BuildStockImageAppearance(StockImageType.TriangleUp), AboveRange, points.ToArray(), ReportChartSeriesTarget.Item2);

    ReportChartSeries BuildBelowRangeSeries(
        List<ReportChartSeriesPoint> points) =>
        BuildMarkerSeries(BuildStockImageAppearance(StockImageType.TriangleDown), BelowRange, points.ToArray(), ReportChartSeriesTarget.Item2);

    static ReportChartSeries BuildOutOfRangeSeries(
        IEnumerable<ReportChartSeriesPoint> points)
    {
        var series = BuildMarkerSeries(BuildOutOfRangeAppearance(), OutOfRange, points.ToArray(), ReportChartSeriesTarget.Item3);
        series.ShowLegend = true;
        return series;
    }

    /// <summary>
    /// Builds a hidden line series whose points act as markers. Each Specified flag is set so that
    /// its paired value is serialized.
    /// </summary>
    static ReportChartSeries BuildMarkerSeries(
        ReportChartSeriesAppearance appearance,
        string name,
        ReportChartSeriesPoint[] points,
        ReportChartSeriesTarget target) =>
        new()
        {
            Type = ReportChartSeriesType.Line,
            Hidden = true,
            Name = name,
            ShowLegend = false,
            ShowLegendSpecified = true,
            HiddenSpecified = true,
            Appearance = appearance,
            Point = points,
            Target = target,
            TargetSpecified = true
        };

    ReportChartSeriesAppearance BuildStockImageAppearance(
        StockImageType icon) =>
        new()
        {
            Marker = ReportChartSeriesAppearanceMarker.StockImage,
            StockImageIcon = icon,
            StockImageIconSpecified = true,
            MarkerSpecified = true
        };

    static ReportChartSeriesAppearance BuildOutOfRangeAppearance() =>
        new()
        {
            Marker = ReportChartSeriesAppearanceMarker.Circle,
            MarkerSpecified = true,
            MarkerSize = 14u,
            MarkerSizeSpecified = true,
            MarkerColour = "#eb6134"
        };

    ReportChartSeries BuildMeanSeries()
    {
        var style = new SeriesStyle(MeanColour, ReportChartSeriesAppearanceLineDashType.Solid, 2);
        // Spans x from 1 to the result count, matching the data series positions.
        return CreateLimitSeries(1, EvaluationResults.Length, Mean, MeanLabel, style);
    }

    IEnumerable<ReportChartSeries> BuildIntervalSeries()
    {
        // A limit below 1 yields no interval lines at all.
        if (Settings.SDLimits < 1)
        {
            yield break;
        }
        // With a limit of 2 this yields four lines in the order +1, −1, +2, −2. Each pair shares
        // one style.
        for (var sd = 1; sd <= SDLimits; sd++)
        {
            var style = BuildIntervalStyle(sd);
            var count = EvaluationResults.Length;
            yield return CreateLimitSeries(
                1,
                count,
                Mean + sd * SD,
                $"+{sd} * {SdLabel}",
                style);
            yield return CreateLimitSeries(
                1,
                count,
                Mean - sd * SD,
                $"-{sd} * {SdLabel}",
                style);
        }
    }

    SeriesStyle BuildIntervalStyle(
        int sd) =>
        new(RedColour, BuildIntervalAppearance(sd), 1.2);

    /// <summary>
    /// Dash type identifies the multiple. Values above 3 fall to Solid, although validation rejects
    /// limits above 3.
    /// </summary>
    ReportChartSeriesAppearanceLineDashType BuildIntervalAppearance(
        int sd) =>
        sd switch
        {
            1 => ReportChartSeriesAppearanceLineDashType.Dot,
            2 => ReportChartSeriesAppearanceLineDashType.Dash,
            3 => ReportChartSeriesAppearanceLineDashType.DashDot,
            _ => ReportChartSeriesAppearanceLineDashType.Solid
        };
}
