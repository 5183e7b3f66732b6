using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Charting;
using NormeRex.Data.Xml;
using NormeRex.Desktop.AnalysisControls.Tags;
using NormeRex.Desktop.AnalysisControls.UserControls;
using SciChart.Charting.Model.DataSeries;

namespace NormeRex.Desktop.AnalysisControls
{
    /// <summary>
    /// The series adders the renderers call (one builder each, see AnalysisControl.SeriesBuilders.xaml.cs), the legend entry of a
    /// series, the axis ranges of the subset selector and the dash patterns.
    /// </summary>
    public partial class AnalysisControl
    {
        private bool isXAxisMinSpecified;
        private bool isXAxisMaxSpecified;
        private bool isYAxisMinSpecified;
        private bool isYAxisMaxSpecified;

        /// <summary>A fitted curve (FitLine Curve): a spline through the series' points.</summary>
        private void AddLineSeries(ChartTypeDataSeries series, XyDataSeries<double, double> dataSeries, AppearanceWrapper appearance, bool isVisible, CustomSeriesInfo info)
        {
            new EquationRenderer { Owner = this, Series = series, DataSeries = dataSeries, Appearance = appearance, IsVisible = isVisible, Info = info }.AddSplineSeries();
        }

        /// <summary>A regression line (FitLine Spline): straight segments through the series' points.</summary>
        private void AddFittedLineSeries(ChartTypeDataSeries series, XyDataSeries<double, double> dataSeries, AppearanceWrapper appearance, bool isVisible, CustomSeriesInfo info)
        {
            new BasicLineSeriesBuilder { Owner = this, Series = series, DataSeries = dataSeries, Appearance = appearance, IsVisible = isVisible, Info = info }.AddBasicSeries();
        }

        /// <summary>A Break series: its points with markers, joined by a line when the appearance shows one.</summary>
        private void AddClusteredLineSeries(ChartTypeDataSeries series, XyDataSeries<double, double> dataSeries, bool isVisible, CustomSeriesInfo info)
        {
            new LineSeriesBuilder { Owner = this, Series = series, DataSeries = dataSeries, IsVisible = isVisible, Info = info }.AddLineSeries();
        }

        /// <summary>A calculated curve (4PL, 5PL, linear regression) drawn from its equation over the axis range.</summary>
        private void AddCalculatedLineSeries(ChartTypeDataSeries series, XyDataSeries<double, double> dataSeries, CustomSeriesInfo info)
        {
            new CalculatedRenderer { Control = this, Series = series, DataSeries = dataSeries, Info = info }.Build();
        }

        /// <summary>A data series with flaggable points (the general line): its points, flags and labels.</summary>
        private void AddFillingLineSeries(ChartTypeDataSeries series, XyDataSeries<double, double> dataSeries, AppearanceWrapper appearance, Color colour, bool isLine, bool isVisible, bool fillArea, List<DataPoint> points, CustomSeriesInfo info)
        {
            ApplyGeneratedColour(series, appearance, colour);
            new FlaggedSeriesBuilder { Owner = this, Series = series, DataSeries = dataSeries, PointList = points, IsVisible = isVisible, Info = info }.AddFlaggedSeries();
        }

        /// <summary>A FillPoint series: one reference point with its lines from the axes.</summary>
        private void AddFillingLineSeries(ChartTypeDataSeries series, ErrorDataSeries dataSeries, AppearanceWrapper appearance, Color colour, bool isLine, bool isVisible, bool fillArea, CustomSeriesInfo info)
        {
            ApplyGeneratedColour(series, appearance, colour);
            new BandRenderer { Owner = this, Series = series, DataSeries = dataSeries, IsVisible = isVisible, Info = info }.AddPointSeries();
        }

        /// <summary>Raw input points: a flaggable series of the points (shown unless the series is hidden), in the kinetic subset's range.</summary>
        private void AddRenderLineSeries(List<DataPoint> points, AppearanceWrapper appearance, Color colour, ChartTypeDataSeries series, bool isLine, bool isHidden, CustomSeriesInfo info)
        {
            if (!points.Any())
            {
                return;
            }

            new FlaggableSeriesBuilder { Owner = this, Series = series, PointList = points, Info = info }.AddFlaggableSeries();
        }

        /// <summary>A series without a colour of its own (no line colour given) takes the one made from its name.</summary>
        private static void ApplyGeneratedColour(ChartTypeDataSeries series, AppearanceWrapper appearance, Color colour)
        {
            if (series.Appearance == null || string.IsNullOrEmpty(series.Appearance.LineColour))
            {
                appearance.LineColor = colour;
                appearance.MarkerColor = colour;
            }
        }

