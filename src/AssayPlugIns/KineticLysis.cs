/*
 * Finds each well's end of lag phase and lysis completion in the first raw data container, and
 * builds an XML report with one chart and some text lines per well. Calculate collects a
 * KineticLysisResultForPosition for each well, then CreateKineticChartsForContainer lazily turns
 * them into elements under one Report root, with every chart sharing one Y maximum.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AssayPlugIns.Analysis;
using AssayPlugIns.Data;
using AssayPlugIns.ReportElements;
using AssayPlugIns.Utility.Kinetic;

namespace AssayPlugIns
{
    internal class KineticLysis : AnalysisPlugInBase
    {
        protected override XDocument Calculate()
        {
            const int rawDataSet = 0;

            KineticDataForContainer allData = RawDataKinetic[rawDataSet];
            // The largest MaxY over the container's wells becomes the common Y-axis ceiling; an
            // empty container makes Max throw.
            double maxOdAllPlates = allData.Select(x => x.MaxY).Max();

            var results = new List<KineticLysisResultForPosition>();

            foreach (KineticDataForPosition pos in allData)
            {
                // Converts the one-based position back to the zero-based index that the sample
                // lookup takes.
                string sampleId = GetSampleIdForPos(pos.Position - 1, rawDataSet);

                KineticDataForPosition posSlope = KineticAnalysis.CalculateSlopesAsKineticDataForPosition(pos, 2);
                // Slopes are taken again on the slope points, so the maximum is of the change in
                // slope. Each level drops one point: 10 cycles give 9 slopes, then 8, and fewer
                // than 3 cycles leave an empty list that makes Max throw.
                KineticAnalysis.MaxSlopeResult maxSlopeResult = KineticAnalysis.CalculateMaxSlope(posSlope, 2);

                int indexOfMaxSlope = maxSlopeResult.IndexOfMaxSlope;

                // The window index from the second slope level is used directly as an index into
                // the raw readings, so x can differ from XAtMaxSlope, where the red line is drawn.
                double od = pos.ElementAt(indexOfMaxSlope).Y;
                double x = pos.ElementAt(indexOfMaxSlope).X;
                // The reading at indexOfMaxSlope equals od and counts as one crossing, so
                // requiring two means the curve must reach od again; the last such X, a midpoint
                // between bracketing readings, is kept, else NaN.
                double xCrossingPoint = KineticAnalysis.CalculateLastXCrossingPointsForY(pos, od, 2);

                // Max slope chart
                var chartLines = new List<ChartLineInfo>
                {
                    new ChartLineInfo(maxSlopeResult.ToChartLine(pos.MaxY), "Red", "End of Lag Phase")
                };

                // Info
                var details = new List<string>
                {
                    $"OD at end of lag phase = {od}",
                    $"X of end of lag phase = {x}"
                };

                // Crossing point
                if (double.IsNaN(xCrossingPoint))
                {
                    details.Add($"Crossing point was not reached");
                }
                else
                {
                    // A green segment at height od runs from the lag-phase end to the crossing,
                    // and a pink vertical from 0 to the well's MaxY marks completion.
                    chartLines.Add(new ChartLineInfo(x, od, xCrossingPoint, od, "Green", "Activity"));
                    chartLines.Add(new ChartLineInfo(ChartLine.VerticalLine(xCrossingPoint, 0, pos.MaxY), "Pink",
                        "Lysis Complete"));
                    details.Add($"Crossing point was reached at X = {xCrossingPoint}");
                }

                results.Add(new KineticLysisResultForPosition(pos, maxSlopeResult, chartLines, sampleId, details));

            }

            var report = new XDocument(
                new XElement("Report", CreateKineticChartsForContainer(results, maxOdAllPlates, "Cycle", "OD"))
                );

            return report;
        }

        /// <summary>
        /// Yields each well's chart, one text line per detail, then an empty text element as a
        /// spacer; it runs when the XElement constructor enumerates it.
        /// </summary>
        IEnumerable<XElement> CreateKineticChartsForContainer(IEnumerable<KineticLysisResultForPosition> results, double containerMaxY, string xAxisTitle, string yAxisTitle)
        {
            foreach (KineticLysisResultForPosition result in results)
            {
                yield return ChartElements.CreateKineticChart(result.Pos, result.ChartLineInfos.Select(x => ChartElements.CreateTwoPointLineSeries(x)), xAxisTitle, yAxisTitle, result.ChartTitle, containerMaxY);
                foreach (string detail in result.Details)
                    yield return ReportElementHelpers.NewTextElementNoRowSpacingBeforeOrAfter("Id", detail);
                yield return ReportElementHelpers.NewTextElement("Id", "");
            }
        }

        class KineticLysisResultForPosition
        {
            private readonly KineticDataForPosition pos;
            private readonly KineticAnalysis.MaxSlopeResult maxSlopeResult;
            private readonly IEnumerable<ChartLineInfo> chartLineInfos;
            private readonly string chartTitle;
            private readonly IEnumerable<string> details;

            public KineticLysisResultForPosition(KineticDataForPosition pos, KineticAnalysis.MaxSlopeResult maxSlopeResult, IEnumerable<ChartLineInfo> chartLineInfos, string chartTitle, List<string> details)
            {
                this.pos = pos;
                this.maxSlopeResult = maxSlopeResult;
                this.chartLineInfos = chartLineInfos;
                this.chartTitle = chartTitle;
                this.details = details;
            }
            public KineticDataForPosition Pos => this.pos;

            public KineticAnalysis.MaxSlopeResult MaxSlopeResult => this.maxSlopeResult;

            public IEnumerable<ChartLineInfo> ChartLineInfos => this.chartLineInfos;

            public string ChartTitle => this.chartTitle;

            public IEnumerable<string> Details => this.details;
        }
    }
}
