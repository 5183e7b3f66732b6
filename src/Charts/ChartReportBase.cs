/*
 * Turns an observation set's evaluation results into one area chart report element, or into
 * nothing when there are fewer than two results. GetReportElements gathers the padded Y range, the
 * title, the Y axis title and the series that a derived class supplies through GetChartSeries into
 * a ChartContext. CreateChart then builds the X and Y axes, applies the chart customization to the
 * axes and the chart, and sets its size and sheet. Derived classes can change the title, the mean
 * and SD labels, the mean colour and the data range, and they build their lines with CreateSeries
 * and CreateLimitSeries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.ReportConverter;
using NormeRex.Data.Xml;
using NormeRex.Data.Helpers;
using NormeRex.QualityControl;
using NormeRex.QualityControl.Reports;
using NormeRex.Analysis.Expressions;

namespace Charts
{
    internal abstract class ChartReportBase : ChartAxisInfo
    {
        #region Constants

        /// <summary>
        /// Default chart width, which CreateChart replaces with 8 when fixed table formatting is
        /// on.
        /// </summary>
        private const string MaxElementWidth = "4";

        protected const string MeanSeriesName = "Mean";
        protected const string BlackColour = "Black";
        protected const string SdSeriesName = "SD";
        protected const string RedColour = "Red";

        #endregion

        #region Properties

        /// <summary>
        /// Used as the chart title only when Settings.ChartTitle is null or empty.
        /// </summary>
        protected abstract string DefaultTitle { get; }

        protected virtual string MeanLabel => MeanSeriesName;

        protected virtual string MeanColour => BlackColour;

        protected virtual string SdLabel => SdSeriesName;

        #endregion

        #region Constructors

        protected ChartReportBase(ObservationSet observationSet) : base(observationSet)
        {
        }

        #endregion

        #region Methods

        protected abstract IEnumerable<ReportChartSeries> GetChartSeries();

        /// <summary>
        /// Because this is an iterator, nothing here runs until the caller enumerates the result,
        /// and then it yields at most one chart.
        /// </summary>
        public override IEnumerable<BaseReportElement> GetReportElements(ReportStyle style)
        {
            // A chart needs at least two results, so with zero or one the caller gets an empty
            // sequence.
            if (EvaluationResults.Length < 2)
            {
                yield break;
            }

            var chartDataRange = CalculateDataRange();
            var chartTitle = CalculateChartTitle();

            // GetChartSeries is materialised into an array once here; when Settings has no
            // customization, a default one for the QC results chart type is created.
            var chartCreationData = new ChartContext
            {
                ObservationName = Settings.Name,
                ChartTitle = chartTitle,
                YAxisTitle = ResolveYAxisTitle(),
                MaxX = EvaluationResults.Length,
                MinY = chartDataRange.Min,
                MaxY = chartDataRange.Max,
                ChartSeries = GetChartSeries().ToArray(),
                Style = style,
                ChartCustomization = Settings.ChartCustomization ?? ChartCustomizationExtensions.CreateChartCustomization(CustomizableChartType.QCResults)
            };
            yield return CreateChart(chartCreationData);
        }

        #region Private chart helpers

        /// <summary>
        /// A non-empty Settings.ChartTitle takes precedence; otherwise the derived class's
        /// DefaultTitle is used.
        /// </summary>
        private string CalculateChartTitle()
        {
            if (!string.IsNullOrEmpty(Settings.ChartTitle))
            {
                return Settings.ChartTitle;
            }
            return DefaultTitle;
        }

        /// <summary>
        /// Falls back to the literal "Result" when the observation has no name.
        /// </summary>
        protected virtual string ResolveYAxisTitle()
        {
            if (!string.IsNullOrEmpty(Settings.Name))
            {
                return Settings.Name;
            }
            return "Result";
        }

        /// <summary>
        /// The raw range is passed to AxisRange.Pad with 0.1 before it becomes the Y axis minimum
        /// and maximum.
        /// </summary>
        private AxisRange CalculateDataRange()
        {
            return AxisRange.Pad(ComputeDataRange(), 0.1);
        }

        protected virtual AxisRange ComputeDataRange()
        {
            // When DataRange has an infinite or NaN bound, the range is rebuilt from
            // EvaluationResults; otherwise DataRange is used as it is.
            return DataRange.IsInfiniteOrNaN ? AxisRange.GetFromEnumerable(EvaluationResults) : DataRange;
        }

        private BaseReportElement CreateChart(ChartContext chartData)
        {
            var axis = new ReportChartAxis[]
            {
                CreateReportXAxis(chartData),
                CreateReportYAxis(chartData)
            };
            // The two calls differ only in the final flag: false for the X axis at index 0 and
            // true for the Y axis at index 1, so the array order must stay as built above.
            ConvertersHelper.ApplyCustomizationToAxis(axis[0], chartData.ChartCustomization, CustomizableChartType.QCResults, false);
            ConvertersHelper.ApplyCustomizationToAxis(axis[1], chartData.ChartCustomization, CustomizableChartType.QCResults, true);

            // The Id joins the observation name, the title and "Chart"; for example, name "Ph" and
            // title "Control Chart" give "PhControl ChartChart".
            var chart = new ReportChart
            {
                Id = chartData.ObservationName + chartData.ChartTitle + "Chart",
                Type = ReportChartType.Area,
                Title = chartData.ChartTitle,
                Axis = axis,
                Data = chartData.ChartSeries,
                FitLine = new ReportChartFitLine { Type = ReportChartFitLineType.InvertedStep },
                LegendPosition = Position.Left,
                LegendPositionSpecified = true,
                CustomizableChartType = CustomizableChartType.QCResults,
                CustomizableChartTypeSpecified = true,
                Width = MaxElementWidth,
                Height = "345pt",
                SheetName = Settings.GetSheetName(chartData.Style.ObservationsArrangement)
            };

            // This runs after the defaults above are set, and the width override below runs after
            // it, so with fixed table formatting the width is 8 whatever the customization set.
            ConvertersHelper.ApplyCustomizationToChart(chart, chartData.ChartCustomization);

            if (chartData.Style.UseFixedTableFormatting)
            {
                chart.Width = "8";
            }

            return chart;
        }

        private ReportChartAxis CreateReportXAxis(ChartContext result)
        {
            // There is one category per result, labelled with integers from 1; for example, 12
            // results give an axis from 1 to 12 with a minor unit of 1.
            return new ReportChartAxis
            {
                Type = ReportChartAxisType.Category,
                Id = ReportChartAxisID.x,
                Title = "Observation",
                Min = 1,
                MinSpecified = true,
                Max = result.MaxX,
                MaxSpecified = true,
                MinorUnitsSpecified = true,
                MinorUnits = 1,
                NumberFormat = "0"
            };
        }

        private ReportChartAxis CreateReportYAxis(ChartContext result)
        {
            // The bounds come from the padded data range in the context; no number format or minor
            // units are set on this axis.
            return new ReportChartAxis
            {
                Type = ReportChartAxisType.Category,
                Id = ReportChartAxisID.y,
                Title = result.YAxisTitle,
                Min = result.MinY,
                MinSpecified = true,
                Max = result.MaxY,
                MaxSpecified = true
            };
        }

        /// <summary>
        /// Builds a marker-free line from points supplied by the caller, with its Hidden flag set,
        /// as for limit series.
        /// </summary>
        protected ReportChartSeries CreateSeries(string seriesName, string linesColour, string markerColour, ReportChartSeriesPoint[] point)
        {
            return new ReportChartSeries
            {
                Type = ReportChartSeriesType.Line,
                Hidden = true,
                HiddenSpecified = true,
                Name = seriesName,
                Appearance = new ReportChartSeriesAppearance
                {
                    Marker = ReportChartSeriesAppearanceMarker.None,
                    MarkerSpecified = true,
                    MarkerColour = markerColour,
                    LineColour = linesColour
                },
                Point = point
            };
        }

        /// <summary>
        /// Draws a horizontal line by joining two points at the same Y value; for example, minX 1,
        /// maxX 20 and a value of 3.5 give points ("1", 3.5) and ("20", 3.5), with X stored as
        /// text.
        /// </summary>
        protected ReportChartSeries CreateLimitSeries(int minX, int maxX, double constantYValue, string name, SeriesStyle lineAttributes)
        {
            var series = new ReportChartSeries
            {
                Type = ReportChartSeriesType.Line,
                Hidden = true,
                HiddenSpecified = true,
                Name = name,
                Appearance = new ReportChartSeriesAppearance
                {
                    Marker = ReportChartSeriesAppearanceMarker.X,
                    MarkerSpecified = true,
                    LineColour = lineAttributes.Color,
                    LineWidth = lineAttributes.LineWidth,
                    LineWidthSpecified = true,
                    LineDashType = lineAttributes.LineDashType,
                    LineDashTypeSpecified = true
                },
                Point = new[]
                {
                    new ReportChartSeriesPoint {X = minX.ToString(), Y = constantYValue},
                    new ReportChartSeriesPoint {X = maxX.ToString(), Y = constantYValue}
                }
            };
            return series;
        }
        #endregion
        #endregion

        /// <summary>
        /// Holds the colour, dash type and width that CreateLimitSeries copies into a series
        /// appearance; the values cannot change after construction.
        /// </summary>
        protected class SeriesStyle
        {
            private readonly string _color;
            private readonly ReportChartSeriesAppearanceLineDashType _lineDashType;
            private readonly double _lineWidth;

            public SeriesStyle(string color, ReportChartSeriesAppearanceLineDashType lineDashType, double lineWidth)
            {
                _color = color;
                _lineDashType = lineDashType;
                _lineWidth = lineWidth;
            }

            public string Color => _color;

            public ReportChartSeriesAppearanceLineDashType LineDashType => _lineDashType;

            public double LineWidth => _lineWidth;
        }
    }
}
