/*
 * Builds an XY scatter chart for one plate container, with an X matrix value and a Y matrix value
 * plotted for each point. It can also add a fitted trendline and tables of fit results.
 * GeneratePrivate runs the whole flow in order: validate both matrices, check the layout for the
 * selected sample types, collect points, build one series per sample type, optionally fit a
 * trendline, then set X axis extremes and chart customization. GeneratePrivate sets ZPlateIndex
 * first, and the layout lookups in the point-gathering methods read it. The chart data is yielded
 * first, followed by any trendline parameter and goodness tables.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Charting;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.CalculationLogging;
using DataPoint = Charting.ColouredDataPoint;

namespace NormeRex.Analysis.Core.Generators
{
    public class ScatterPlotXYGenerator : ChartGeneratorBase
    {
        /// <summary>
        /// Header text shared by the second column of both the trendline parameters table and the
        /// goodness measures table.
        /// </summary>
        private const string ValueText = "Value";
        /// <summary>
        /// Series name passed to customization validation in CorrectChartCustomization.
        /// </summary>
        private const string SeriesName = "ScatterPlotXY";
        /// <summary>
        /// Line colour handed to the curve series builder when it draws the trendline.
        /// </summary>
        private const string DefaultLineColourName = "Black";

        private readonly ITransformCurveFitFactory transformCurveFitFactory;
        private readonly ScatterPlotXYReport report;

        /// <summary>
        /// Container index for the current layout, resolved from the container number at the start
        /// of GeneratePrivate. Sample group and position lookups use it, so they are only correct
        /// after GeneratePrivate has set it.
        /// </summary>
        private int zPlateIndex;

        /// <summary>
        /// Both dependencies are required. The report is stored here and also passed to the base
        /// class, and every setting in this generator is read from this stored copy.
        /// </summary>
        public ScatterPlotXYGenerator(IGeneratorContext generatorContext, ITransformCurveFitFactory transformCurveFitFactory, ScatterPlotXYReport reportScatterPlotXY) : base(generatorContext, reportScatterPlotXY, false)
        {
            this.transformCurveFitFactory = transformCurveFitFactory ?? throw new ArgumentNullException(nameof(transformCurveFitFactory));
            report = reportScatterPlotXY ?? throw new ArgumentNullException(nameof(reportScatterPlotXY));
        }

        #region Properties

        private ITransformCurveFitFactory TransformCurveFitFactory => transformCurveFitFactory;
        private int ZPlateIndex
        {
            get => zPlateIndex;
            set => zPlateIndex = value;
        }

        #endregion

        /// <summary>
        /// Runs as an iterator, so none of this executes until the caller enumerates the result.
        /// Configuration errors, a layout with none of the selected sample types, and an empty
        /// point set each end the output early. The first case yields a single error element; the
        /// other two yield the base class's empty output.
        /// </summary>
        protected override IEnumerable<ITableData> GeneratePrivate(int zContainerNum)
        {
            ZContainerNum = zContainerNum;
            // Must run before anything that reads ZPlateIndex, which includes the sample type
            // check and the point collection below.
            ZPlateIndex = GeneratorContext.GetLayout().GetContainerIndexByPlateIndex(zContainerNum);

            var types = report.Types;
            var sampleTypeIds = GeneratorContext.GetLayout().ResolveSampleTypes(types).ToArray();

            var reportDataError = ValidateReportElementInput(report);
            if (reportDataError != null)
            {
                yield return reportDataError;
                yield break;
            }

            // An empty sampleTypeIds array also lands here, because
            // IsLayoutContainAnyExpectedSampleTypes returns false for it.
            if (!IsLayoutContainAnyExpectedSampleTypes(sampleTypeIds))
            {
                foreach (var reportDataEmpty in GenerateEmptyPrivate(zContainerNum))
                    yield return reportDataEmpty;
                yield break;
            }

            var matricesDisplayInfo = GetMatricesDisplayInfo(zContainerNum);
            // allX receives the X value of every plotted point. In Average mode that means one
            // averaged X per sample group, and it is later used for the axis range.
            var allScatterPlotXYPointsArray = GetPoints(sampleTypeIds, matricesDisplayInfo, out var allX).ToArray();
            if (!allScatterPlotXYPointsArray.Any())
            {
                foreach (var reportDataEmpty in GenerateEmptyPrivate(zContainerNum))
                    yield return reportDataEmpty;
                yield break;
            }

            // GetMatricesDisplayInfo always returns X at index 0 and Y at index 1.
            var xMatrixDisplayInfo = matricesDisplayInfo[0];
            var yMatrixDisplayInfo = matricesDisplayInfo[1];


            var xAxisTitleSetting = report.XAxisTitle;
            var yAxisTitleSetting = report.YAxisTitle;

            // A blank title setting, whether null or empty, falls back to the matrix display name.
            var xAxisTitle = string.IsNullOrEmpty(xAxisTitleSetting) ? xMatrixDisplayInfo.GetDisplayName() : xAxisTitleSetting;
            var yAxisTitle = string.IsNullOrEmpty(yAxisTitleSetting) ? yMatrixDisplayInfo.GetDisplayName() : yAxisTitleSetting;

            LogReportElementSettings(xMatrixDisplayInfo.Name, yMatrixDisplayInfo.Name, xAxisTitle, yAxisTitle, sampleTypeIds);

            var data = CreateChartData(report, zContainerNum, CustomizableChartType.ScatterPlotXY, xAxisTitle, yAxisTitle);
            var chartSeries = GenerateChartSeries(allScatterPlotXYPointsArray);

            //A-1208 Generate Trendline
            var trendlineChartSeries = GenerateTrendline(allScatterPlotXYPointsArray, out var trendlineTables);
            if (trendlineChartSeries != null)
                chartSeries.Add(trendlineChartSeries);

            data.ChartSeries = chartSeries;

            // The inner call turns the collected X values into a min/max range. The outer call
            // writes that range onto the chart only when it is specified.
            CalculateExtremesX(data, CalculateExtremesX(allX));

            CorrectChartCustomization(data);

            yield return data;

            foreach (var data1 in trendlineTables)
                yield return data1;
        }

        private ITableData ValidateReportElementInput(ScatterPlotXYReport reportScatterPlotXY)
        {
            string message;
            // The && short-circuits, so when X fails its message is kept and Y is never checked.
            // When X passes, message ends up holding the result of the Y check.
            if (ValidateReportElementInputEndpointMatrix(reportScatterPlotXY.XMatrixId, out message) && ValidateReportElementInputEndpointMatrix(reportScatterPlotXY.YMatrixId, out message))
                return null;

            LogError(message);
            return ReportHelpers.CreateInvalidConfigElement(reportScatterPlotXY.Id, message);
        }

        private bool IsLayoutContainAnyExpectedSampleTypes(int[] sampleTypeIds)
        {
            // Matches on sample type id against the groups present in the current container, so a
            // type selected in the report but absent from this container does not count.
            var anyContains = sampleTypeIds.Length != 0 && GeneratorContext.GetLayout().SampleGroups(ZPlateIndex).Any(info => sampleTypeIds.Contains(info.TypeId));
            if (!anyContains)
                LogError("Layout does not contain any of the selected sample types, report element will not be generated");
            return anyContains;
        }

        /// <summary>
        /// The order matters: callers read index 0 as X and index 1 as Y.
        /// </summary>
        private IReadOnlyList<DataSeries> GetMatricesDisplayInfo(int zContainerNum)
        {
            var xMatrixProcessed = GetInputMatrixData(report.XMatrixId, zContainerNum);
            var yMatrixProcessed = GetInputMatrixData(report.YMatrixId, zContainerNum);
            return new[] { xMatrixProcessed, yMatrixProcessed };
        }

        /// <summary>
        /// The container number passed in by GetMatricesDisplayInfo is what this method receives as
        /// plateIndex. The matrix data is flattened to 1D so that values can be picked by layout
        /// position.
        /// </summary>
        private DataSeries GetInputMatrixData(string matrixId, int plateIndex)
        {
            // Looked up by id from the matrix collection. ValidateReportElementInput has already
            // checked both ids before this runs.
            var matrix = GeneratorContext.GetMatrices()[matrixId];
            return new DataSeries(GeneratorContext.GetProcessorData().GetMatrix(matrix, plateIndex).As1D(), matrix.GetName(plateIndex), matrix.GetUnits(plateIndex));
        }

        private void LogReportElementSettings(string xMatrixName, string yMatrixName, string xAxisTitle, string yAxisTitle, int[] sampleTypeIds)
        {
            var loggerSummary = LogSummary("Scatter Plot XY Settings");
            foreach (var message in GetReportElementSettings(xMatrixName, yMatrixName, xAxisTitle, yAxisTitle, sampleTypeIds))
                loggerSummary.Write(message, CalculationLogLevel.Detailed);
        }

        private IEnumerable<string> GetReportElementSettings(string xMatrixName, string yMatrixName, string xAxisTitle, string yAxisTitle, IReadOnlyList<int> sampleTypeIds)
        {
            yield return string.Format("Point Type: {0}", report.PointType);
            // Sample type ids are shown by their layout names as a comma-separated list formatted
            // with the invariant culture.
            yield return "Sample Types: " + sampleTypeIds.Select(GetSampleTypeNameById).ConvertToCsv(CultureInfo.InvariantCulture);
            yield return "X Matrix: " + xMatrixName;
            yield return "Y Matrix: " + yMatrixName;
            yield return "X Axis Title: " + xAxisTitle;
            yield return "Y Axis Title: " + yAxisTitle;
        }

        /// <summary>
        /// Produces one series per distinct sample type id, in the order each id first appears
        /// among the points. Several sample groups that share a type id therefore merge into a
        /// single series.
        /// </summary>
        private List<ReportChartSeries> GenerateChartSeries(DataPoint[] allScatterPlotXYPoints)
        {
            var loggerGeneratingChartSeries = LogDetailed("Generation of chart series started");

            var resultChartSeries = new List<ReportChartSeries>();

            var id = allScatterPlotXYPoints.GroupBy(p => p.Id).Select(g => g.Key);
            foreach (var sampleTypeId in id)
            {
                var sampleType = sampleTypeId;
                // Points are sorted by ascending X within each series, so for example X values 5,
                // 2, 9 are emitted as 2, 5, 9.
                var pointsBySampleType = allScatterPlotXYPoints.Where(p => p.Id == sampleType).OrderBy(p => p.X);

                // The series type is Line, but when a colour is found the appearance below turns
                // the line off, leaving only markers. Series start hidden.
                var series = new ReportChartSeries
                {
                    Hidden = true,
                    HiddenSpecified = true,
                    Type = ReportChartSeriesType.Line,
                    ShowLegend = true,
                    ShowLegendSpecified = true
                };
                series.Name = GeneratorContext.GetLayout().SampleTypes.FirstOrDefault(t => t.Id == sampleType)?.Name;
                // X is written as a raw invariant string while Y stays numeric, and each point
                // keeps its own sample group colour.
                series.Point = pointsBySampleType.Select(p => new ReportChartSeriesPoint { X = p.X.FormatRaw(CultureInfo.InvariantCulture), Y = p.Y, Colour = p.Colour }).ToArray();

                // The series colour is taken from the first point with this type id. If that
                // colour is null or empty, no appearance is set at all.
                var matrix = allScatterPlotXYPoints.FirstOrDefault(p => p.Id == sampleTypeId);
                var seriesColour = matrix?.Colour;
                if (!string.IsNullOrEmpty(seriesColour))
                {
                    series.Colour = seriesColour;
                    series.Appearance = new ReportChartSeriesAppearance
                    {
                        LineColour = seriesColour,
                        MarkerColour = seriesColour,
                        LineShow = false,
                        LineShowSpecified = true
                    };
                }
                resultChartSeries.Add(series);

                loggerGeneratingChartSeries.Write(@"Chart series '" + series.Name + "' generated", CalculationLogLevel.Detailed);
            }

            return resultChartSeries;
        }

        #region trendline

        /// <summary>
        /// trendlineTables is assigned before any early return, so the caller can always enumerate
        /// it, even when this method returns null. A single fit is computed over all points of
        /// every sample type together.
        /// </summary>
        private ReportChartSeries GenerateTrendline(IReadOnlyList<DataPoint> allScatterPlotXYPoints, out List<ITableData> trendlineTables)
        {
            trendlineTables = new List<ITableData>();

            if (!report.Trendline)
                return null;

            var loggerGeneratingTrendline = LogDetailed("Generation of trendline started");

            // Rejects the one fit method that is not supported here, as well as point sets with
            // fewer than two points.
            if (!Validate(allScatterPlotXYPoints, loggerGeneratingTrendline))
                return null;

            var curveFitData = new CurveFitData(allScatterPlotXYPoints.Select(p => new CurveFitData.CurveFitDataPoint(p.X, p.Y)).ToArray());

            var reportFitMethod = report.TrendlineFitMethod;
            var fitMethod = FitHelper.GetFitBaseQualifiedName(reportFitMethod);
            var fit = TransformCurveFitFactory.Create(curveFitData, fitMethod, null);
            var fitMethodDescription = TransformInformationHelper.GetFitMethodDescription(report.TrendlineFitMethod);

            try
            {
                // Neither axis is log-transformed before fitting, which matches the linear axis
                // types set in CreateSeriesSourceInfo.
                fit.Fit(LogTransform.LogType.None, LogTransform.LogType.None);
                // A fit that runs without throwing but reports failure logs its own error message
                // and produces no trendline.
                if (!fit.FittedResult.IsSuccess)
                {
                    loggerGeneratingTrendline.Write(fit.FittedResult.ErrorMessage, CalculationLogLevel.Error);
                    return null;
                }

                loggerGeneratingTrendline.Write(@"Trendline fit calculated successfully", CalculationLogLevel.Detailed);
                CurveFitHelper.LogFitData(loggerGeneratingTrendline, fit.FittedResult);

                // The fit method, the report's fit setting, no weighting and false are bundled
                // here for the series builder.
                var soiSettings = new CurveFitProperties(fitMethod, reportFitMethod, CurveFitWeightMethod.None, false);
                var series = CreateTrendlineChartSeries(fit, soiSettings, fitMethodDescription);

                loggerGeneratingTrendline.Write(@"Chart series '" + fitMethodDescription + "' generated", CalculationLogLevel.Detailed);

                // Result tables are added only when the report asks for trendline details. They
                // are still produced only on a successful fit.
                if (report.TrendlineDetails)
                    trendlineTables.AddRange(GenerateTrendlineResults(fit.FittedResult, report.Id, report.SheetName));

                return series;
            }
            catch
            {
                loggerGeneratingTrendline.Write("Unable to create " + fitMethodDescription + " for the chart points.", CalculationLogLevel.Error);
                return null;
            }
        }

        private ReportChartSeries CreateTrendlineChartSeries(ITransformCurveFit fit, CurveFitProperties settings, string seriesName)
        {
            var sourceInfo = CreateSeriesSourceInfo(settings, seriesName);
            var seriesReport = sourceInfo.BuildSeries(fit, null, DefaultLineColourName);

            SetTrendlineStyling(seriesReport);

            return seriesReport;
        }

        /// <summary>
        /// Both axes are declared linear. An unspecified SegmentRange is passed to the builder.
        /// </summary>
        private CurveChartSeriesBuilder CreateSeriesSourceInfo(CurveFitProperties settings, string seriesName)
        {
            var details = new ChartAxisTypeSettings { XAxisType = ChartAxisType.Linear, YAxisType = ChartAxisType.Linear };

            return new CurveChartSeriesBuilder(settings, new SegmentRange(), details, seriesName);
        }

        /// <summary>
        /// Overrides what the builder produced: a thin 0.5-wide line with no markers, shown in the
        /// legend and marked as floating.
        /// </summary>
        private void SetTrendlineStyling(ReportChartSeries series)
        {
            series.Type = ReportChartSeriesType.Line;
            series.ShowLegendSpecified = series.ShowLegend = true;
            series.FloatSpecified = series.Float = true;
            series.Appearance.MarkerSpecified = true;
            series.Appearance.Marker = ReportChartSeriesAppearanceMarker.None;
            series.Appearance.MarkerColour = null;
            series.Appearance.LineShowSpecified = series.Appearance.LineShow = true;
            series.Appearance.LineWidthSpecified = true;
            series.Appearance.LineWidth = 0.5;
        }

        private bool Validate(IReadOnlyList<DataPoint> allScatterPlotXYPoints, ICalculationLoggerBase loggerGeneratingTrendline)
        {
            // Rejected even when there are enough points, so this check always wins over the point
            // count check.
            if (report.TrendlineFitMethod == FitMethod.FourParameterExponentialDecayWithY0)
            {
                loggerGeneratingTrendline.Write($@"'{report.TrendlineFitMethod}' method is not supported in Scatter Plot XY", CalculationLogLevel.Error);
                return false;
            }
            if (allScatterPlotXYPoints.Count < 2)
            {
                loggerGeneratingTrendline.Write("Not enough points to generate a trendline", CalculationLogLevel.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The table id is the report id with a fixed suffix, so ids stay distinct from the
        /// goodness table on the same sheet.
        /// </summary>
        private GeneralTableData CreateTrendlineParametersTable(string reportId, string reportSheetName)
        {
            var table = new GeneralTableData
            {
                Id = reportId + "ParametersTable1",
                SheetName = reportSheetName
            };
            table.Header.Cells.AddRange(new[] { new GeneralTableData.Cell("Coefficient"), new GeneralTableData.Cell(ValueText), new GeneralTableData.Cell("+/- Error") });
            return table;
        }

        private GeneralTableData CreateTrendlineGoodnessMeasuresTable(string reportId, string reportSheetName)
        {
            var table = new GeneralTableData
            {
                Id = reportId + "GoodnessTable1",
                SheetName = reportSheetName
            };
            table.Header.Cells.AddRange(new[] { new GeneralTableData.Cell("Goodness Measure"), new GeneralTableData.Cell(ValueText) });
            return table;
        }

        /// <summary>
        /// Each table is yielded only when its source list is non-null and non-empty, so this can
        /// yield zero, one or two tables. Values are formatted with the invariant culture.
        /// </summary>
        private IEnumerable<GeneralTableData> GenerateTrendlineResults(TransformCurveFitResult fitData, string reportId, string reportSheetName)
        {
            if (fitData.FitParameters?.Any() == true)
            {
                var parametersTable = CreateTrendlineParametersTable(reportId, reportSheetName);
                foreach (var parameter in fitData.FitParameters)
                {
                    var detail = new GeneralTableData.Row();
                    detail.Cells.AddRange(new[] { new GeneralTableData.Cell(parameter.Parameter), new GeneralTableData.Cell(parameter.Value.Format(CultureInfo.InvariantCulture)), new GeneralTableData.Cell(parameter.ErrorValue.Format(CultureInfo.InvariantCulture)) });
                    parametersTable.Rows.Add(detail);
                }
                yield return parametersTable;
            }

            if (fitData.GoodnessMeasures?.Any() == true)
            {
                var goodnessTable = CreateTrendlineGoodnessMeasuresTable(reportId, reportSheetName);
                foreach (var goodness in fitData.GoodnessMeasures)
                {
                    var detail = new GeneralTableData.Row();
                    detail.Cells.AddRange(new[] { new GeneralTableData.Cell(goodness.ShortName), new GeneralTableData.Cell(goodness.Value.Format(CultureInfo.InvariantCulture)) });
                    goodnessTable.Rows.Add(detail);
                }
                yield return goodnessTable;
            }
        }
        #endregion
        
        #region methods needed to prepare points

        /// <summary>
        /// Not an iterator, since an iterator cannot have an out parameter. AddRange fully
        /// enumerates each lazy GetSampleTypePoints sequence, so allX is complete by the time this
        /// method returns.
        /// </summary>
        private IEnumerable<DataPoint> GetPoints(int[] sampleTypeIds, IReadOnlyList<DataSeries> selectedMatricesData, out ICollection<double> allX)
        {
            allX = new List<double>();
            var allPoints = new List<DataPoint>();
            if (selectedMatricesData == null || !selectedMatricesData.Any())
                return allPoints;

            // Only groups in the current container whose type id was selected are visited, and
            // each group contributes its own points.
            var sampleTypes = GeneratorContext.GetLayout().SampleGroups(ZPlateIndex).Where(sample => sampleTypeIds.Contains(sample.TypeId));
            foreach (var sample in sampleTypes)
                allPoints.AddRange(GetSampleTypePoints(sample, selectedMatricesData, allX));

            return allPoints;
        }

        /// <summary>
        /// Runs as an iterator. The additions to allX only happen while GetPoints enumerates it.
        /// </summary>
        private IEnumerable<DataPoint> GetSampleTypePoints(SampleInfo sampleInfo, IReadOnlyList<DataSeries> selectedMatricesData, ICollection<double> allX)
        {
            var positions = GeneratorContext.GetLayout().Positions(ZPlateIndex, sampleInfo).ToArray();
            // X and Y are read at the same positions. Individual mode pairs them by index, which
            // is why IsCouldBeDisplayed requires equal counts.
            var x = selectedMatricesData[0].Data.GetValuesByPositions(positions).ToList();
            var y = selectedMatricesData[1].Data.GetValuesByPositions(positions).ToList();

            // An unusable group is logged and contributes no points. The other groups still
            // produce theirs.
            if (!IsCouldBeDisplayed(x, y, sampleInfo, selectedMatricesData[0].Name, selectedMatricesData[1].Name))
                yield break;

            switch (report.PointType)
            {
                // One point per sample group at the mean X and mean Y. For example, X 1, 2, 3 and
                // Y 4, 5, 6 give the single point (2, 5).
                case ScatterPlotXYPointType.Average:
                    var avgX = x.Average();
                    var avgY = y.Average();
                    allX.Add(avgX);
                    yield return CreatePointByPositions(sampleInfo, avgX, avgY);
                    break;

                // One point per position pair, so three paired values become three points, each
                // with its own X added to allX.
                case ScatterPlotXYPointType.Individual:
                    for (int index = 0; index < x.Count; index++)
                    {
                        allX.Add(x[index]);
                        yield return CreatePointByPositions(sampleInfo, x[index], y[index]);
                    }
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(report.PointType), report.PointType, null);
            }
        }

        /// <summary>
        /// Both lists must be non-empty and of equal length. Otherwise the first failing condition
        /// is chosen in order (X empty, then Y empty, then mismatched counts) and logged with the
        /// group name.
        /// </summary>
        private bool IsCouldBeDisplayed(IReadOnlyCollection<double> x, IReadOnlyCollection<double> y, ISampleInfo sampleInfo, string xMatrixName, string yMatrixName)
        {
            if (x.Count != 0 && y.Count != 0 && x.Count == y.Count)
                return true;

            string message;
            if (x.Count == 0)
            {
                message =
                    $"All {xMatrixName} matrix points for this group are flagged or do not have values.";
            }
            else if (y.Count == 0)
            {
                message =
                    $"All {yMatrixName} matrix points for this group are flagged or do not have values.";
            }
            else
            {
                message =
                    $"The number of valid points in {xMatrixName} and {yMatrixName} for this group must be the same in order " +
                    "to generate a Scatter Plot XY chart.";
            }

            var sampleInfoName = GeneratorContext.GetLayout().SampleName(sampleInfo);

            LogError($"Unable to resolve points for {sampleInfoName} group. {message}");
            return false;
        }

        /// <summary>
        /// Id holds the sample type id, not a group id, and GenerateChartSeries groups points into
        /// series by it. The colour comes from the group.
        /// </summary>
        private DataPoint CreatePointByPositions(SampleInfo sampleInfo, double x, double y)
        {
            return new DataPoint
            {
                Colour = GeneratorContext.GetLayout().GetSampleColor(sampleInfo),
                Id = sampleInfo.TypeId,
                X = x,
                Y = y
            };
        }

        private string GetSampleTypeNameById(int sampleTypeId)
        {
            return GeneratorContext.GetLayout().SampleName(sampleTypeId);
        }

        #endregion

        #region methods to calculate Extremes

        /// <summary>
        /// An empty collection gives an unspecified range, which leaves the axis untouched. For
        /// example, X values 3.5, 1 and 7 give the range 1 to 7.
        /// </summary>
        private SegmentRange CalculateExtremesX(ICollection<double> all)
        {
            return !all.Any() ? new SegmentRange() : new SegmentRange(all.Min(), all.Max());
        }

        /// <summary>
        /// Only the X axis limits are set here. Both limits are written together, together with
        /// their Specified flags, and each is logged.
        /// </summary>
        private void CalculateExtremesX(ChartData data, SegmentRange extremesX)
        {
            if (!extremesX.IsSpecified)
                return;

            var settingsLogger = LogSummary("X Axis Extremes");

            data.XMin = extremesX.Min;
            data.XMinSpecified = true;
            settingsLogger.Write($@"Min: {data.XMin}", CalculationLogLevel.Detailed);

            data.XMax = extremesX.Max;
            data.XMaxSpecified = true;
            settingsLogger.Write($@"Max: {data.XMax}", CalculationLogLevel.Detailed);
        }

        #endregion

        #region methods to correct Customization

        private void CorrectChartCustomization(ChartData data)
        {
            // The report's customization is updated with no extra arguments and then validated
            // against this chart's series name and report id before being attached.
            var customization = CurveFitHelper.UpdateCustomization(report.ChartCustomization, null, null);
            customization.ValidateAsReportCustomization(SeriesName, report.Id);

            data.ChartCustomization = customization;
        }

        #endregion
    }
}
