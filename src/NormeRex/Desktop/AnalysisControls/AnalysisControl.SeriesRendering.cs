/*
 * Builds chart series from chart definitions: it works out axis ranges from point data and axis
 * limits, turns definition points into DataPoint sequences, packs the usable points into an
 * ErrorDataSeries and hands each series to a renderer chosen by its type. BuildDataSeries is the
 * entry point. It filters the points, fills the data series, optionally builds legend info and
 * then calls RenderSeries, which picks one Render* helper. Each helper wraps its Add* call in a
 * synchronous Dispatcher.Invoke, so the chart is changed on the control's dispatcher thread and
 * the caller waits until that is done. Line and marker looks come from CreateSeriesAppearance and
 * GetPointAppearance, which fall back to default colours and sizes.
 */
namespace NormeRex.Desktop.AnalysisControls { 
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.AnalysisControls.UserControls;
    using SciChart.Charting.Model.DataSeries;
    using NormeRex.Common;
    using SciChart.Core.Extensions;
    using Charting;
    
    public partial class AnalysisControl : UserControl
    {
        #region Private Methods
        /// <summary>
        /// Scans every point of every series, using the X or Y coordinate that matches axis.Id. It
        /// skips NaN and infinite values, and on a non-linear axis it also skips values that are
        /// zero or negative. Explicit axis limits then replace the data extremes. For example, on a
        /// log Y axis with values -1, 0.5 and 20 and no limits, the range is 0.5 to 20 before
        /// ShiftLogRange adjusts it.
        /// </summary>
        private void GetAxisRange(ChartType chart, ChartTypeAxis axis, out double minValue, out double maxValue)
        {
            var isLinear = axis.Type == ChartTypeAxisType.Lin;
            // These start at the opposite extremes so the first accepted value replaces both. If
            // no value qualifies and no limit is set, they reach ShiftLogRange unchanged.
            minValue = Double.MaxValue;
            maxValue = Double.MinValue;
            foreach (var series in chart.Data.Series)
            {
                if (series.Point == null)
                {
                    continue;
                }
                if (!series.Point.Any())
                {
                    continue;
                }

                foreach (var p in series.Point)
                {
                    // After this block control falls through to the X check below, which sends
                    // Y-axis points on to the next point. An axis id other than X or Y adds no
                    // values at all.
                    if (axis.Id == ChartTypeAxisID.Y)
                    {
                        if (!isLinear && p.Y <= 0)
                        {
                            continue;
                        }

                        if (Double.IsNaN(p.Y))
                        {
                            continue;
                        }

                        if (Double.IsInfinity(p.Y))
                        {
                            continue;
                        }

                        minValue = Math.Min(minValue, p.Y);
                        maxValue = Math.Max(maxValue, p.Y);
                    }
                    if (axis.Id != ChartTypeAxisID.X)
                    {
                        continue;
                    }

                    // Logarithmic axes cannot show zero or negative values, so these points are
                    // left out of the range.
                    if (!isLinear && p.X <= 0)
                    {
                        continue;
                    }

                    if (Double.IsNaN(p.X))
                    {
                        continue;
                    }

                    if (Double.IsInfinity(p.X))
                    {
                        continue;
                    }

                    minValue = Math.Min(minValue, p.X);
                    maxValue = Math.Max(maxValue, p.X);
                }
            }
            // A limit is applied only if it is specified and, on a non-linear axis, positive. For
            // example, on a log axis with Min = 0 the data minimum of 0.5 is kept.
            if (axis.MaxSpecified && (isLinear || axis.Max > 0))
            {
                maxValue = axis.Max;
            }
            if (axis.MinSpecified && (isLinear || axis.Min > 0))
            {
                minValue = axis.Min;
            }
            // This runs after the limits are applied, so explicitly set limits are adjusted by the
            // backing coefficient too.
            ShiftLogRange(isLinear, ref maxValue, ref minValue, DefaultVisibilityRangeBackingCoefficient);
        }

