using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AssayPlugIns.ReportElements;
using AssayPlugIns.Utility;
using AssayPlugIns.Utility.LinqExtensions;

namespace AssayPlugIns.Plugins.LeveyJennings
{
    /// <summary>
    /// The Levey-Jennings quality-control chart of a run of readings, as a chart element of the plug-in's
    /// report: the readings in order, their mean, and lines at 1, 2 and 3 standard deviations either side
    /// (as many as nStandardDeviationsToPlot asks, at most three); a reading beyond
    /// nStandardDeviationsToPlot standard deviations is rejected and marked at the limit it passed.
    /// </summary>
    public static class LeveyJenningsChart
    {
        /// <summary>
        /// indexesOfRejections are the (zero-based) readings above the upper limit, then those below the lower.
        /// </summary>
        public static XElement CreateLeveyJenningsChart(int nStandardDeviationsToPlot, string sampleName, double[] data, out int[] indexesOfRejections, string targetSheetName)
        {
            double average = data.Average();
            double standardDeviation = data.SampleStandardDeviation();

            double upperLimit = average + standardDeviation * nStandardDeviationsToPlot;
            double lowerLimit = average - standardDeviation * nStandardDeviationsToPlot;

            int[] aboveRange = Where.IndexesWhere(data, y => y > upperLimit).ToArray();
            int[] belowRange = Where.IndexesWhere(data, y => y < lowerLimit).ToArray();
            indexesOfRejections = aboveRange.Concat(belowRange).ToArray();

            // The axis spans the limits with a tenth of their band added either side: the rejected
            // readings are drawn at the limit they passed.
            double space = Math.Abs(upperLimit - lowerLimit) * 0.1;
            // Equal readings leave the limits equal; a tenth of the mean, else 1, then pads the axis.
            if (space == 0)
            {
                space = Math.Abs(average) * 0.1;
            }
            if (space == 0)
            {
                space = 1;
            }

            return new XElement("Chart",
                ReportElementHelpers.NewAttributeId(sampleName + "LeveyJenningsChart"),
                new XAttribute("Type", "ScatterXY"),
                new XAttribute("Title", "Levey–Jennings"),
                new XAttribute("LegendPosition", "Bottom"),
                ReportElementHelpers.NewAttributeSheetNameIfSpecified(targetSheetName),
                new XElement("Axis", ReportElementHelpers.NewAttributeId("X"), new XAttribute("Type", "Lin"), new XAttribute("Title", "Observation"),
                    new XAttribute("Min", 1), new XAttribute("Max", data.Length)),
                new XElement("Axis", ReportElementHelpers.NewAttributeId("Y"), new XAttribute("Type", "Lin"),
                    new XAttribute("Title", string.IsNullOrEmpty(sampleName) ? "Result" : sampleName),
                    new XAttribute("Min", ReportXmlBuilder.FormatDataPointValue(lowerLimit - space)), new XAttribute("Max", ReportXmlBuilder.FormatDataPointValue(upperLimit + space))),
                new XElement("Data",
                    CreateSeries("Data", "Blue", true, data.Select((y, i) => ReportXmlBuilder.CreateDataPointElement(i + 1, y))),
                    aboveRange.Any() ? CreateSeries("Above Range", "Red", false, aboveRange.Select(i => ReportXmlBuilder.CreateDataPointElement(i + 1, upperLimit))) : null,
                    belowRange.Any() ? CreateSeries("Below Range", "Red", false, belowRange.Select(i => ReportXmlBuilder.CreateDataPointElement(i + 1, lowerLimit))) : null,
                    CreateLineSeries(data.Length, average, "Mean", "Black", null),
                    CreateStandardDeviationLines(data.Length, average, standardDeviation, nStandardDeviationsToPlot)));
        }

        static IEnumerable<XElement> CreateStandardDeviationLines(int numPoints, double average, double standardDeviation, int nsd)
        {
            string[] dashTypes = { "Dot", "Dash", "DashDot" };
            for (int n = 1; n <= Math.Min(nsd, 3); n++)
            {
                yield return CreateLineSeries(numPoints, average + n * standardDeviation, string.Format("+{0} * SD", n), "Red", dashTypes[n - 1]);
                yield return CreateLineSeries(numPoints, average - n * standardDeviation, string.Format("-{0} * SD", n), "Red", dashTypes[n - 1]);
            }
        }

        static XElement CreateLineSeries(int numPoints, double y, string name, string colour, string dashType)
        {
            return new XElement("Series",
                new XAttribute("Name", name),
                new XAttribute("Type", "General"),
                new XElement("Appearance", new XAttribute("LineShow", "true"), new XAttribute("LineColour", colour),
                    dashType == null ? null : new XAttribute("LineDashType", dashType), new XAttribute("Marker", "None")),
                ReportXmlBuilder.CreateDataPointElement(1, y),
                ReportXmlBuilder.CreateDataPointElement(numPoints, y));
        }

        static XElement CreateSeries(string name, string colour, bool lineShow, IEnumerable<XElement> points)
        {
            return new XElement("Series",
                new XAttribute("Name", name),
                new XAttribute("Type", "General"),
                new XElement("Appearance", new XAttribute("LineShow", lineShow ? "true" : "false"), new XAttribute("MarkerColour", colour),
                    lineShow ? new XAttribute("LineColour", colour) : new XAttribute("Marker", "Triangle")),
                points);
        }
    }
}
