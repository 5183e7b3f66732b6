/*
 * Turns a curve overlay report definition into report tables: an analysis table holding a chart
 * description, a chart data table, and an evaluation table when any evaluation produced rows.
 * CreateTableData logs the settings, then builds curve series for each report curve, either from a
 * transform's analysis-control chart data or from a curve file. It computes the shared axis bounds
 * from every curve's calibration points, attaches per-curve and report-wide evaluations, and
 * finally builds the chart objects. The single AxisBounds instance is handed to the evaluator and
 * the curve builder at construction, and the bounds are filled in after the curves are built but
 * before evaluations run. A failure on one curve is shown as a warning and that curve is skipped;
 * if no curves remain, an empty array is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex;
using NormeRex.Common;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.Saam;
using PluginSaamMessageInfo = NormeRex.PlugIns.Saam.PluginSaamMessageInfo;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;

namespace Charting
{
    internal partial class CurveOverlayReportBuilder
    {
        /// <summary>
        /// Fallback chart title, also passed as the element name to the CurveFitHelper log-axis and
        /// customization calls.
        /// </summary>
        private const string DefaultTitle = "Curve Overlay";
        private readonly IReportConverter reportConverter;
        private readonly IExpressionSettingsHost generatorContextBase;
        private readonly CurveOverlayReport report;
        private readonly ICalculationLoggerBase logger;
        /// <summary>
        /// Added to one before being passed when a curve is loaded from a file.
        /// </summary>
        private readonly int zContainerNum;
        /// <summary>
        /// Shared mutable bounds: the evaluator and curve builder receive this same instance, and
        /// UpdateChartBounds later overwrites its X and Y ranges.
        /// </summary>
        private readonly AxisBounds chartBounds;
        private readonly CurveEvaluator evaluationFactory;
        private readonly CurveOverlayBuilder curveFactory;
        private readonly ColorCycle colorsManager;
        public CurveOverlayReportBuilder(IExpressionSettingsHost generatorContextBase, ITransformCurveFitFactory transformCurveFitFactory, IReportConverter reportConverter, CurveOverlayReport reportCurveOverlay, ICalculationLoggerBase logger, int zContainerNum)
        {
            // The factory is checked here but not stored; it only reaches the curve builder
            // created below.
            if (transformCurveFitFactory == null)
            {
                throw new System.ArgumentNullException("transformCurveFitFactory");
            }
            this.generatorContextBase = (generatorContextBase ?? throw new System.ArgumentNullException("generatorContextBase"));
            this.reportConverter = (reportConverter ?? throw new System.ArgumentNullException("reportConverter"));
            report = (reportCurveOverlay ?? throw new System.ArgumentNullException("reportCurveOverlay"));
            this.logger = (logger ?? throw new System.ArgumentNullException("logger"));
            this.zContainerNum = zContainerNum;
            // The bounds object must exist before the evaluator and builder are constructed,
            // because both capture it.
            chartBounds = new AxisBounds();
            evaluationFactory = new CurveEvaluator(GeneratorContextBase, Report, ChartBounds, Logger);
            curveFactory = new CurveOverlayBuilder(GeneratorContextBase, transformCurveFitFactory, ChartBounds, Logger);
            // CreateColorsManager reads Report and GeneratorContext, so this must stay after
            // report and generatorContextBase are assigned.
            colorsManager = CreateColorsManager();
        }
        private IReportConverter ReportConverter
        {
            get
            {
                return reportConverter;
            }
        }
        private IExpressionSettingsHost GeneratorContextBase
        {
            get
            {
                return generatorContextBase;
            }
        }
        private IGeneratorContext GeneratorContext
        {
            get
            {
                return GeneratorContextBase.GeneratorContext;
            }
        }
        private IAnalysisSaamService SaamService
        {
            get
            {
                return GeneratorContext.SaamService;
            }
        }
        private CurveOverlayReport Report
        {
            get
            {
                return report;
            }
        }
        private ICalculationLoggerBase Logger
        {
            get
            {
                return logger;
            }
        }
        private int ZContainerNum
        {
            get
            {
                return zContainerNum;
            }
        }
        private AxisBounds ChartBounds
        {
            get
            {
                return chartBounds;
            }
        }
        private CurveEvaluator EvaluationFactory
        {
            get
            {
                return evaluationFactory;
            }
        }
        private CurveOverlayBuilder CurveFactory
        {
            get
            {
                return curveFactory;
            }
        }
        private ColorCycle ColorsManager
        {
            get
            {
                return colorsManager;
            }
        }
        /// <summary>
        /// Returns the analysis table first, then the chart data, then the evaluation table if one
        /// was built; the steps below must run in this order because later ones read bounds and
        /// evaluation data set by earlier ones.
        /// </summary>
        public ITableData[] CreateTableData()
        {
            // Empty or null titles fall back to fixed text, and these resolved titles are used
            // both in the log and on the charts.
            string title = string.IsNullOrEmpty(Report.Title) ? DefaultTitle : Report.Title;
            string xAxisTitle = string.IsNullOrEmpty(Report.XAxisTitle) ? "X axis" : Report.XAxisTitle;
            string yAxisTitle = string.IsNullOrEmpty(Report.YAxisTitle) ? "Y axis" : Report.YAxisTitle;
            LogChartSettings(title, xAxisTitle, yAxisTitle);
            CurveEvaluation[] evaluations = Report.Evaluations;
            if (evaluations != null)
            {
                evaluations.ForEach(LogEvaluationSettings);
            }
            IReadOnlyList<CurveSeriesBuilder> curves = CreateAllCurveSeries();
            // No usable curves means no tables at all, not an empty chart.
            if (!curves.Any())
            {
                WarnNoCurves();
                return Array.Empty<ITableData>();
            }
            // Bounds come from calibration points only, and both chart builders below read them.
            UpdateChartBounds(curves);
            // Each curve's own evaluations are added before the report-wide ones, so in the
            // evaluation table a curve's own rows come first, followed by the shared rows for that
            // same curve.
            AddCurveEvaluations(curves);
            AddReportEvaluations(curves);
            AnalysisControl analysisControl = new AnalysisControl
            {
                Chart = CreateChartType(curves, title, xAxisTitle, yAxisTitle)
            };
            // Built before the chart description is attached, so the same table feeds both the
            // description and the returned list.
            EvaluationTableData evaluationTable = CreateEvaluationTable(curves);
            AddEvaluationTableDescription(evaluationTable, analysisControl);
            List<ITableData> tables = new List<ITableData>
            {
                new AnalysisTableData
                {
                    AnalysisControl = analysisControl,
                    Id = Report.Id
                },
                CreateChartData(curves, title, xAxisTitle, yAxisTitle)
            };
            if (evaluationTable != null)
            {
                tables.Add(evaluationTable);
            }
            return tables.ToArray();
        }
        private void AddEvaluationTableDescription(EvaluationTableData evaluationTable, AnalysisControl analysisControl)
        {
            if (evaluationTable == null)
            {
                return;
            }
            // The evaluation table is converted into a report and set as the only description
            // entry of the chart, replacing any earlier one.
            Report report = ReportConverter.Convert(new EvaluationTableData[1]
            {
                evaluationTable
            });
            analysisControl.Chart.Description = new ChartTypeContent[1]
            {
                new ChartTypeContent
                {
                    Report = report
                }
            };
        }
        /// <summary>
        /// Every report-wide evaluation is applied to every curve; for example, 3 curves and 2
        /// evaluations give 6 evaluation series. Fit values are computed once per curve and reused
        /// for each evaluation.
        /// </summary>
        private void AddReportEvaluations(IReadOnlyList<CurveSeriesBuilder> curves)
        {
            CurveEvaluation[] reportEvaluations = Report.Evaluations;
            if (reportEvaluations == null || !reportEvaluations.Any())
            {
                return;
            }
            foreach (CurveSeriesBuilder curve in curves)
            {
                Dictionary<string, double> fitValues = GetFitValues(curve.TransformCurveFit.FittedResult);
                CurveEvaluation[] evaluations = Report.Evaluations;
                for (int index = 0; index < evaluations.Length; index++)
                {
                    CurveEvaluation evaluation = evaluations[index];
                    curve.EvaluationsData.Add(EvaluationFactory.EvaluateCurve(evaluation, fitValues, curve));
                }
            }
        }
        private IReadOnlyList<CurveSeriesBuilder> CreateAllCurveSeries()
        {
            // SelectMany passes each report curve's position in Report.Curves, which
            // CreateCurveSeries uses for the default name. One report curve can yield several
            // series.
            return Report.Curves.SelectMany(CreateCurveSeries).ToArray();
        }
        private ColorCycle CreateColorsManager()
        {
            // Sized for every curve and evaluation in every container; for example, 2 curves, 1
            // evaluation and 4 containers give room for (2 + 1) * 4 = 12 colors.
            int curveCount = Report.Curves.Length;
            CurveEvaluation[] evaluations = Report.Evaluations;
            int evaluationCount = (evaluations != null) ? evaluations.Length : 0;
            return new ColorCycle((curveCount + evaluationCount) * GeneratorContext.GetContainers().Count);
        }
        /// <summary>
        /// Any exception, including a failed container check or a missing source, becomes a warning
        /// with its message and an empty result, so the remaining curves are still built.
        /// </summary>
        private CurveSeriesBuilder[] CreateCurveSeries(CurveOverlayReportCurve curve, int index)
        {
            try
            {
                ValidateContainer(curve);
                if (string.IsNullOrEmpty(curve.Name))
                {
                    // Writes the default name back onto the report curve itself; the curve at
                    // index 0 becomes "Curve 1".
                    curve.Name = $"Curve {index + 1}";
                }
                return GetCurveSeries(curve).ToArray();
            }
            catch (Exception exception)
            {
                WarnCurveNotFound(exception.Message);
                return Array.Empty<CurveSeriesBuilder>();
            }
        }
        private void WarnNoCurves()
        {
            ShowWarning("The chart contains no curves and will not be included in the report.", MtaKnownNotifications.CreateCustom());
        }
        private void WarnCurveNotFound(string message)
        {
            ShowWarning(message, MtaKnownNotifications.CurveNotFound);
        }
        private void ShowWarning(string message, NotificationKind notificationKind)
        {
            Logger.Write(message, CalculationLogLevel.Detailed);
            // The user-facing message is prefixed with the report element id, while the log entry
            // above keeps the bare message.
            string text = string.Concat("For Curve Overlay report element ", Report.Id, ": ", message);
            PluginSaamMessageInfo messageInfo = new PluginSaamMessageInfo(notificationKind, text, SaamMessageType.Warning, true, true, "");
            SaamService.ShowSaam(messageInfo);
        }
        private IEnumerable<CurveSeriesBuilder> GetCurveSeries(CurveOverlayReportCurve curve)
        {
            // A specified transform number takes priority over a file path; with neither, the
            // exception below is caught in CreateCurveSeries and shown as a warning.
            if (curve.TransformNumSpecified)
            {
                // The builder can return null entries, and those are dropped here.
                return CurveFactory.CreateCurves(curve, GetAnalysisControls(curve).ToArray(), ColorsManager).Where(IsCurveIncluded);
            }
            if (!string.IsNullOrEmpty(curve.FilePath))
            {
                // A file-based curve is a single series and takes one color from the shared cycle.
                return CurveFactory.CreateCurveFromFile(curve, ColorsManager.NextColor(), ZContainerNum + 1).AsArray();
            }
            throw new Exception("Transform number or Curve file path not specified.");
        }
        private static bool IsCurveIncluded(CurveSeriesBuilder curve)
        {
            // A container whose transform gave no fit yields no curve.
            return curve != null;
        }
        private EvaluationTableData CreateEvaluationTable(IEnumerable<CurveSeriesBuilder> curves)
        {
            // Flattens the evaluation series in curve order; returning null tells callers to skip
            // both the table and the chart description.
            EvaluationSeries[] evaluationSeries = curves.SelectMany(curve => curve.EvaluationsData).ToArray();
            if (evaluationSeries.Length == 0)
            {
                return null;
            }
            return new EvaluationTableData
            {
                Id = "EvaluationTable" + Report.Id,
                IncludeDescription = true,
                IncludeHeader = false,
                IncludeExpression = false,
                IncludeFirstColumn = true,
                FirstColumnHeader = "Curve",
                FirstColumnIsBold = true,
                SheetName = Report.SheetName,
                Rows = evaluationSeries.Select(series => series.TableRow).ToList()
            };
        }
        private IEnumerable<AnalysisControl> GetAnalysisControls(CurveOverlayReportCurve curve)
        {
            // TransformNum is one-based, so transform 1 is element 0 of the configured transform
            // array.
            Transform transform = GeneratorContext.GetConfig().Transforms.Transform[curve.TransformNum - 1];
            AnalysisControlChartData[] chartData = GeneratorContext.GetTransformOutputs().EnumerateAnalysisControlChartData(curve.TransformNum).ToArray();
            if (!chartData.Any())
            {
                return Enumerable.Empty<AnalysisControl>();
            }
            // By default every container's chart data for the transform is kept.
            Func<AnalysisControlChartData, bool> filter = data => true;
            // For a standard curve fit from the library, only container 1 is used and the curve's
            // own container setting is ignored.
            if (transform != null && transform.ClassName == ClassName.StandardCurveFitFromLibrary)
            {
                filter = data => data.ContainerNum == 1;
            }
            else if (curve.Container > -1)
            {
                filter = data => data.ContainerNum == curve.Container + 1;
            }
            return chartData.Where(filter).Select(data => data.AnalysisControl);
        }
        private void AddCurveEvaluations(IEnumerable<CurveSeriesBuilder> curves)
        {
            foreach (CurveSeriesBuilder curve in curves)
            {
                curve.EvaluationsData.AddRange(GetCurveEvaluations(curve, curve.OriginalCurve));
            }
        }
        /// <summary>
        /// Yields lazily, so evaluation happens when AddRange enumerates it. A null or empty
        /// evaluation list yields nothing.
        /// </summary>
        private IEnumerable<EvaluationSeries> GetCurveEvaluations(CurveSeriesBuilder curveSeries, CurveOverlayReportCurve curve)
        {
            if (curve.Evaluations != null && curve.Evaluations.Any())
            {
                Dictionary<string, double> fitValues = GetFitValues(curveSeries.TransformCurveFit.FittedResult);
                CurveEvaluation[] evaluations = curve.Evaluations;
                for (int index = 0; index < evaluations.Length; index++)
                {
                    CurveEvaluation evaluation = evaluations[index];
                    yield return EvaluationFactory.EvaluateCurve(evaluation, fitValues, curveSeries);
                }
            }
        }
        /// <summary>
        /// Builds a name-to-value lookup of fit parameters plus goodness measures under their
        /// user-input names. Dictionary.Add throws on a repeated key, and nothing in
        /// AddCurveEvaluations or AddReportEvaluations catches it.
        /// </summary>
        private Dictionary<string, double> GetFitValues(TransformCurveFitResult fitResult)
        {
            Dictionary<string, double> values = new Dictionary<string, double>();
            if (fitResult.FitParameters != null)
            {
                foreach (FitParameter parameter in fitResult.FitParameters)
                {
                    values.Add(parameter.Parameter, parameter.Value);
                }
            }
            if (fitResult.GoodnessMeasures != null)
            {
                foreach (GoodnessMeasure measure in fitResult.GoodnessMeasures)
                {
                    // Measures whose type has no user-input name are skipped. For the others, the
                    // key is found by reverse lookup, taking the first name mapped to that type.
                    if (CurveFitHelper.GoodnessParametersUserInputName.ContainsValue(measure.Type))
                    {
                        values.Add(CurveFitHelper.GoodnessParametersUserInputName.FirstOrDefault((KeyValuePair<string, GoodnessMeasureType> pair) => pair.Value == measure.Type).Key, measure.Value);
                    }
                }
            }
            return values;
        }
        private void ValidateContainer(CurveOverlayReportCurve curve)
        {
            // Accepted values run from -1 up to the container count minus one; with 3 containers,
            // -1, 0, 1 and 2 pass and 3 throws.
            if (curve.Container < -1 || curve.Container >= GeneratorContext.GetContainers().Count)
            {
                throw new Exception("Curve container is out of valid containers range.");
            }
        }
        private ChartData CreateChartData(IEnumerable<CurveSeriesBuilder> curves, string title, string xAxisTitle, string yAxisTitle)
        {
            CloneableList<ReportChartSeries> series = new CloneableList<ReportChartSeries>();
            // OrderBy is stable and false sorts before true, so series that explicitly hide their
            // legend move to the end while all other series keep their relative order.
            series.AddRange(curves.SelectMany(curve => curve.ReportSeries).OrderBy(chartSeries => chartSeries.ShowLegendSpecified && !chartSeries.ShowLegend));
            ChartData chartData = new ChartData
            {
                Id = Report.Id,
                XAxisType = ((Report.XAxisType == ChartAxisType.Linear) ? ChartAxisType.Linear : ChartAxisType.Logarithmic),
                YAxisType = ((Report.YAxisType == ChartAxisType.Linear) ? ChartAxisType.Linear : ChartAxisType.Logarithmic),
                ChartTitle = title,
                ChartSeries = series.GetClonedList(),
                XMax = ChartBounds.XBounds.Max,
                XMin = ChartBounds.XBounds.Min,
                XMinSpecified = true,
                YMinSpecified = !AxisScaling.IsSkewedRange(ChartBounds.YBounds),
                YMin = AxisScaling.ExpandToTickBoundaries(ChartBounds.YBounds).Min,
                XAxisTitle = xAxisTitle,
                YAxisTitle = yAxisTitle,
                Type = ReportChartType.ScatterXY,
                SheetName = (string.IsNullOrEmpty(Report.SheetName) ? string.Empty : Report.SheetName),
                CustomizableChartType = CustomizableChartType.XYPlot
            };
            // Log bases are applied after the chart data exists, then the report's customization
            // is merged with processor data and validated before it is attached.
            CurveFitHelper.SetReportChartAxisLogValues(chartData, Report.XAxisLogBase, Report.YAxisLogBase, DefaultTitle, Report.Id);
            ChartCustomization customization = CurveFitHelper.UpdateCustomization(Report.ChartCustomization, null, GeneratorContext.GetProcessorData());
            CurveFitHelper.ValidateAsReportCustomization(customization, DefaultTitle, Report.Id);
            chartData.ChartCustomization = customization;
            return chartData;
        }
        private ChartType CreateChartType(IEnumerable<CurveSeriesBuilder> curves, string title, string xAxisTitle, string yAxisTitle)
        {
            CloneableList<ChartTypeDataSeries> series = new CloneableList<ChartTypeDataSeries>();
            series.AddRange(curves.SelectMany(curve => curve.ChartTypeSeries));
            // Unlike CreateChartData, both axes here take the raw bounds for min and max without
            // tick expansion, and the chart id is the resolved title.
            return new ChartType
            {
                Id = title,
                Type = ChartTypeType.ScatterXY,
                Title = title,
                LegendShow = true,
                LegendPosition = Position.Bottom,
                LegendPositionSpecified = true,
                FitLine = new ChartTypeFitLine
                {
                    Type = ChartTypeFitLineType.None
                },
                Axis = new ChartTypeAxis[2]
                {
                    new ChartTypeAxis
                    {
                        Id = ChartTypeAxisID.X,
                        Type = ((Report.XAxisType == ChartAxisType.Linear) ? ChartTypeAxisType.Lin : ChartTypeAxisType.Log),
                        Title = xAxisTitle,
                        Min = ChartBounds.XBounds.Min,
                        MinSpecified = true,
                        Max = ChartBounds.XBounds.Max,
                        MaxSpecified = true
                    },
                    new ChartTypeAxis
                    {
                        Id = ChartTypeAxisID.Y,
                        Type = ((Report.YAxisType == ChartAxisType.Linear) ? ChartTypeAxisType.Lin : ChartTypeAxisType.Log),
                        Title = yAxisTitle,
                        Min = ChartBounds.YBounds.Min,
                        MinSpecified = true,
                        Max = ChartBounds.YBounds.Max,
                        MaxSpecified = true
                    }
                },
                Data = new ChartTypeData
                {
                    Series = series.GetClonedArray()
                }
            };
        }
        private void UpdateChartBounds(IReadOnlyList<CurveSeriesBuilder> curves)
        {
            // Every calibration point of every curve is fed to the tracker, and its final X and Y
            // ranges replace the shared bounds.
            RangsolmeVio tracker = new RangsolmeVio();
            foreach (CurveLibraryDataPoint point in curves.SelectMany(curve => curve.CurveElement.CalibrationData.Points))
            {
                tracker.IncludePoint(point.X, point.Y);
            }
            ChartBounds.XBounds = tracker.GetXRange();
            ChartBounds.YBounds = tracker.GetYRange();
            // Precision rounding runs after the ranges are set, so it adjusts the computed
            // minimums.
            ApplyAxisPrecision();
        }
        private void ApplyAxisPrecision()
        {
            if (Report.XAxisPrecisionSpecified)
            {
                RoundXBounds();
            }
            if (Report.YAxisPrecisionSpecified)
            {
                RoundYBounds();
            }
        }
        private void RoundXBounds()
        {
            ChartBounds.XBounds = RoundDownMin(ChartBounds.XBounds, Report.XAxisPrecision);
        }
        private void RoundYBounds()
        {
            ChartBounds.YBounds = RoundDownMin(ChartBounds.YBounds, Report.YAxisPrecision);
        }
        /// <summary>
        /// Only the minimum is passed through RoundDown with the given precision, and the maximum
        /// is kept as computed.
        /// </summary>
        private SegmentRange RoundDownMin(SegmentRange range, int precision)
        {
            return new SegmentRange(DoubleFormattingTypes.RoundDown((decimal)range.Min, precision), range.Max);
        }
        private void LogChartSettings(string title, string xAxisTitle, string yAxisTitle)
        {
            // Chart settings are logged at Summary level under their own section heading.
            LogSettings("Curve Overlay Settings", GetChartSettingLines(title, xAxisTitle, yAxisTitle));
        }
        private void LogEvaluationSettings(CurveEvaluation evaluation)
        {
            // One log section per report-wide evaluation, titled with the evaluation's name.
            LogSettings("Evaluation '" + evaluation.Name + "' Settings", GetEvaluationSettingLines(evaluation));
        }
        private IEnumerable<string> GetChartSettingLines(string title, string xAxisTitle, string yAxisTitle)
        {
            yield return "Title: " + title;
            yield return "X Axis title: " + xAxisTitle;
            yield return "Y Axis title: " + yAxisTitle + ".";
        }
        private IEnumerable<string> GetEvaluationSettingLines(CurveEvaluation evaluation)
        {
            yield return $"Type: {evaluation.Type}";
            // Expression and description text pass through the host's formatter before they are
            // logged.
            yield return "Expression: " + GeneratorContextBase.FormatSettingStringValue(evaluation.Expression);
            yield return "Description: " + GeneratorContextBase.FormatSettingStringValue(evaluation.Description);
            yield return $"Plot on Chart: {evaluation.Plot}";
        }
        private void LogSettings(string title, IEnumerable<string> lines)
        {
            // The title is written first, and the logger it returns is used as the section, so
            // each line is nested under that heading.
            ICalculationLoggerBase section = Logger.Write(title, CalculationLogLevel.Summary);
            foreach (string line in lines)
            {
                section.Write(line, CalculationLogLevel.Summary);
            }
        }
    }
}