        /// <summary>
        /// A colour made from the series' name: the same name always gives the same colour (the name's characters summed
        /// into the hue); a series without a name gets the default line colour.
        /// </summary>
        private Color GenerateColourFromPointSeriesName(ChartTypeDataSeries series)
        {
            if (string.IsNullOrEmpty(series.Name))
            {
                return DefaultLineColor;
            }

            int hash = series.Name.Aggregate(17, (sum, c) => unchecked(sum * 31 + c));
            double hue = (hash & 0x7FFFFFFF) % 360;
            return FromHue(hue);
        }

        private static Color FromHue(double hue)
        {
            // Saturation 0.8 and value 0.75: strong colours that stay readable on white.
            const double value = 0.75, saturation = 0.8;
            double c = value * saturation;
            double x = c * (1 - Math.Abs(hue / 60 % 2 - 1));
            double m = value - c;
            double r = 0, g = 0, b = 0;
            switch ((int)(hue / 60))
            {
                case 0: r = c; g = x; break;
                case 1: r = x; g = c; break;
                case 2: g = c; b = x; break;
                case 3: g = x; b = c; break;
                case 4: r = x; b = c; break;
                default: r = c; b = x; break;
            }

            return Color.FromRgb((byte)((r + m) * 255), (byte)((g + m) * 255), (byte)((b + m) * 255));
        }

        /// <summary>The legend entry of a series: the one of its legend group, or a new one named after the series.</summary>
        private CustomSeriesInfo CreateLegendSeriesInfo(ChartTypeDataSeries series, ErrorDataSeries dataSeries)
        {
            var binder = new LegendGroupBinder
            {
                Owner = this,
                Series = series,
                DataSeries = dataSeries,
                Points = dataSeries.PointsInfo,
                PointList = dataSeries.PointsInfo?.ToList() ?? new List<DataPoint>()
            };
            binder.EnsureSeriesInfo();
            return binder.SeriesInfo;
        }

        /// <summary>A legend entry shown or hidden: the flaggable points and the annotations follow the series shown.</summary>
        private void _OnCustomSeriesVisibilityChanged()
        {
            fastDelayEngine.Restart(ObjectHolder.Item);
            resizeDelay.Restart(ObjectHolder.Item);
        }

        /// <summary>The tag panel's show/hide all state follows the values' visibility (multi selection only).</summary>
        private void OnUpdateTagPanelOptionButtons()
        {
            UpdateTagsSelectionState();
            OnPropertyChanged(nameof(TagsSelection));
        }

        /// <summary>Finds the chart's annotation overlay once the surface has rendered, and sizes it to the surface.</summary>
        private void InitializeAnnotationOverlay()
        {
            if (AnnotationOverlay == null)
            {
                AnnotationOverlay = FindAnnotationSurface(ChartSurface);
            }

            UpdateAnnotationOverlaySize();
        }

        /// <summary>
        /// The X range of the visible series (of the tag's series only, when a tag is given); the X axis' limit when no
        /// series has a point.
        /// </summary>
        private void GetXAxisRange(out double minX, out double maxX, TagValue tagValue)
        {
            minX = double.MaxValue;
            maxX = double.MinValue;
            var series = tagValue == null
                ? ChartSurface.RenderableSeries.Where(s => s.IsVisible)
                : tagValue.Series.Cast<SciChart.Charting.Visuals.RenderableSeries.IRenderableSeries>();
            foreach (var renderableSeries in series)
            {
                var dataSeries = renderableSeries.DataSeries;
                if (dataSeries == null || renderableSeries is ErrorBarSeries bar && bar.IsCursor)
                {
                    continue;
                }

                foreach (var value in dataSeries.XValues.Cast<object>().Select(Convert.ToDouble).Where(x => !double.IsNaN(x) && !double.IsInfinity(x)))
                {
                    minX = Math.Min(minX, value);
                    maxX = Math.Max(maxX, value);
                }
            }

            if (minX > maxX && ChartSurface.XAxes.Count > 0 && ChartSurface.XAxes[0].VisibleRangeLimit != null)
            {
                minX = Convert.ToDouble(ChartSurface.XAxes[0].VisibleRangeLimit.Min);
                maxX = Convert.ToDouble(ChartSurface.XAxes[0].VisibleRangeLimit.Max);
            }
        }

        /// <summary>The default positions of a tag's two subset selector lines: the first and last X of its series.</summary>
        private void GetErrorRange(out double xStep, out double yErr, TagValue tagValue)
        {
            GetXAxisRange(out xStep, out yErr, tagValue);
        }

        private double[] GetLineDashArray(DashTypes dashType)
        {
            return GetStrokeDashArray(dashType);
        }

        /// <summary>The dash pattern of a line (lengths in line widths): none for a solid line.</summary>
        private double[] GetStrokeDashArray(DashTypes dashType)
        {
            switch (dashType)
            {
                case DashTypes.Dash:
                    return new double[] { 4, 2 };
                case DashTypes.Dot:
                    return new double[] { 1, 2 };
                default:
                    return null;
            }
        }
    }
}