        /// <summary>
        /// Returns a deferred query, so every enumeration builds new DataPoint objects from
        /// series.Point. A null point list gives an empty sequence. OrderBy is a stable sort, so
        /// points with the same X keep their input order.
        /// </summary>
        private IEnumerable<DataPoint> GetSeriesPoints(ChartTypeDataSeries series, bool sortByXValue = false)
        {
            var pointsInformation = Enumerable.Empty<DataPoint>();
            if (series.Point != null)
            {
                var points = series.Point.Select(point => new DataPoint(point));
                pointsInformation = sortByXValue
                    ? points.OrderBy(x => x.X)
                    : points;
            }
            return pointsInformation;
        }

        /// <summary>
        /// Parses a comma separated list of point indexes.
        /// </summary>
        private static IEnumerable<int> ParseIndexList(string attribute)
        {
            // Split the string up. If none, then return;
            if (string.IsNullOrEmpty(attribute))
            {
                return new List<int>();
            }
            // A single value skips Split. int.Parse throws on any entry that is not an integer,
            // including the empty entries in input such as "1,,2".
            if (!attribute.Contains(','))
            {
                return new List<int>
                {
                    int.Parse(attribute)
                };
            }

            // For example, "3,7,12" gives 3, 7 and 12, in the order they appear.
            var indexes = attribute.Split(',');
            var pointSeriesIndexes = new List<int>();
            indexes.ForEachDo(index => pointSeriesIndexes.Add(int.Parse(index)));
            return pointSeriesIndexes;
        }

        /// <summary>
        /// Points with a NaN coordinate are dropped, but infinite values are kept. The same
        /// filtered list is stored in PointsInfo and appended to the data series, so their indexes
        /// match. When the legend is shown, its info is built on the dispatcher thread before the
        /// series is rendered.
        /// </summary>
        private void BuildDataSeries(ChartTypeDataSeries series, IEnumerable<DataPoint> pointsInfo, ChartTypeFitLine fitLine)
        {
            var seriesPointsInformation = new List<DataPoint>();
            if (pointsInfo != null)
            {
                seriesPointsInformation = pointsInfo
                    .Where(pi => !double.IsNaN(pi.X) && !double.IsNaN(pi.Y))
                    .ToList();
            }
            // AcceptsUnsortedData allows points to be appended in the order given, since
            // GetSeriesPoints sorts them only when asked.
            var multipleSeries = new ErrorDataSeries
            {
                SeriesName = series.Name,
                PointsInfo = seriesPointsInformation,
                AcceptsUnsortedData = true
            };

            seriesPointsInformation.ForEach(pointInfo =>
                multipleSeries.Append(pointInfo.X, pointInfo.Y));

            // Stays Empty when Chart.LegendShow is false, and renderers receive it unchanged.
            var customSeriesInfo = CustomSeriesInfo.Empty;

            if (Chart.LegendShow)
            {
                // Invoke is synchronous, so customSeriesInfo has been assigned before RenderSeries
                // reads it.
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    customSeriesInfo = CreateLegendSeriesInfo(series, multipleSeries)));
            }

