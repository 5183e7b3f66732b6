/*
 * Builds a Levey–Jennings control chart from a series of results. BuildChart computes the mean,
 * the sample standard deviation and control limits at mean ± n·SD, then collects the indexes of
 * results outside those limits and sets a padded Y range around the limits. BuildDataSeries
 * supplies the result markers plus above/below-range markers, and
 * BuildAverageAndStandardDeviationSeries supplies the mean line and up to three pairs of SD lines
 * through BuildStandardDeviationLineSeries. These iterators run lazily and are materialized with
 * ToArray before everything goes to ChartReportFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.AssayPackageManager.Models;
using NormeRex.Data.Xml;
using NormeRex.Desktop.QualityControl.Model.Helpers;
using NormeRex.Desktop.Shared.Helpers.Extensions;
using NormeRex.Data;

namespace App.ChartReports
{
    static class LeveyJenningsChartBuilder
    {
        /// <summary>
        /// The multiplier sets the control limits at any value, but SD reference lines are drawn
        /// only for its first three steps; indexesOfRejections reports the points flagged by those
        /// limits.
        /// </summary>
        public static BaseReportElement BuildChart(int nStandardDeviationsToPlot, string sampleName, double[] yAxisDefinitionTable, bool stripReportModifications, ChartCustomization axisCustomization, out int[] indexesOfRejections)
        {
            // LINQ Average throws on an empty array, so at least one result is required.
            double average = yAxisDefinitionTable.Average();
            double standardDeviation = yAxisDefinitionTable.SampleStandardDeviation();

            // These four values feed only the fallback padding below; the limits are still what
            // bound the axis.
            List<double> values = new List<double>();
            values.Add(yAxisDefinitionTable.Min());
            values.Add(yAxisDefinitionTable.Max());

            // Worked case: average 10, SD 2 and multiplier 2 give limits 14 and 6, padding 0.8,
            // and an axis from 5.2 to 14.8.
            double upperLimitOfStandardDeviation = average + standardDeviation * nStandardDeviationsToPlot;
            double lowerLimitOfStandardDeviation = average - standardDeviation * nStandardDeviationsToPlot;

            values.Add(upperLimitOfStandardDeviation);
            values.Add(lowerLimitOfStandardDeviation);

            //+ 10% for Min and Max point values
            double yAxisSpace10Percent = Math.Abs(upperLimitOfStandardDeviation - lowerLimitOfStandardDeviation) * 0.1;
            // Equal limits (a multiplier of zero, or all results equal) would leave the axis no
            // height, so the results' spread, else a tenth of the mean, else 1 pads it instead.
            if (yAxisSpace10Percent == 0)
            {
                // For example, results 2 to 4 with a multiplier of zero give padding 0.2.
                yAxisSpace10Percent = Math.Abs(values.Max() - values.Min()) * 0.1;
            }
            if (yAxisSpace10Percent == 0)
            {
                yAxisSpace10Percent = Math.Abs(average) * 0.1;
            }
            if (yAxisSpace10Percent == 0)
            {
                yAxisSpace10Percent = 1;
            }

            // The axis is bounded by the padded limits, not by the data, so a rejected result can
            // lie beyond MinY or MaxY; BuildDataSeries also marks such points on the limit itself.
            double minValue = lowerLimitOfStandardDeviation - yAxisSpace10Percent;
            double maxValue = upperLimitOfStandardDeviation + yAxisSpace10Percent;

            //indexes of rejected points
            int[] maxRejections = yAxisDefinitionTable.IndexesWhere((y) => { return y > upperLimitOfStandardDeviation; }).ToArray();
            int[] minRejecions = yAxisDefinitionTable.IndexesWhere((y) => { return y < lowerLimitOfStandardDeviation; }).ToArray();
            
            // Above-limit indexes come first and below-limit ones after, not merged into index
            // order.
            indexesOfRejections = maxRejections.Concat(minRejecions).ToArray();

            string yAxisTitle = "Result";
            
            if (!String.IsNullOrEmpty(sampleName))
            {
                yAxisTitle = sampleName;
            }

            // Below-limit indexes go in as the negative rejections and above-limit ones as the
            // positive, matching BuildDataSeries' parameter order.
            ReportChartSeries[] dataSeries = BuildDataSeries(yAxisDefinitionTable, minRejecions, maxRejections, lowerLimitOfStandardDeviation, upperLimitOfStandardDeviation).ToArray();
            ReportChartSeries[] averageAndStandardDeviationSeries = BuildAverageAndStandardDeviationSeries(yAxisDefinitionTable, average, standardDeviation, nStandardDeviationsToPlot).ToArray();

            // MaxX equals the result count because X positions run from 1 to the count.
            BaseReportElement reportElement = ChartReportFactory.BuildChart(new ChartReportFactory.ChartReportInput
            {
                ObservationName = sampleName,
                ChartTitle = "Levey–Jennings",
                YAxisTitle = yAxisTitle,
                MaxX = (int)yAxisDefinitionTable.LongLength,
                MinY = minValue,
                MaxY = maxValue,
                ChartSeries = dataSeries.Concat(averageAndStandardDeviationSeries).ToArray(),
                NonMTASpecificReport = stripReportModifications,
                Chart = axisCustomization
            });

            return reportElement;
        }

        private static IEnumerable<ReportChartSeries> BuildDataSeries(double[] yAxisDefinitionTable, int[] indexesOfNegativeRejections, int[] indexesOfPositiveRejections, double lowerLimitOfStandardDeviation, double upperLimitOfStandardDeviation)
        {
            List<ReportChartSeriesPoint> lineSeriesPoints = new List<ReportChartSeriesPoint>();
            List<ReportChartSeriesPoint> belowRangeSeriesPoints = new List<ReportChartSeriesPoint>();
            List<ReportChartSeriesPoint> aboveRangeSeriesPoints = new List<ReportChartSeriesPoint>();

            // Each point's X label is its 1-based position as a string, so index 0 is plotted at
            // "1".
            for (int i = 0; i < (int)yAxisDefinitionTable.LongLength; i++)
            {
                // Add all the points as standard points on a line series.
                lineSeriesPoints.Add(new ReportChartSeriesPoint { X = (i + 1).ToString(), Y = yAxisDefinitionTable[i] });

                // If this is either an above range or below range we need to add this value to the appropriate series.
                if (indexesOfNegativeRejections.Any(c => { return c == i; }))
                {
                    // The marker takes the limit value, not the result, so the triangle sits on
                    // the limit line.
                    belowRangeSeriesPoints.Add(new ReportChartSeriesPoint { X = (i + 1).ToString(), Y = lowerLimitOfStandardDeviation });
                }
                else if (indexesOfPositiveRejections.Any(c => { return c == i; }))
                {
                    aboveRangeSeriesPoints.Add(new ReportChartSeriesPoint { X = (i + 1).ToString(), Y = upperLimitOfStandardDeviation });
                }
            }

            // Add the complete range.
            yield return ChartReportFactory.CreateMarkerSeries("Data", "Blue", "Blue", lineSeriesPoints.ToArray());

            // The range series are yielded only when they have points, so their legend entries
            // appear only when something was rejected.
            if (aboveRangeSeriesPoints.Any())
            {
                // Add the above range, these should indicate that in the chart legend.
                yield return ChartReportFactory.CreateStockImageSeries(StockImageType.Triangle, "Above Range", aboveRangeSeriesPoints.ToArray());
            }

            if (belowRangeSeriesPoints.Any())
            {
                // Add the below range, these should indicate that in the chart legend.
                yield return ChartReportFactory.CreateStockImageSeries(StockImageType.TriangleDown, "Below Range", belowRangeSeriesPoints.ToArray());
            }
        }

        /// <summary>
        /// The mean line is always yielded first; for nsd 2 the output is Mean, +1, -1, +2, -2,
        /// five series in all, and any nsd above 3 still draws only three pairs.
        /// </summary>
        private static IEnumerable<ReportChartSeries> BuildAverageAndStandardDeviationSeries(double[] yAxisDefinitionTable, double average, double standardDeviation, int nsd)
        {
            // Average Series
            yield return ChartReportFactory.CreateDashedLineSeries(1, (int)yAxisDefinitionTable.LongLength, average, "Mean", "Black", ReportChartSeriesAppearanceLineDashType.Solid);

            // 1 Standard Deviation Series
            if (nsd >= 1)
            {
                foreach (var item in BuildStandardDeviationLineSeries(1, (int)yAxisDefinitionTable.LongLength, average, standardDeviation, 1, ReportChartSeriesAppearanceLineDashType.Dot))
                {
                    yield return item;
                }
            }

            // 2 Standard Deviation Series
            if (nsd >= 2)
            {
                foreach (var item in BuildStandardDeviationLineSeries(1, (int)yAxisDefinitionTable.LongLength, average, standardDeviation, 2, ReportChartSeriesAppearanceLineDashType.Dash))
                {
                    yield return item;
                }
            }

            // 3 Standard Deviation Series
            if (nsd >= 3)
            {
                foreach (var item in BuildStandardDeviationLineSeries(1, (int)yAxisDefinitionTable.LongLength, average, standardDeviation, 3, ReportChartSeriesAppearanceLineDashType.DashDot))
                {
                    yield return item;
                }
            }

        }

        /// <summary>
        /// Yields the upper line first and then the lower, both spanning startX to endX, labelled
        /// for example "+2 * SD" and "-2 * SD".
        /// </summary>
        private static IEnumerable<ReportChartSeries> BuildStandardDeviationLineSeries(int startX, int endX, double average, double standardDeviation, int positiveNegativeSdCount, ReportChartSeriesAppearanceLineDashType dashType)
        {
            // One above
            yield return ChartReportFactory.CreateDashedLineSeries(startX, endX, average + positiveNegativeSdCount * standardDeviation, String.Format("+{0} * SD", positiveNegativeSdCount), "Red", dashType);

            // One below
            yield return ChartReportFactory.CreateDashedLineSeries(startX, endX, average - positiveNegativeSdCount * standardDeviation, String.Format("-{0} * SD", positiveNegativeSdCount), "Red", dashType);
        }


    }
}
