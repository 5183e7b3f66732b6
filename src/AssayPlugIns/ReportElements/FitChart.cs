/*
 * Builds the XML "Chart" element for a scatter chart of a curve fit. The chart holds its axes, the
 * fit curve, the calibrator input points and, optionally, averaged points and series supplied by
 * the caller. CreateFitChart assembles it all: BuildAxes yields the X axis and then the Y axis,
 * BuildSeriesCalculatedOrFitLine chooses how the curve is drawn, and BuildDataPoints turns
 * FitPoint lists into Point elements. Points that a log axis cannot show (zero or negative) are
 * dropped, and a log axis only gets positive Min/Max bounds. The forAnalysisControl flag switches
 * between report output (width, FitLine element, series hidden in the exr namespace) and analysis
 * control output (point labels and ids, visible series).
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AssayPlugIns.Analysis;
using AssayPlugIns.Utility;

namespace AssayPlugIns.ReportElements
{
    public static class FitChart
    {
        /// <summary>
        /// The null branches rely on XElement ignoring null content, so each one just leaves that
        /// attribute or element out. The curve series is added only when the fit succeeded. The
        /// calibrator points series is always added, and the average series only when the fit used
        /// averages. Point labels and ids are asked for only for the analysis control, because both
        /// flags are given forAnalysisControl.
        /// </summary>
        public static XElement CreateFitChart(XNamespace xNamespaceExr, MantaFitResult mantaFitResult,
            FitChartSettings chartSettings,
            int numPlates, string calibratorTypeName, string calibratorTypeColour, string targetSheetName = "",
            int chartWidthExcelColumns = 8, IEnumerable<XElement> additionalSeries = null, bool forAnalysisControl = false)
        {
            return new XElement("Chart",
                ReportElementHelpers.NewAttributeId("Chart1"),
                new XAttribute("Type", "ScatterXY"),
                new XAttribute("Title", chartSettings.chartTitle),
                forAnalysisControl ? null : new XAttribute(xNamespaceExr + "Width", chartWidthExcelColumns.ToString()),
                ReportElementHelpers.NewAttributeSheetNameIfSpecified(targetSheetName),
                new XAttribute("LegendPosition", "Top"),
                BuildAxes(mantaFitResult, chartSettings,
                    numPlates,
                    forAnalysisControl),
                forAnalysisControl ? null : new XElement("FitLine",
                    new XAttribute("Type", "Defined")),
                new XElement("Data",
                    mantaFitResult.success ? BuildSeriesCalculatedOrFitLine(xNamespaceExr, mantaFitResult, chartSettings, forAnalysisControl) : null,
                    new XElement("Series",
                        new XAttribute("Name", calibratorTypeName),
                        new XAttribute("Type", "InputPoints"),
                        calibratorTypeColour != "Red" //Red is the default, so don't need it.
                            ? new XElement("Appearance", new XAttribute("MarkerColour", calibratorTypeColour))
                            : null,
                        forAnalysisControl ? null : new XAttribute(xNamespaceExr + "Hidden", "true"),
                        BuildDataPoints(mantaFitResult.dataPointsRepsList, chartSettings, forAnalysisControl, forAnalysisControl)),
                    !mantaFitResult.fittedToAverage
                        ? null
                        : new XElement("Series",
                            new XAttribute("Name", "Average"),
                            new XAttribute("Type", "InputPoints"),
                            new XElement("Appearance", new XAttribute("Marker", "Triangle"),
                                new XAttribute("MarkerColour", "Pink")),
                            forAnalysisControl ? null : new XAttribute(xNamespaceExr + "Hidden", "true"),
                            BuildDataPoints(mantaFitResult.dataPointsAverageList, chartSettings, forAnalysisControl, forAnalysisControl)),
                    additionalSeries));
        }

        private static XElement BuildSeriesCalculatedOrFitLine(XNamespace xNamespaceExr, MantaFitResult mantaFitResult, FitChartSettings chartSettings, bool forAnalysisControl)
        {
            // Report output always uses the line points series. The analysis control gets a
            // calculated series only when the fit is not "Cubic Spline" and neither data axis is
            // logged. For example, an analysis control fit with LogDataX set falls through to
            // BuildFitLineSeries.
            bool createCalculatedSeries;
            if (forAnalysisControl)
            {
                if (mantaFitResult.mantaFit.FitName == "Cubic Spline")
                    createCalculatedSeries = false; //Cubic spline is not supported in Designer, so use a fit line (created from SplineX, SplineY).

                else if (mantaFitResult.mantaFit.LogDataX || mantaFitResult.mantaFit.LogDataY)
                    createCalculatedSeries = false; //Using a 'Calculated' series to show the Curve Fit line is not compatible with Auto Range.
                else
                    createCalculatedSeries = true;
            }
            else
                createCalculatedSeries = false;

            if (createCalculatedSeries)
                return BuildCalculatedSeries(mantaFitResult, chartSettings);
            else
                return BuildFitLineSeries(xNamespaceExr, mantaFitResult, chartSettings, forAnalysisControl);
        }

        private static XElement BuildCalculatedSeries(MantaFitResult result, FitChartSettings chartSettings)
        {
            // The series is built from the fit object itself and named with the settings' fit line
            // title.
            return MantaFit.BuildCalculatedSeries(result.mantaFit, chartSettings.fitLineTitle, false, null);
        }

        /// <summary>
        /// Convenience overload that takes the log flags from the chart settings.
        /// </summary>
        public static IEnumerable<XElement> BuildDataPoints(List<FitPoint> dataPoints, FitChartSettings chartSettings, bool includeLabel = false, bool includeId = false)
        {
            return BuildDataPoints(dataPoints, chartSettings.isXAxisLog, chartSettings.isYAxisLog, includeLabel, includeId);
        }

        /// <summary>
        /// This is a lazy iterator. Filtering and element creation run only when the result is
        /// enumerated, which here happens when the enclosing XElement takes it as content.
        /// </summary>
        public static IEnumerable<XElement> BuildDataPoints(List<FitPoint> dataPoints, bool isXAxisLog, bool isYAxisLog, bool includeLabel = false, bool includeId = false)
        {
            foreach (var point in dataPoints)
            {
                // A point whose value cannot be placed on a log axis gets no Point element at all.
                if (!CheckPointInclusion(point, isXAxisLog, isYAxisLog))
                    continue;

                // An empty or null label or id is not written, even when it is asked for, so no
                // blank attribute appears.
                var pointIncludeLabel = includeLabel && !string.IsNullOrEmpty(point.Label);
                var pointIncludeId = includeId && !string.IsNullOrEmpty(point.Id);
                // X and Y are written through ReportXmlBuilder.FormatDataPointValue, so all point
                // values share one text format.
                yield return new XElement("Point",
                    new XAttribute("X", ReportXmlBuilder.FormatDataPointValue(point.X)),
                    new XAttribute("Y", ReportXmlBuilder.FormatDataPointValue(point.Y)),
                    pointIncludeLabel ? new XAttribute("Label", point.Label) : null,
                    pointIncludeId ? ReportElementHelpers.NewAttributeId(point.Id) : null);
            }
        }

        /// <summary>
        /// Overload that reads the log flags from the chart settings.
        /// </summary>
        private static bool CheckPointInclusion(FitPoint point, FitChartSettings chartSettings)
        {
            return CheckPointInclusion(point, chartSettings.isXAxisLog, chartSettings.isYAxisLog);
        }
        /// <summary>
        /// The rule is that a point is dropped when X &lt;= 0 on a log X axis or Y &lt;= 0 on a log
        /// Y axis. For example, (5, -1) is dropped when the Y axis is log and kept when it is
        /// linear, and (0, 3) is dropped only when the X axis is log.
        /// </summary>
        private static bool CheckPointInclusion(FitPoint point, bool isXAxisLog, bool isYAxisLog)
        {
            if (isXAxisLog && (point.X <= 0))
                return false; //skip this point - can't use as it has a 0 value for Log axis.
            if (isYAxisLog && (point.Y <= 0))
                return false; //skip this point - can't use as it has a 0 value for Log axis.
            return true;
        }

        /// <summary>
        /// The axes are yielded in a fixed order, X first and then Y. An auto ranged axis gets no
        /// Min/Max attributes. A fixed axis starts from values taken from the fit result, and any
        /// fixed setting that is not NaN replaces them.
        /// </summary>
        private static IEnumerable<XElement> BuildAxes(MantaFitResult result, FitChartSettings chartSettings, int numPlates, bool forAnalysisControl)
        {
            if (chartSettings.autoRangeXAxis)
            {
                yield return NewXElementAxis("X", chartSettings.isXAxisLog, chartSettings.xAxisTitle);
            }
            else
            {
                // x1 and x2 may come in either order, so they are sorted here. For example, x1 =
                // 100 and x2 = 1 give xMin = 1 and xMax = 100, and a fixedMaxX of 50 would then
                // make xMax 50.
                var xMin = result.x1 < result.x2 ? result.x1 : result.x2;
                var xMax = result.x1 > result.x2 ? result.x1 : result.x2;

                //Fixed Min/Max values over-ride the calculated ones when specified (NaN means not specified).
                if (!double.IsNaN(chartSettings.fixedMinX))
                {
                    xMin = chartSettings.fixedMinX;
                }
                if (!double.IsNaN(chartSettings.fixedMaxX))
                {
                    xMax = chartSettings.fixedMaxX;
                }

                yield return NewXElementAxis("X", chartSettings.isXAxisLog, chartSettings.xAxisTitle,
                    xMin, xMax);
            }

            var yAxisTitle = chartSettings.yAxisTitle;

            // With several plates, the report's Y title gets a second line naming the plate that
            // holds the standard. A value of -1 means no such plate, and the analysis control
            // title stays unchanged.
            if (numPlates > 1)
            {
                if (result.plateNumWithStandardOn != -1)
                {
                    if (!forAnalysisControl)
                        yAxisTitle += string.Format("\n{0}", AnalysisPlugInBase.GetContainerReferenceForUser(result.plateNumWithStandardOn));
                }
            }

            // A null replicate list falls back to an auto ranged Y axis, because there are no
            // values to take a range from.
            if (chartSettings.autoRangeYAxis || (result.dataPointsRepsList == null))
            {
                yield return NewXElementAxis("Y", chartSettings.isYAxisLog, yAxisTitle);
            }
            else
            {
                // The Y range covers every replicate point, including points that BuildDataPoints
                // drops on a log axis. BuildMinMax then leaves out non-positive bounds. For
                // example, Y values 0, 2 and 8 on a log axis give yMin = 0, which is not written,
                // and Max = 8.
                var yValues = result.dataPointsRepsList.Select(point => point.Y);
                var yMin = yValues.Min();
                var yMax = yValues.Max();

                //Fixed Min/Max values over-ride the calculated ones when specified (NaN means not specified).
                if (!double.IsNaN(chartSettings.fixedMinY))
                {
                    yMin = chartSettings.fixedMinY;
                }
                if (!double.IsNaN(chartSettings.fixedMaxY))
                {
                    yMax = chartSettings.fixedMaxY;
                }

                yield return NewXElementAxis("Y", chartSettings.isYAxisLog, yAxisTitle,
                    yMin, yMax);
            }
        }

        /// <summary>
        /// The curve is drawn from the fit result's precomputed line points, which are added as the
        /// series content unchanged. The series is hidden in the report output.
        /// </summary>
        private static XElement BuildFitLineSeries(XNamespace xNamespaceExr, MantaFitResult result, FitChartSettings chartSettings, bool forAnalysisControl)
        {
            return new XElement("Series",
                new XAttribute("Name", chartSettings.fitLineTitle),
                new XAttribute("Type", "FitLine"),
                forAnalysisControl ? null : new XAttribute(xNamespaceExr + "Hidden", "true"),
                result.linePoints);
        }

        /// <summary>
        /// A series of scatter points (the point elements given), as MantaFitPlugInBase's points on curve use it:
        /// its marker, the marker's colour (its name, and its HTML colour for the analysis control) and size, a line
        /// between the points when asked, hidden in the report when asked.
        /// </summary>
        public static XElement CreateScatterChartSeries(MantaFitResult mantaFitResult, string title, string marker, string markerColour,
            IEnumerable<XElement> points, bool hidden, int lineWidth, int markerWidth, int markerHeight, int markerBorderWidth,
            string markerColourHtml, bool showLine, bool smooth, string colourSettingsId)
        {
            // LineWidth is written only when the line is shown, and Smooth only when it is true.
            // The hidden flag uses ReportElementHelpers.XNamespaceExr rather than a namespace
            // passed in by the caller.
            return new XElement("Series",
                new XAttribute("Name", title),
                new XAttribute("Type", "InputPoints"),
                new XElement("Appearance",
                    new XAttribute("Marker", marker),
                    new XAttribute("MarkerColour", markerColour),
                    new XAttribute("MarkerColourHtml", markerColourHtml),
                    new XAttribute("MarkerWidth", markerWidth),
                    new XAttribute("MarkerHeight", markerHeight),
                    new XAttribute("MarkerBorderWidth", markerBorderWidth),
                    new XAttribute("LineShow", showLine ? "true" : "false"),
                    showLine ? new XAttribute("LineWidth", lineWidth) : null,
                    smooth ? new XAttribute("Smooth", "true") : null,
                    new XAttribute("ColourSettings", colourSettingsId)),
                hidden ? new XAttribute(ReportElementHelpers.XNamespaceExr + "Hidden", "true") : null,
                points);
        }

        /// <summary>
        /// This axis has no Min/Max attributes, which is how the auto ranged axes are written.
        /// </summary>
        public static XElement NewXElementAxis(string id, bool isAxisLog, string title)
        {
            return new XElement("Axis",
                ReportElementHelpers.NewAttributeId(id),
                new XAttribute("Type", isAxisLog ? "Log" : "Lin"),
                new XAttribute("Title", title));
        }

        public static XElement NewXElementAxis(string id, bool isAxisLog, string title,
            double min, double max)
        {
            return new XElement("Axis",
                ReportElementHelpers.NewAttributeId(id),
                new XAttribute("Type", isAxisLog ? "Log" : "Lin"),
                new XAttribute("Title", title),
                BuildMinMax(isAxisLog, min, max));
        }

        /// <summary>
        /// A linear axis always gets both bounds as given. A log axis writes each bound only if it
        /// is positive. For example, min = -2 and max = 10 on a log axis give only Max = 10, so the
        /// chart sets the lower bound itself.
        /// </summary>
        private static IEnumerable<XAttribute> BuildMinMax(bool isAxisLog, double min, double max)
        {
            if (!isAxisLog)
            {
                yield return new XAttribute("Min", min);
                yield return new XAttribute("Max", max);
            }
            else
            { //A Log axis can only use positive Min/Max values.
                if (min > 0)
                    yield return new XAttribute("Min", min);
                if (max > 0)
                    yield return new XAttribute("Max", max);
            }
        }
    }
}