            RenderSeries(series, fitLine, multipleSeries, customSeriesInfo, seriesPointsInformation);
        }

        /// <summary>
        /// Selects one renderer per series type, and Hidden is inverted into a visibility flag.
        /// Calculated series need a non-null Equation of one of three supported types, otherwise
        /// they throw NotImplementedException. FitLine series need a FitLine element, otherwise
        /// they throw ArgumentException. Series types not listed in the switch are ignored
        /// silently.
        /// </summary>
        private void RenderSeries(ChartTypeDataSeries series, ChartTypeFitLine fitLine, ErrorDataSeries multipleSeries, CustomSeriesInfo customSeriesInfo, List<DataPoint> seriesPointsInformation)
        {
            var seriesIsVisible = !series.Hidden;
            switch (series.Type)
            {
                case ChartTypeDataSeriesType.Calculated:
                {
                    if (series.Equation.Type != Calculated4PlType
                        && series.Equation.Type != Calculated5PlType
                        && series.Equation.Type != LinearRegression)
                    {
                        throw new NotImplementedException($"{series.Equation.Type} calculated series type is not currently supported.");
                    }

                    RenderCalculatedSeries(series, multipleSeries, customSeriesInfo);
                    break;
                }
                case ChartTypeDataSeriesType.FitLine:
                    if (fitLine == null)
                    {
                        throw new ArgumentException("A series of type FitLine has been defined, however, the FitLine element has not be provided.");
                    }

                    RenderFitLineSeries(series, fitLine, multipleSeries, customSeriesInfo, seriesIsVisible);
                    break;

                case ChartTypeDataSeriesType.General:
                    RenderLineSeries(series, multipleSeries, seriesPointsInformation, seriesIsVisible, customSeriesInfo);
                    break;

                case ChartTypeDataSeriesType.Break:
                {
                    RenderScatterSeries(series, multipleSeries, seriesIsVisible, customSeriesInfo);
                    break;
                }

                case ChartTypeDataSeriesType.FillPoint:
                {
                    RenderBandSeries(series, multipleSeries, seriesIsVisible, customSeriesInfo);
                    break;
                }

                case ChartTypeDataSeriesType.InputPoints:
                    // Input points are drawn from the filtered point list, not from the
                    // ErrorDataSeries.
                    RenderPointMarkers(series, seriesPointsInformation, customSeriesInfo);
                    break;

                case ChartTypeDataSeriesType.FillLine:
                case ChartTypeDataSeriesType.Span:
                    // do nothing. The two series are combined in RenderBandSeries method
                    break;
            }
        }

        /// <summary>
        /// Draws the points as markers. The marker look comes from GetPointAppearance and the
        /// colours come from the series name.
        /// </summary>
        private void RenderPointMarkers(ChartTypeDataSeries series, List<DataPoint> seriesPointsInformation,
            CustomSeriesInfo customSeriesInfo)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                var seriesHide = series.Hidden;
                var seriesColours = GenerateColourFromPointSeriesName(series);
                var appearanceWrapper = GetPointAppearance(series);
                AddRenderLineSeries(seriesPointsInformation, appearanceWrapper, seriesColours, series, false
                    , seriesHide, customSeriesInfo);
            }));
        }

        /// <summary>
        /// A Curve fit line is drawn from its equation, and a Spline fit line is drawn as a fitted
        /// line. Any other fit line type draws nothing.
        /// </summary>
        private void RenderFitLineSeries(ChartTypeDataSeries series, ChartTypeFitLine fitLine, ErrorDataSeries multipleSeries,
            CustomSeriesInfo customSeriesInfo, bool isVisible)
        {
            var paint = CreateSeriesAppearance(series);
            switch (fitLine.Type)
            {
                case ChartTypeFitLineType.Curve:
                    RenderEquationLine(series, multipleSeries, paint, isVisible, customSeriesInfo);
                    break;
                case ChartTypeFitLineType.Spline:
                    RenderRegressionLine(series, multipleSeries, paint, isVisible, customSeriesInfo);
                    break;

            }
        }

        /// <summary>
        /// Runs AddLineSeries on the dispatcher thread and blocks until it has finished.
        /// </summary>
        private void RenderEquationLine(ChartTypeDataSeries series, XyDataSeries<double, double> multipleSeries
            , AppearanceWrapper paint, bool isVisible, CustomSeriesInfo customSeriesInfo)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                AddLineSeries(series, multipleSeries, paint, isVisible, customSeriesInfo);
            }));
        }

        /// <summary>
        /// Runs AddFittedLineSeries on the dispatcher thread and blocks until it has finished.
        /// </summary>
        private void RenderRegressionLine(ChartTypeDataSeries series, XyDataSeries<double, double> multipleSeries, AppearanceWrapper paint, bool isVisible, CustomSeriesInfo customSeriesInfo)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                AddFittedLineSeries(series, multipleSeries, paint, isVisible, customSeriesInfo);
            }));
        }

        /// <summary>
        /// Break series are drawn as clustered line series on the dispatcher thread.
        /// </summary>
        private void RenderScatterSeries(ChartTypeDataSeries series, XyDataSeries<double, double> multipleSeries,
            bool isVisible, CustomSeriesInfo customSeriesInfo)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                AddClusteredLineSeries(series, multipleSeries, isVisible, customSeriesInfo);
            }));
        }

        /// <summary>
        /// The area under the line is filled only when SeriesFillArea is non-empty. Unlike the band
        /// renderer, this uses line appearance and passes the point list along.
        /// </summary>
        private void RenderLineSeries(ChartTypeDataSeries series, XyDataSeries<double, double> multipleSeries, List<DataPoint> seriesPointsInformation, bool isVisible, CustomSeriesInfo customSeriesInfo)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                var seriesFillArea = !string.IsNullOrEmpty(series.SeriesFillArea);
                var seriesColours = GenerateColourFromPointSeriesName(series);
                var appearanceWrapper = CreateSeriesAppearance(series);
                AddFillingLineSeries(series, multipleSeries, appearanceWrapper, seriesColours, true, isVisible
                    , seriesFillArea, seriesPointsInformation, customSeriesInfo);
            }));
        }

        /// <summary>
        /// Starts from the line appearance and adds marker settings. Without an Appearance element,
        /// markers are circles in DefaultMarkerColor, with size 5 for InputPoints and
        /// DefaultPointMarkerSize for every other type. With an Appearance element,
        /// ApplyMarkerAppearance applies its settings for the series type.
        /// </summary>
        private AppearanceWrapper GetPointAppearance(ChartTypeDataSeries series)
        {
            var wrapper = CreateSeriesAppearance(series);
            if (series.Appearance == null)
            {
                wrapper.MarkerColor = DefaultMarkerColor;
                wrapper.MarkerSize = series.Type == ChartTypeDataSeriesType.InputPoints
                    ? 5
                    : DefaultPointMarkerSize;
                wrapper.MarkerType = Marker.Circle;
            }
            else
            {
                ApplyMarkerAppearance(series.Appearance, wrapper, series.Type);
            }
            return wrapper;
        }

        /// <summary>
        /// Uses marker appearance and the AddFillingLineSeries overload that takes no point list.
        /// </summary>
        private void RenderBandSeries(ChartTypeDataSeries series, ErrorDataSeries multipleSeries, bool seriesIsVisible, CustomSeriesInfo customSeriesInfo)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                var seriesFillArea = !string.IsNullOrEmpty(series.SeriesFillArea);
                var seriesColours = GenerateColourFromPointSeriesName(series);
                var appearanceWrapper = GetPointAppearance(series);
                AddFillingLineSeries(series, multipleSeries, appearanceWrapper, seriesColours, true, seriesIsVisible
                    , seriesFillArea, customSeriesInfo);
            }));
        }

        /// <summary>
        /// Runs AddCalculatedLineSeries on the dispatcher thread. RenderSeries has already checked
        /// the equation type.
        /// </summary>
        private void RenderCalculatedSeries(ChartTypeDataSeries series, XyDataSeries<double, double> multipleSeries, CustomSeriesInfo customSeriesInfo)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                AddCalculatedLineSeries(series, multipleSeries, customSeriesInfo);
            }));
        }

        /// <summary>
        /// Without an Appearance element, this returns a visible, solid, one-pixel line in
        /// DefaultLineColor. Otherwise the line is shown unless LineShow is specified as false. The
        /// colour is parsed from LineColour, with DefaultLineColor used for an empty string or a
        /// null result. The width is cast to int, so a fractional width such as 2.7 becomes 2. The
        /// marker colour always matches the line colour. ApplyLineDash runs last, after all these
        /// values are set.
        /// </summary>
        private AppearanceWrapper CreateSeriesAppearance(ChartTypeDataSeries series)
        {
            if (series.Appearance == null)
            {
                // The empty dash array gives a solid line.
                return new AppearanceWrapper
                {
                    MarkerColor = DefaultLineColor,
                    LineColor = DefaultLineColor,
                    LineWidth = 1,
                    LineShow = true,
                    LineDashArray = new double[0]
                };
            }

            var appearance = series.Appearance;
            var wrapper = new AppearanceWrapper
            {
                LineShow = !appearance.LineShowSpecified || appearance.LineShow,
                LineColor = !string.IsNullOrEmpty(appearance.LineColour)
                    ? (Color)(ColorConverter.ConvertFromString(appearance.LineColour) ?? DefaultLineColor)
                    : DefaultLineColor,
                LineWidth = appearance.LineWidthSpecified
                    ? (int)appearance.LineWidth
                    : 1,
                MarkerColor = !string.IsNullOrEmpty(appearance.LineColour)
                    ? (Color)(ColorConverter.ConvertFromString(appearance.LineColour) ?? DefaultLineColor)
                    : DefaultLineColor
            };
            ApplyLineDash(series, wrapper);
            return wrapper;
        }
        #endregion
    }
}
