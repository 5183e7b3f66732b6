/*
 * Builds a CUSUM chart report from a series of measurements. CreateCusumChart can replace the
 * target k with the data mean, takes the sample standard deviation, computes upper and lower
 * cumulative sums with half a standard deviation of slack, and returns the indexes whose sums pass
 * plus or minus overLimit times sigma. It then pads the y range around the sums and limits and
 * hands two limit lines and two marker series to ChartReportFactory.BuildChart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.QualityControl.Model.Helpers;
namespace App.ChartReports
{
    #region CUSUM
    internal class CusumChartBuilder
    {
        /// <summary>
        /// this is a combination for all data points
        /// </summary>
        public static BaseReportElement CreateCusumChart(Boolean calculateMean, double k, double overLimit, string specimen, double[] data, bool nonMTASpecificReport, ChartCustomization customization, out int[] indexesOutOfSigma)
        {
            // The zero placeholder only fixes the anonymous type's shape so the reassignment below
            // compiles; its values are never read.
            var m = new { LimitHigh = 0d, LimitLow = 0d };

            #region create baseline and cumulativeSum.Data.points
            // When calculateMean is true the caller's k is discarded; Average throws on an empty
            // array.
            if (calculateMean)
                k = data.Average();

            var sigma = StatisticHelpers.SampleStandardDeviation(data);
            // Worked example: overLimit 4 and sigma 2 give limits of plus and minus 8.
            var threshold = overLimit * sigma;

            m = new { LimitHigh = threshold, LimitLow = -threshold };

            var halfsigma = sigma / 2d;
            // ToArray runs the lazy CUSUM iterator once, so the index scan, the y range and the
            // series all read the same sums.
            var points = CUSUM(data, k, halfsigma, 0).ToArray();

            // Identify points out of sigma
            indexesOutOfSigma = points.IndexesWhere(p => p.Item1 > m.LimitHigh || p.Item1 < m.LimitLow || p.Item2 > m.LimitHigh || p.Item2 < m.LimitLow).ToArray();

            #endregion create baseline and cumulativeSum.Data.points
            double minY;
            double maxY;
            GetMinMaxCUSUMValues(points, threshold, out minY, out maxY);
            var yTitle = "Cumulative Sum";
            if (!string.IsNullOrEmpty(specimen)) yTitle = string.Format("{0}\n[{1}]", yTitle, specimen);

            var result = ChartReportFactory.BuildChart(new ChartReportFactory.ChartReportInput()
            {
                ObservationName = specimen,
                ChartTitle = "CUSUM",
                YAxisTitle = yTitle,
                MaxX = data.Length,
                MinY = minY,
                MaxY = maxY,
                ChartSeries = CreatChartSeries(points, threshold).ToArray(),
                NonMTASpecificReport = nonMTASpecificReport,
                Chart = customization
            });
            return result;
        }

        /// <summary>
        /// The range takes in both sums and both limits, so the limit lines stay in view even when
        /// every sum is near zero; Min and Max throw if points is empty.
        /// </summary>
        static void GetMinMaxCUSUMValues(Tuple<double, double>[] points, double threshold, out double minY, out double maxY)
        {
            var allY = new List<double>();
            var positiveC = points.Select(p => p.Item1).ToArray();
            var negativeC = points.Select(p => p.Item2).ToArray();

            allY.Add(positiveC.Min());
            allY.Add(positiveC.Max());

            allY.Add(negativeC.Min());
            allY.Add(negativeC.Max());

            allY.Add(threshold);
            allY.Add(0 - threshold);


            minY = allY.Min();
            maxY = allY.Max();

            //bring y-axis min and max a little bit to top and bottom
            var delta = Math.Abs(maxY - minY) * .10;
            // Worked example: values spanning -8 to 10 give delta 1.8 and an axis from -9.8 to
            // 11.8.
            minY = minY - delta;
            maxY = maxY + delta;
        }
        #region CUSUM algorithm

        /*
         * CUSUM - Cumulative Sum chart
            finds the corresponding cumulative sum chart for the sample
            measurements in data
            
            Input variables:
            data: measurements
            target: target value to detect
            sigma: allowed slack around the target
            initialSum: starting value of both sums
            
            Results:
            pairs with the calculated positive and negative sums */

        static IEnumerable<Tuple<double, double>> CUSUM(IEnumerable<double> data, double target, double sigma, double initialSum)
        {
            double prevC1 = initialSum, prevC2 = initialSum;
            foreach (var d in data)
            {
                // The upper sum grows only while values exceed target plus slack and is clamped at
                // zero; the lower sum mirrors it and never rises above zero. With target 10 and
                // slack 1, d = 13 gives c1 = 2, then d = 10 gives c1 = max(0, 10 - 11 + 2) = 1,
                // while c2 stays 0.
                double c1 = Math.Max(0, d - (target + sigma) + prevC1);
                double c2 = Math.Min(0, d - (target - sigma) + prevC2);
                yield return new Tuple<double, double>(c1, c2);
                // Each sum carries into the next point, which makes the chart cumulative.
                prevC1 = c1;
                prevC2 = c2;
            }
        }

        /// <summary>
        /// delta is the threshold; limit lines span 1 to points.Length to match the 1-based X
        /// labels of the marker series.
        /// </summary>
        static IEnumerable<ReportChartSeries> CreatChartSeries(Tuple<double, double>[] points, double delta)
        {
            foreach (var series in CreateLimitSeries(1, points.Length, delta, ReportChartSeriesAppearanceLineDashType.Dot, "Red"))
                yield return series;

            var upperDelta = points.Select(p => p.Item1);

            var lowerDelta = points.Select(p => p.Item2);

            yield return ChartReportFactory.CreateMarkerSeries("C +", "Blue", "Blue", upperDelta.Select((y, i) => new ReportChartSeriesPoint { X = (i + 1).ToString(), Y = y }).ToArray());
            yield return ChartReportFactory.CreateMarkerSeries("C -", "Green", "Green", lowerDelta.Select((y, i) => new ReportChartSeriesPoint { X = (i + 1).ToString(), Y = y }).ToArray());
        }

        static IEnumerable<ReportChartSeries> CreateLimitSeries(int firstIndex, int lastIndex, double delta, ReportChartSeriesAppearanceLineDashType dashType, string color)
        {
            yield return ChartReportFactory.CreateDashedLineSeries(firstIndex, lastIndex, delta, "Upper CUSUM", color, dashType);
            // The lower limit mirrors the upper one with the same color and dash style.
            yield return ChartReportFactory.CreateDashedLineSeries(firstIndex, lastIndex, 0 - delta, "Lower CUSUM", color, dashType);
        }
        #endregion
    }
    #endregion
}
