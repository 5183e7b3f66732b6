/*
 * Turns an uploaded qPCR export into a report. Lines from the ninth non-empty line on are parsed
 * into per-well cycle readings, and each well's curve is shifted down by the mean of a chosen
 * baseline cycle range. Threshold crossing points of the corrected curves fill the cQ matrix, and
 * a linear regression over the cQ and Quantity matrices gives the standard curve. The report holds
 * the raw and corrected amplification charts, the fit chart and a results table. Well parsing is
 * lazy, so the baseline step and the raw chart each parse the text again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns.Interfaces;
using System.Xml.Linq;
using System.IO;
using AssayRun;
using AssayPlugIns.ReportElements;
using AssayPlugIns.Utility;
using AssayPlugIns.Analysis;
using AssayRun.Utility;
using NormeRex.PlugIns;
using IAnalysisPlugIn = NormeRex.PlugIns.Interfaces.IAnalysisPlugIn;
using IAnalysisAdvice = NormeRex.PlugIns.Interfaces.IAnalysisAdvice;

namespace AssayPlugIns
{
    class QpcrAmplification : MantaFitPlugInBase, IAnalysisPlugIn, IAnalysisAdvice
    {
        class RawWellData
        {
            /// <summary>
            /// Expects comma-separated fields: well id, dye, then one reading per cycle. A blank
            /// reading becomes NaN so later readings keep their cycle positions, and a non-blank
            /// dye field sets Exclude. A row with fewer than two fields throws, and double.Parse
            /// uses the current culture.
            /// </summary>
            public RawWellData(string row, int layoutWidth, int layoutHeight, List<LayoutDetails.Position> LayoutListPosition)
            {
                var split = row.Split(new[] { "," }, StringSplitOptions.None);
                Well = split[0];
                Exclude = !string.IsNullOrEmpty(split[1]);
                Dye = split[1];

                Cycles = new List<double>();
                for (int i = 2; i < split.Length; i++)
                {
                    Cycles.Add(string.IsNullOrEmpty(split[i]) ? double.NaN : double.Parse(split[i]));
                }

                WellPos = WellId.ConvertWellIdToPos(Well, layoutWidth, layoutHeight);
                // WellPos is treated as 1-based here, so the converted position must lie between 1
                // and the layout list's count.
                SampleType = LayoutListPosition[WellPos -1].Type;
                SampleGroup = LayoutListPosition[WellPos - 1].Group;
            }

            public string Well { get; private set; }
            public int WellPos { get; private set; }
            public string Dye { get; private set; }
            public bool Exclude { get; private set; }
            public int SampleType { get; private set; }
            public int SampleGroup { get; private set; }
            public List<double> Cycles { get; private set; }
        }

        /// <summary>
        /// Returns true with html set to the fixed "Imported!" paragraph; the header snippet built
        /// first is replaced by that later assignment.
        /// </summary>
        public override bool Import(string uploadedFileName, string uniqueUploadedFilePath, out string html)
        {
            string fileHeader = Utility.ImportHelpers.ReadFirstLineFromFile(uniqueUploadedFilePath);
            if (fileHeader != null)
                html = string.Format("<div><b>File Header:</b>{0}</div>", fileHeader);
            else
                html = "";

            html = "<p>Imported!</p>";
            return true;
        }

        IEnumerable<RawWellData> GetData(string fileText, int layoutWidth, int layoutHeight)
        {
            // Only CRLF separates lines, and empty lines are dropped before counting, so startRow
            // 8 skips the first eight non-empty lines.
            var rows = fileText.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            int startRow = 8;
            // Layout positions for plate 0 are fetched once and shared by every parsed row.
            var LayoutListPosition = LayoutDetails.GetPositionsForPlate(LayoutListPlatePositionsForReport, 0);

            for (int i = startRow; i < rows.Length; i++)
            {
                var row = rows[i];
                yield return new RawWellData(row, layoutWidth, layoutHeight, LayoutListPosition);
            }
        }

        IEnumerable<XElement> BuildChartSeriesRaw(IEnumerable<RawWellData> data)
        {
            foreach (var row in data)
            {
                // One series per well, named by its well id and coloured by its sample type from
                // the layout.
                yield return new XElement("Series",
                    new XAttribute("Name", row.Well),
                    new XAttribute("Type", "FitLine"),
                    new XElement("Appearance", new XAttribute("LineWidth", "0.1"), new XAttribute("LineColour", GetColourForType(row.SampleType))),
                    CreatePointsForRow(row.Cycles));
            }
        }

        IEnumerable<XElement> BuildChartSeriesCorrected(List<List<double>> data)
        {
            foreach (var row in data)
            {
                // Corrected series carry no name or colour, only the thinner-line appearance.
                yield return new XElement("Series",
                    new XAttribute("Name", ""),
                    new XAttribute("Type", "FitLine"),
                    new XElement("Appearance", new XAttribute("LineWidth", "0.1")),
                    CreatePointsForRow(row));
            }
        }

        IEnumerable<XElement> CreatePointsForRow(List<double> row)
        {
            // Points are numbered from cycle 1, matching the chart X axis minimum of 1.
            int cycle = 1;
            foreach (var measurement in row)
            {
                yield return ReportXmlBuilder.CreateDataPointElement(cycle, measurement);
                cycle++;
            }
        }

        protected override XDocument Calculate()
        {
            var file = AssayRunDetailsUploadedFilePath;
            var fileText = System.IO.File.ReadAllText(file);

            // numCycles only sets the charts' X-axis maximum; it does not limit how many readings
            // are parsed.
            int numCycles = 40;
            int layoutHeight = 6;
            int layoutWidth = 8;

            // Two matrices: index 0 takes crossing points (cQ), index 1 takes quantities for the
            // regression.
            var report = new ReportResults(2, AreAllGroupsSinglet(0), LayoutWidth, LayoutHeight) { LayoutHeight = layoutHeight, LayoutWidth = layoutWidth, ColumnWidthWells = 15, HeaderRowHeight = 30 };
            var matrix = report[0];
            matrix.NumberFormattingOptions = NumberFormattingOptions.DecimalPlaces(2);
            matrix.Title = "cQ";
            matrix.IncludeAverage = true;
            var matrix2 = report[1];
            matrix2.NumberFormattingOptions = NumberFormattingOptions.DecimalPlaces(2);
            matrix2.Title = "Quantity";
            matrix2.IncludeAverage = true;

            var data = GetData(fileText, layoutWidth, layoutHeight);
            // Parameters 101 and 102 are 1-based inclusive baseline cycles; 103 is the crossing
            // threshold in corrected units.
            int baselineStart = GetParamDataAsInt(101);
            int baselineEnd = GetParamDataAsInt(102);
            double threshold = GetParamDataAsDouble(103);

            // Materialised so PopulateCrossingPoint can index curves by position and the corrected
            // chart reuses the same lists.
            var baselineCorrected = BaselineCorrect(data, baselineStart, baselineEnd).ToList();
            // Still lazy; the raw series are built when the XDocument below enumerates them.
            var chartSeriesRaw = BuildChartSeriesRaw(data);
            var chartSeriesCorrected = BuildChartSeriesCorrected(baselineCorrected);

            PopulateCrossingPoint(matrix, baselineCorrected, threshold,0);

            MantaFitResult fit;
            // A failed regression yields a null report instead of a partial one.
            if (!PerformTypicalLinearRegression(matrix,matrix2, report, 100, -1, out fit))
                return null;

            var qpcrChart = new FitChartSettings("", "Standard Curve", "Quantitity", true, "cQ", false, double.NaN, double.NaN, double.NaN, double.NaN, false, false);

            return new XDocument(new XElement("Report",
                    CreateChart("Amplification Plot", numCycles, chartSeriesRaw),
                    CreateChart("Baseline Corrected", numCycles, chartSeriesCorrected),
                    CreateFitChart(fit, qpcrChart, "", layoutWidth, null, false),
                    CreateResultsGroupTable(report, 0, NumberFormattingOptions.SigFigs(4), "", null, null, null, 0d, null, false)
                ));
        }

        XElement CreateChart(string title, int numCycles, IEnumerable<XElement> chartSeries)
        {
            // The X axis is fixed to 1..numCycles while the Y axis has no limits set.
            return new XElement("Chart",
                ReportElementHelpers.NewAttributeId("Chart"),
                new XAttribute(ReportElementHelpers.XNamespaceExr + "Width", "7"),
                new XAttribute("Type", "ScatterXY"),
                new XAttribute("Title", title),
                new XElement("Axis", ReportElementHelpers.NewAttributeId("X"),
                    new XAttribute("Type", "Lin"),
                    new XAttribute("Title", "Cycle"),
                    new XAttribute("Min", 1),
                    new XAttribute("Max", numCycles)),
                new XElement("Axis", ReportElementHelpers.NewAttributeId("Y"),
                    new XAttribute("Type", "Lin"),
                    new XAttribute("Title", "Measurement")),
                new XElement("FitLine", new XAttribute("Type", "Defined")),
                new XElement("Data", chartSeries)
                );
        }

        IEnumerable<List<double>> BaselineCorrect(IEnumerable<RawWellData> data, int startCycle, int endCycle)
        {
            foreach (var row in data)
            {
                // Each well gets its own baseline, so curves with different background levels
                // start near zero after correction.
                var baseline = AverageOfPoints(row.Cycles, startCycle, endCycle);
                var list = row.Cycles.Select(measurement => measurement - baseline);
                // Example: baseline 0.2 and reading 1.7 give 1.5; a NaN inside the baseline range
                // makes every corrected value for that well NaN.
                yield return list.ToList();
            }
        }

        double AverageOfPoints(List<double> list, int startCycle, int endCycle)
        {
            // Converts 1-based cycles to 0-based indices; start 3 and end 15 select indices 2..14,
            // which is 13 readings.
            startCycle--; endCycle--;
            var points = list.ValuesWhereIndex(index => index >= startCycle && index <= endCycle);
            if (points.Any())
                return points.Average();
            else
                throw new System.InvalidProgramException();
        }

        void PopulateCrossingPoint(Matrix matrix, List<List<double>> baselineCorrected, double threshold, int plateNum)
        {
            // zPosition is used directly as an index into the corrected list, so it must stay
            // below the number of parsed rows.
            PopulateMatrixByGroupByWell(matrix,
                (zPosition) => KineticReduction.CrossingPoint(baselineCorrected[zPosition], threshold, 1, matrix.NumberFormattingOptions)
                , plateNum);
        }
    }
}
