/*
 * Builds one XY chart for a report element, but only for the container the element is assigned to
 * and only when its matrix is kinetic. Each comma-separated position in the report is mapped to an
 * index in the plate layout, its points are read from the container's matrix for the chosen X axis
 * data, and every position that has points becomes one coloured series. The X axis limits are then
 * set from the smallest and largest X across all series. GeneratePrivate stores ZContainerNum
 * before any other step runs, and the helpers read it from there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Charting;
using NormeRex.Analysis.Core.Helpers;
using NormeRex.Analysis.Transforms;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Core.Generators
{
    public class XYPlotGenerator : ReportItemGeneratorBase
    {
        private readonly XYPlotReport report;
        private readonly IMatrixFacade matrix;
        
        public XYPlotGenerator(IGeneratorContext generatorContext, XYPlotReport reportXYPlot)
            : base(generatorContext, reportXYPlot, evaluateIfExcluded: false)
        {
            var report = reportXYPlot;
            if (reportXYPlot == null)
            {
                throw new ArgumentNullException("reportXYPlot");
            }
            this.report = report;
            // Looked up once here and left null when the matrix id is absent; members that
            // dereference Matrix run only after IsMatrixValid has returned true.
            matrix = GeneratorContext.GetMatrices().Contains(Report.MatrixId) ? GeneratorContext.GetMatrices()[Report.MatrixId] : null;
        }
        
        /// <summary>
        /// Non-greedy, so each parenthesised group matches separately, e.g. "Time (s)" matches
        /// "(s)"; Replace rewrites every such group in the title.
        /// </summary>
        private static readonly Regex BracketsRegex = new Regex("\\((.*?)\\)");

        private XYPlotReport Report
        {
            get
            {
                return report;
            }
        }

        private IMatrixFacade Matrix
        {
            get
            {
                return matrix;
            }
        }

        protected override string GetReportItemId(int zContainerNum)
        {
            return Report.Id;
        }

        protected override IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
        {
            ZContainerNum = zContainerNum;
            // When disabled, an empty ChartData with the same id is yielded instead, so the item
            // still produces output.
            if (!IsGenerationEnabled())
            {
                foreach (ITableData emptyData in GenerateEmptyPrivate(zContainerNum))
                {
                    yield return emptyData;
                }
                
                yield break;
            }
            var report = CreateChartData();
            LogSettings(report.XAxisTitle, report.YAxisTitle);
            // Materialised once because the series are used twice, for chart series and for the X
            // range, and GetPositionSeries re-reads the matrix on each enumeration.
            var yArray = GetPositionSeries().ToArray();
            report.ChartSeries.AddRange(CreateChartSeries(yArray));
            // Points from every position are pooled, so the axis range spans all series together
            // rather than any single one.
            var xRange = GetXRange(yArray.SelectMany((NamedItem<IReadOnlyList<Point2D<double>>> namedItem) => namedItem.Item).ToArray());
            ApplyXAxisExtremes(report, xRange);
            yield return report;
        }

        protected override IEnumerable<ITableData> GenerateEmptyPrivate(int zContainerNum)
        {
            yield return TableData.CreateEmpty<ChartData>(GetReportItemId(zContainerNum));
        }

        private bool IsGenerationEnabled()
        {
            return IsMatrixValid() && IsContainerSelected();
        }

        private bool IsMatrixValid()
        {
            var result = GeneratorContext.GetMatrices().Contains(Report.MatrixId) && GeneratorContext.GetMatrices()[Report.MatrixId].Type.IsKinetic();
            if (!result)
            {
                LogError("Input matrix is invalid, report element will not be generated");
            }
            return result;
        }

        private bool IsContainerSelected()
        {
            // The report's Container is one-based while ZContainerNum is zero-based; e.g.
            // Container 3 matches zContainerNum 2, and an unspecified Container selects only
            // zContainerNum 0.
            int num = ZContainerNum;
            int num2;
            if (!Report.ContainerSpecified)
            {
                num2 = 0;
            }
            else
            {
                num2 = Report.Container - 1;
            }
            var result = num == num2;
            if (!result)
            {
                LogError("Report element is excluded from the report");
            }
            return result;
        }

        private ChartData CreateChartData()
        {
            ChartData report = new ChartData
            {
                Id = GetReportItemId(ZContainerNum),
                ChartTitle = ReportElementMacrosHelper.ApplyMacros(Report.Title, ZContainerNum),
                SheetName = ReportElementMacrosHelper.ApplyMacros(Report.SheetName, ZContainerNum),
                YMinSpecified = false,
                XAxisType = ChartAxisType.Linear,
                XAxisTitle = GetXAxisTitle(),
                YAxisType = ChartAxisType.Linear,
                YAxisTitle = GetYAxisTitle(),
                ChartSeries = new List<ReportChartSeries>(),
                CustomizableChartType = CustomizableChartType.XYPlot
            };
            // The customization is validated before it is attached; "XY Plot" and the report id
            // are passed so the check can name this element.
            var chartCustomization = CurveFitHelper.UpdateCustomization(Report.ChartCustomization, null, null);
            CurveFitHelper.ValidateAsReportCustomization(chartCustomization, "XY Plot", Report.Id);
            report.ChartCustomization = chartCustomization;
            return report;
        }
        private IEnumerable<NamedItem<IReadOnlyList<Point2D<double>>>> GetPositionSeries()
        {
            // Containers are indexed by the zero-based container number, then by the matrix's
            // ZIndex within that container.
            var matrix = GeneratorContext.GetContainers()[ZContainerNum][Matrix.ZIndex];
            // A null Positions string acts as empty, and blank entries are dropped, so "A1,,B2"
            // gives two positions; duplicates are not removed and each yields its own series.
            foreach (string position in (Report.Positions ?? string.Empty).Split(new[]{ ',' },StringSplitOptions.RemoveEmptyEntries))
            {
                string positionName = position.Trim();
                var listOfPos = GetPositionPoints(matrix, positionName);
                // Positions with no points are skipped, so they get neither a series nor a colour.
                if (listOfPos.Any())
                {
                    yield return new NamedItem<IReadOnlyList<Point2D<double>>>(positionName, listOfPos);
                }
            }
        }
        
        private List<Point2D<double>> GetPositionPoints(IMatrix<double> positionMatrix, string positionName)
        {
            // GetPositionIndex returns a zero-based index into the matrix, or throws a
            // configuration exception for a name the layout rejects.
            int index = GetPositionIndex(positionName);
            IPosition firstPosition = positionMatrix[index];
            var xAxisData = Report.XAxisData;
            // When no time view type is set, the raw enum value 1 is passed instead.
            int t = Report.XAxisTimeViewTypeSpecified ? ((int)Report.XAxisTimeViewType) : 1;
            return (from e in firstPosition.EnumeratePositionPoints(xAxisData, (XAxisTimeViewType)t)
                    select e).ToList<Point2D<double>>();
        }

        private IEnumerable<ReportChartSeries> CreateChartSeries(IReadOnlyList<NamedItem<IReadOnlyList<Point2D<double>>>> positionSeries)
        {
            if (positionSeries.Any())
            {
                // One colour per series, so colourIndex never runs past the end of the list.
                var colours = ColorHelper.UniqueColors(positionSeries.Count);
                int colourIndex = 0;
                // The series are produced lazily, so these log lines are written while AddRange
                // enumerates them, not when this method is called.
                var operation = LogDetailed("Generation of chart series started");
                foreach (var namedItem in positionSeries)
                {
                    var report = XYPlotGenerator.CreateSeries(namedItem.Name, namedItem.Item, colours[colourIndex++]);
                    operation.Write("Chart series '" + report.Name + "' generated", CalculationLogLevel.Detailed);
                    yield return report;
                }
            }
            // An empty input yields no series and writes no log entry.
            yield break;
        }

        private static ReportChartSeries CreateSeries(string positionName, IEnumerable<Point2D<double>> points, string colour)
        {
            // Hidden is set together with HiddenSpecified so the flag is actually emitted with the
            // series.
            ReportChartSeries report = new ReportChartSeries
            {
                Type = ReportChartSeriesType.XY,
                Name = positionName,
                Hidden = true,
                HiddenSpecified = true
            };
            report.Point = (from point in points
                            select new ReportChartSeriesPoint
                            {
                                // X and Y are reduced differently: X through
                                // SignificantFigures(7), Y through Math.Round to 7 decimal places,
                                // e.g. Y 0.123456789 becomes 0.1234568.
                                X = point.X.SignificantFigures(7),
                                Y = Math.Round(point.Y, 7)
                            }).ToArray<ReportChartSeriesPoint>();
            report.Appearance = new ReportChartSeriesAppearance
            {
                Marker = ReportChartSeriesAppearanceMarker.Square,
                MarkerSpecified = true,
                MarkerColour = colour,
                LineColour = colour
            };
            return report;
        }

        private SegmentRange GetXRange(IReadOnlyCollection<Point2D<double>> points)
        {
            // Returns a default-constructed range rather than calling Min and Max, which throw on
            // an empty sequence.
            if (!points.Any())
            {
                return new SegmentRange();
            }
            // The range uses the unrounded X values, so the axis limits can differ slightly from
            // the rounded X values stored in the series points.
            return new SegmentRange((from point in points
                                          select point.X).Min<double>(), (from point in points
                                                                                                              select point.X).Max<double>());
        }

        private void ApplyXAxisExtremes(ChartData chartData, SegmentRange xRange)
        {
            // When the range is not specified, XMin and XMax are left unset on the chart data and
            // nothing is logged.
            if (!xRange.IsSpecified)
            {
                return;
            }
            var operation = LogSummary("X Axis Extremes");
            chartData.XMin = xRange.Min;
            chartData.XMinSpecified = true;
            operation.Write(string.Format("Min: {0}", chartData.XMin), CalculationLogLevel.Detailed);
            chartData.XMax = xRange.Max;
            chartData.XMaxSpecified = true;
            operation.Write(string.Format("Max: {0}", chartData.XMax), CalculationLogLevel.Detailed);
        }

        private int GetPositionIndex(string position)
        {
            try
            {
                // ToPositionNum is resolved against the layout's width and height and returns a
                // one-based number, hence the minus one; its ArgumentException is rethrown as a
                // configuration error that carries this element's name and id.
                return PositionHelpers.ToPositionNum(position.Trim(), GeneratorContext.GetLayout().Width, GeneratorContext.GetLayout().Height) - 1;
            }
            catch (ArgumentException ex)
            {
                throw new InvalidReportContentConfigurationException(ex.Message)
                {
                    ReportElementName = "XY Plot",
                    ReportElementId = Report.Id
                };
            }
        }

        private void LogSettings(string xAxisTitle, string yAxisTitle)
        {
            var operation = LogSummary("XY Plot Settings");
            foreach (string line in GetSettingsLines(xAxisTitle, yAxisTitle))
            {
                operation.Write(line, CalculationLogLevel.Detailed);
            }
        }
        
        private IEnumerable<string> GetSettingsLines(string xAxisTitle, string yAxisTitle)
        {
            yield return "Selected matrix: " + Matrix.Name;
            // The raw Positions string is logged as entered, before splitting and trimming.
            yield return "Selected Positions: " + (string.IsNullOrEmpty(Report.Positions) ? "{None}" : Report.Positions);
            yield return string.Format("X Axis: {0}", Report.XAxisData);
            yield return "X Axis Title: " + xAxisTitle;
            yield return "Y Axis Title: " + yAxisTitle;
            yield break;
        }

        /// <summary>
        /// Order of precedence: an explicit report title, then the matrix's own axis title when X
        /// is Time, then a default label.
        /// </summary>
        private string GetXAxisTitle()
        {
            if (!string.IsNullOrEmpty(Report.XAxisTitle))
            {
                return Report.XAxisTitle;
            }
            if (Report.XAxisData == XYPlotReportXAxisData.Time)
            {
                return GetMatrixXAxisTitle();
            }
            return GetDefaultXAxisTitle();
        }
        
        private string GetMatrixXAxisTitle()
        {
            var axis = Matrix.GetAxis(0);
            string title = axis.GetTitle();
            // The bracketed unit is rewritten only when a time view type is set, the axis is a
            // time axis and the title has a bracketed group; the lower-cased enum name replaces
            // the bracket contents, so "Time (s)" becomes "Time (" plus that name plus ")".
            if (Report.XAxisTimeViewTypeSpecified && axis.Type == AxisType.Time && BracketsRegex.IsMatch(title))
            {
                string target = Report.XAxisTimeViewType.ToString().ToLower();
                return BracketsRegex.Replace(title, "(" + target + ")");
            }
            return title;
        }

        private string GetDefaultXAxisTitle()
        {
            // A kinetic matrix gives "Cycle" and any other type gives "Index".
            if (!Matrix.Type.IsKinetic())
            {
                return "Index";
            }
            return "Cycle";
        }

        private string GetYAxisTitle()
        {
            if (!string.IsNullOrEmpty(Report.YAxisTitle))
            {
                return Report.YAxisTitle;
            }
            // Falls back to the Name of axis 1, whereas the X axis title comes from GetTitle.
            return Matrix.GetAxis(1).Name;
        }
    }
}
