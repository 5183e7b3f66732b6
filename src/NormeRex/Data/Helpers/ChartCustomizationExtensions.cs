/*
 * Builds and fills chart customization objects. CreateChartCustomization supplies defaults for
 * each chart type. FillCustomizationFromReportChart then overlays only the settings that a
 * ReportChart explicitly carries, first the general ones and then each of its two axes. Each
 * copied flag also sets the matching Specified property on the target, and numbers are stored as
 * invariant-culture strings.
 */
using System;
using System.Globalization;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Helpers
{
    public static class ChartCustomizationExtensions
    {
        /// <summary>
        /// Titles, axis scales and major horizontal grid lines are shown for every type. Histograms
        /// hide legends, and histograms and XY plots hide vertical grid lines. Properties not set
        /// here keep the type's own defaults.
        /// </summary>
        public static ChartCustomization CreateChartCustomization(this CustomizableChartType chartType)
        {
            return new ChartCustomization
            {
                ShowLegends = chartType != CustomizableChartType.Histogram,
                ShowTitle = true,
                ShowVerticalGridLinesMajor = chartType != CustomizableChartType.XYPlot && chartType != CustomizableChartType.Histogram,
                ShowVerticalGridLinesMinor = chartType != CustomizableChartType.XYPlot && chartType != CustomizableChartType.Histogram,
                ShowHorizontalGridLinesMajor = true,
                ShowXAxisTitle = true,
                ShowYAxisTitle = true,
                ShowXAxisScale = true,
                ShowYAxisScale = true
            };
        }

        /// <summary>
        /// Axis[0] is read as the horizontal axis and Axis[1] as the vertical one, so the chart
        /// must hold at least two axes.
        /// </summary>
        public static void FillCustomizationFromReportChart(this ReportChart chart, ChartCustomization chartCustomization)
        {
            FillGeneralSettings(chart, chartCustomization);
            FillAxisSettings(chart.Axis[0], chartCustomization, false);
            FillAxisSettings(chart.Axis[1], chartCustomization, true);
        }

        private static void FillGeneralSettings(ReportChart sourceChart, ChartCustomization target)
        {
            // Each block copies a value only when the source's Specified flag is set, and it sets
            // the target's flag too; unspecified settings keep the target's current value.
            if (sourceChart.HorizontalAxisCrossesSpecified)
            {
                // The cast goes by underlying numeric value, so both enums must number their
                // matching members the same way.
                target.HorizontalAxisCrosses = (CurveFitAxisCrosses)sourceChart.HorizontalAxisCrosses;
                target.HorizontalAxisCrossesSpecified = true;
            }

            if (sourceChart.VerticalAxisCrossesSpecified)
            {
                target.VerticalAxisCrosses = (CurveFitAxisCrosses)sourceChart.VerticalAxisCrosses;
                target.VerticalAxisCrossesSpecified = true;
            }

            if (sourceChart.ShowTitleSpecified)
            {
                target.ShowTitle = sourceChart.ShowTitle;
                target.ShowTitleSpecified = true;
            }

            if (sourceChart.ShowLegendsSpecified)
            {
                target.ShowLegendsSpecified = true;
                target.ShowLegends = sourceChart.ShowLegends;
            }

            if (sourceChart.ShowBorderSpecified)
            {
                target.ShowBorderSpecified = true;
                target.ShowBorder = sourceChart.ShowBorder;
            }

            // A height of exactly "345pt" or a width of exactly "auto" is not copied, which leaves
            // the target's value in place; String.Equals here compares ordinally and is
            // case-sensitive.
            if (!String.IsNullOrEmpty(sourceChart.Height))
            {
                if (!String.Equals(sourceChart.Height, "345pt"))
                    target.ChartHeight = sourceChart.Height;
            }
            if (!String.IsNullOrEmpty(sourceChart.Width))
            {
                if (!String.Equals(sourceChart.Width, "auto"))
                    target.ChartWidth = sourceChart.Width;
            }
            // Zero is not copied; any other value, such as 2.5, is stored as "2.5".
            if (sourceChart.VerticalAxisCrossesValue != 0d)
                target.VerticalAxisCrossesValue = FormatDouble(sourceChart.VerticalAxisCrossesValue);
            if (sourceChart.HorizontalAxisCrossesValue != 0d)
                target.HorizontalAxisCrossesValue = FormatDouble(sourceChart.HorizontalAxisCrossesValue);
        }

        /// <summary>
        /// When isVerticalAxis is true, each value goes to the Y settings, and when it is false, to
        /// the X settings.
        /// </summary>
        private static void FillAxisSettings(ReportChartAxis sourceChartAxis, ChartCustomization chartCustomization, bool isVerticalAxis)
        {
            if (sourceChartAxis.MajorUnitsSpecified)
            {
                if (isVerticalAxis)
                    chartCustomization.YAxisMajorUnits = FormatDouble(sourceChartAxis.MajorUnits);
                else
                    chartCustomization.XAxisMajorUnits = FormatDouble(sourceChartAxis.MajorUnits);
            }

            if (sourceChartAxis.MinorUnitsSpecified)
            {
                if (isVerticalAxis)
                    chartCustomization.YAxisMinorUnits = FormatDouble(sourceChartAxis.MinorUnits);
                else
                    chartCustomization.XAxisMinorUnits = FormatDouble(sourceChartAxis.MinorUnits);
            }

            // A null or empty format leaves the target's format unchanged.
            if (!String.IsNullOrEmpty(sourceChartAxis.NumberFormat))
            {
                if (isVerticalAxis)
                    chartCustomization.YAxisNumberFormat = sourceChartAxis.NumberFormat;
                else
                    chartCustomization.XAxisNumberFormat = sourceChartAxis.NumberFormat;
            }
            
            if (sourceChartAxis.ShowTitleSpecified)
            {
                if (isVerticalAxis)
                {
                    chartCustomization.ShowYAxisTitleSpecified = true;
                    chartCustomization.ShowYAxisTitle = sourceChartAxis.ShowTitle;
                }
                else
                {
                    chartCustomization.ShowXAxisTitleSpecified = true;
                    chartCustomization.ShowXAxisTitle = sourceChartAxis.ShowTitle;
                }
            }
            if (sourceChartAxis.ShowScaleSpecified)
            {
                if (isVerticalAxis)
                {
                    chartCustomization.ShowYAxisScale = sourceChartAxis.ShowScale;
                    chartCustomization.ShowYAxisScaleSpecified = true;
                }
                else
                {
                    chartCustomization.ShowXAxisScale = sourceChartAxis.ShowScale;
                    chartCustomization.ShowXAxisScaleSpecified = true;
                }
            }

            // Grid lines read from the vertical axis are stored as horizontal grid lines, and
            // those from the horizontal axis as vertical ones.
            if (sourceChartAxis.ShowGridLinesMajorSpecified)
            {
                if (isVerticalAxis)
                {
                    chartCustomization.ShowHorizontalGridLinesMajor = sourceChartAxis.ShowGridLinesMajor;
                    chartCustomization.ShowHorizontalGridLinesMajorSpecified = true;
                }
                else
                {
                    chartCustomization.ShowVerticalGridLinesMajor = sourceChartAxis.ShowGridLinesMajor;
                    chartCustomization.ShowVerticalGridLinesMajorSpecified = true;
                }
            }
            
            if (sourceChartAxis.ShowGridLinesMinorSpecified)
            {
                if (isVerticalAxis)
                {
                    chartCustomization.ShowHorizontalGridLinesMinor = sourceChartAxis.ShowGridLinesMinor;
                    chartCustomization.ShowHorizontalGridLinesMinorSpecified = true;
                }
                else
                {
                    chartCustomization.ShowVerticalGridLinesMinor = sourceChartAxis.ShowGridLinesMinor;
                    chartCustomization.ShowVerticalGridLinesMinorSpecified = true;
                }
            }

            if (sourceChartAxis.CustomizationMinSpecified)
            {
                if (isVerticalAxis)
                    chartCustomization.YAxisRangeMin = FormatDouble(sourceChartAxis.CustomizationMin);
                else
                    chartCustomization.XAxisRangeMin = FormatDouble(sourceChartAxis.CustomizationMin);
            }

            if (sourceChartAxis.CustomizationMaxSpecified)
            {
                if (isVerticalAxis)
                    chartCustomization.YAxisRangeMax  = FormatDouble(sourceChartAxis.CustomizationMax);
                else
                    chartCustomization.XAxisRangeMax = FormatDouble(sourceChartAxis.CustomizationMax);
            }
        }

        /// <summary>
        /// The invariant culture keeps the text independent of the current culture: 1234.5 always
        /// becomes "1234.5", never "1234,5".
        /// </summary>
        private static string FormatDouble(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
