using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AssayPlugIns.ReportElements;
using AssayPlugIns.Utility;
using AssayPlugIns.Utility.LinqExtensions;

namespace AssayPlugIns.Plugins.CusumChart
{
    /// <summary>
    /// The CUSUM (cumulative sum) quality-control chart of a run of readings, as a chart element of the
    /// plug-in's report: the upper and lower sums of the readings' deviations from a target, beyond a
    /// slack of half a standard deviation, against control limits of overLimit standard deviations.
    /// </summary>
    public static class CusumChart
    {
        /// <summary>
        /// With calculateMean the target is the readings' mean and k is not used; otherwise k is the target.
        /// indexesOutOfLimits are the (zero-based) readings whose upper or lower sum lies beyond a limit.
        /// </summary>
        public static XElement CreateCusumChart(bool calculateMean, double k, double overLimit, string specimen, double[] data, out int[] indexesOutOfLimits, string targetSheetName)
        {
            if (calculateMean)
                k = data.Average();

            double sigma = data.SampleStandardDeviation();
            double threshold = overLimit * sigma;

            Tuple<double, double>[] points = CalculateSums(data, k, sigma / 2d).ToArray();

            indexesOutOfLimits = Where.IndexesWhere(points, p => p.Item1 > threshold || p.Item1 < -threshold || p.Item2 > threshold || p.Item2 < -threshold).ToArray();

            // The axis takes in the sums and both limits, with a tenth of the span added above and below.
            var allY = points.Select(p => p.Item1).Concat(points.Select(p => p.Item2)).Concat(new[] { threshold, -threshold }).ToList();
            double delta = Math.Abs(allY.Max() - allY.Min()) * .10;

            string yTitle = "Cumulative Sum";
            if (!string.IsNullOrEmpty(specimen))
                yTitle = string.Format("{0}\n[{1}]", yTitle, specimen);

            return new XElement("Chart",
                ReportElementHelpers.NewAttributeId(specimen + "CUSUMChart"),
                new XAttribute("Type", "ScatterXY"),
                new XAttribute("Title", "CUSUM"),
                new XAttribute("LegendPosition", "Bottom"),
                ReportElementHelpers.NewAttributeSheetNameIfSpecified(targetSheetName),
                new XElement("Axis", ReportElementHelpers.NewAttributeId("X"), new XAttribute("Type", "Lin"), new XAttribute("Title", "Observation"),
                    new XAttribute("Min", 1), new XAttribute("Max", data.Length)),
                new XElement("Axis", ReportElementHelpers.NewAttributeId("Y"), new XAttribute("Type", "Lin"), new XAttribute("Title", yTitle),
                    new XAttribute("Min", ReportXmlBuilder.FormatDataPointValue(allY.Min() - delta)), new XAttribute("Max", ReportXmlBuilder.FormatDataPointValue(allY.Max() + delta))),
                new XElement("Data",
                    CreateLimitSeries(points.Length, threshold, "Upper CUSUM"),
                    CreateLimitSeries(points.Length, -threshold, "Lower CUSUM"),
                    CreateSumSeries("C +", "Blue", points.Select(p => p.Item1)),
                    CreateSumSeries("C -", "Green", points.Select(p => p.Item2))));
        }

        /// <summary>
        /// The upper sum grows only while readings lie above target plus slack and is floored at zero;
        /// the lower sum mirrors it, capped at zero.
        /// </summary>
        static IEnumerable<Tuple<double, double>> CalculateSums(IEnumerable<double> data, double target, double slack)
        {
            double upper = 0, lower = 0;
            foreach (double d in data)
            {
                upper = Math.Max(0, d - (target + slack) + upper);
                lower = Math.Min(0, d - (target - slack) + lower);
                yield return new Tuple<double, double>(upper, lower);
            }
        }

        static XElement CreateLimitSeries(int numPoints, double y, string name)
        {
            return new XElement("Series",
                new XAttribute("Name", name),
                new XAttribute("Type", "General"),
                new XElement("Appearance", new XAttribute("LineShow", "true"), new XAttribute("LineColour", "Red"), new XAttribute("LineDashType", "Dot"), new XAttribute("Marker", "None")),
                ReportXmlBuilder.CreateDataPointElement(1, y),
                ReportXmlBuilder.CreateDataPointElement(numPoints, y));
        }

        // X is the reading's number, from 1.
        static XElement CreateSumSeries(string name, string colour, IEnumerable<double> sums)
        {
            return new XElement("Series",
                new XAttribute("Name", name),
                new XAttribute("Type", "General"),
                new XElement("Appearance", new XAttribute("LineShow", "true"), new XAttribute("LineColour", colour), new XAttribute("MarkerColour", colour)),
                sums.Select((y, i) => ReportXmlBuilder.CreateDataPointElement(i + 1, y)));
        }
    }
}
