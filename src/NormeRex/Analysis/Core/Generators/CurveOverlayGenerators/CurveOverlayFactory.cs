/*
 * Builds a curve overlay report element from configured curves, producing an interactive
 * analysis-control chart, a report chart and, when any evaluation exists, an evaluation table.
 * Generate gathers one or more series per curve, then computes shared axis bounds from their
 * calibration points, then attaches curve-level and report-level evaluations. One ChartBounds
 * instance is handed to both the evaluation and curve factories at construction, so the bounds
 * that AdjustBounds writes into it are visible to them. A curve that fails validation or
 * generation raises a suppressible warning and adds no series. If no series remain, a chart-level
 * warning is raised instead and nothing is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Analysis.Core.Generators.TransformContentGenerators;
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

namespace NormeRex.Analysis.Core.Generators.CurveOverlayGenerators
{
    internal class CurveOverlayFactory
    {
        /// <summary>
        /// Fallback chart title, and the report name passed to the axis-log and customization
        /// helpers regardless of the user's title.
        /// </summary>
        private const string CurveOverlayReportElementName = "Curve Overlay";

        /// <summary>
        /// The transform fit factory is checked here but only passed on to CurveSeriesFactory, not
        /// stored; zContainerNum is not range-checked.
        /// </summary>
        public CurveOverlayFactory(IGeneratorContextBase generatorContextBase, ITransformCurveFitFactory transformCurveFitFactory, IReportConverter reportConverter, CurveOverlayReport reportCurveOverlay, ICalculationLoggerBase logger, int zContainerNum)
        {
            if (transformCurveFitFactory is null)
            {
                throw new ArgumentNullException(nameof(transformCurveFitFactory));
            }
            GeneratorContextBase = generatorContextBase ?? throw new ArgumentNullException(nameof(generatorContextBase));
            ReportConverter = reportConverter ?? throw new ArgumentNullException(nameof(reportConverter));
            Report = reportCurveOverlay ?? throw new ArgumentNullException(nameof(reportCurveOverlay));
            Logger = logger ?? throw new ArgumentNullException(nameof(logger));
            ZContainerNum = zContainerNum;

            // Created before the two factories so that both hold the same instance that
            // AdjustBounds later fills.
            this.ChartBounds = new ChartBounds();
            this.EvaluationFactory = new EvaluationFactory(this.GeneratorContextBase, this.Report, this.ChartBounds, this.Logger);
            this.CurveFactory = new CurveSeriesFactory(this.GeneratorContextBase, transformCurveFitFactory, this.ChartBounds, this.Logger);
            // Has to run after Report and GeneratorContextBase are assigned, because
            // GetCurveColorsManager reads both.
            this.ColorsManager = GetCurveColorsManager();
        }

        private IReportConverter ReportConverter { get; }

        private IGeneratorContextBase GeneratorContextBase { get; }

        /// <summary>
        /// Resolved through the base context on every access rather than cached.
        /// </summary>
        private IGeneratorContext GeneratorContext => this.GeneratorContextBase.GeneratorContext;

        private IAnalysisSaamService SaamService => this.GeneratorContext.SaamService;

        private CurveOverlayReport Report { get; }

        private ICalculationLoggerBase Logger { get; }

        private int ZContainerNum { get; }

        private ChartBounds ChartBounds { get; }

        private EvaluationFactory EvaluationFactory { get; }
        private CurveSeriesFactory CurveFactory { get; }
        private CurveColorsManager ColorsManager { get; }

        /// <summary>
        /// Returns the analysis-control content and the report chart, plus the evaluation table
        /// when one was built, or an empty array when no curve produced a series.
        /// </summary>
        public ITableData[] Generate()
        {
            var reportName = string.IsNullOrEmpty(this.Report.Title) ? CurveOverlayReportElementName : this.Report.Title;
            var xAxisTitle = string.IsNullOrEmpty(this.Report.XAxisTitle) ? "X axis" : this.Report.XAxisTitle;
            var yAxisTitle = string.IsNullOrEmpty(this.Report.YAxisTitle) ? "Y axis" : this.Report.YAxisTitle;

            LogCurveOverlaySettings(reportName, xAxisTitle, yAxisTitle);
            // A null report-level evaluation list skips this logging entirely.
            this.Report.Evaluations?.ForEach(LogCurveEvaluationSettings);

            var series = GetCurvesSeriesData();

            // Empty when there are no curves or every curve was rejected and already reported by
            // GetCurveSeries.
            if (!series.Any())
            {
                ReportChartInvalid();
                return Array.Empty<ITableData>();
            }

            // Bounds are set before any evaluation is created, so the evaluation factory sees
            // computed bounds in the shared ChartBounds. Per-curve evaluations are added before
            // report-level ones, which fixes their row order in the table.
            AdjustBounds(series);
            EvaluateAndAppendEvaluationToSeries(series);
            AppendCurveEvaluationsToSeries(series);

            var analysisControl = new AnalysisControl { Chart = CreateAnalysisControlChart(series, reportName, xAxisTitle, yAxisTitle) };
            // The same table is both embedded in the analysis-control chart description and
            // returned as a separate item.
            var evalTable = GenerateEvaluationsTable(series);
            AppendEvalTableToAnalysisControl(evalTable, analysisControl);

            var result = new List<ITableData>
            {
                new AnalysisControlContent { AnalysisControl = analysisControl, Id = this.Report.Id }, CreateReportChart(series, reportName, xAxisTitle, yAxisTitle)
            };

            if (!(evalTable is null))
            {
                result.Add(evalTable);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Converts the table to report form and replaces the chart Description with it; a null
        /// table leaves the chart unchanged.
        /// </summary>
        private void AppendEvalTableToAnalysisControl(EvaluationTableData evalTable, AnalysisControl analysisControl)
        {
            if (evalTable is null)
            {
                return;
            }

            var evalAsReport = ReportConverter.Convert(new[] { evalTable });
            analysisControl.Chart.Description = new[] { new ChartTypeContent { Report = evalAsReport } };
        }

        /// <summary>
        /// Report-level evaluations apply to every series, each using that series' own fit
        /// variables: 3 series and 2 evaluations add 6 entries.
        /// </summary>
        private void AppendCurveEvaluationsToSeries(IReadOnlyList<SeriesData> series)
        {
            if (this.Report.Evaluations?.Any() != true)
            {
                return;
            }

            foreach (var s in series)
            {
                var variables = GetTransformFitOutputVariables(s.TransformCurveFit.FittedResult);
                foreach (var e in this.Report.Evaluations)
                {
                    s.EvaluationsData.Add(this.EvaluationFactory.GetEvaluation(e, variables, s));
                }
            }
        }

        /// <summary>
        /// SelectMany's index overload passes each curve's position, used for default names. One
        /// curve may yield several series (one per matching chart) or none.
        /// </summary>
        private IReadOnlyList<SeriesData> GetCurvesSeriesData()
        {
            return this.Report.Curves
                .SelectMany(GetCurveSeries)
                .ToArray();
        }

        /// <summary>
        /// Palette size is (curves + report evaluations) × containers: 2 curves, 1 evaluation and 3
        /// containers give 9. Report.Curves is read without a null check.
        /// </summary>
        private CurveColorsManager GetCurveColorsManager()
        {
            return new CurveColorsManager((this.Report.Curves.Length + (this.Report.Evaluations?.Length ?? 0)) * this.GeneratorContext.GetContainers().Count);
        }

        /// <summary>
        /// Unnamed curves are renamed in place to "Curve N" with a one-based N, so the third curve
        /// becomes "Curve 3". Any exception from validation or series generation becomes a warning,
        /// and the curve contributes no series.
        /// </summary>
        private SeriesData[] GetCurveSeries(CurveOverlayReportCurve curve, int index)
        {
            try
            {
                ValidateContainerNumber(curve);

                if (string.IsNullOrEmpty(curve.Name))
                {
                    curve.Name = string.Format("Curve {0}", index + 1);
                }

                return GetCurveSeriesUnsafe(curve).ToArray();
            }
            catch (Exception ex)
            {
                ReportCurveInvalid(ex.Message);
                return Array.Empty<SeriesData>();
            }
        }

        private void ReportChartInvalid()
        {
            ReportError("The chart contains no curves and will not be included in the report.", MtaKnownNotifications.CreateCustom());
        }

        private void ReportCurveInvalid(string message)
        {
            ReportError(message, MtaKnownNotifications.CurveNotFound);
        }

        /// <summary>
        /// Writes the message to the detailed calculation log, then shows a suppressible warning
        /// that names the report element id.
        /// </summary>
        private void ReportError(string message, NotificationKind kind)
        {
            Logger.Write(message, CalculationLogLevel.Detailed);
            var notification = string.Format(@"For Curve Overlay report element {0}: {1}", this.Report.Id, message);
            var messageInfo = new PluginSaamMessageInfo(kind, notification, SaamMessageType.Warning, canSuppress: true, shouldRaiseLogView: true);
            SaamService.ShowSaam(messageInfo);
        }

        /// <summary>
        /// A transform number wins over a file path when both are set. Null series from the factory
        /// are dropped. A file curve is placed at container number ZContainerNum + 1.
        /// </summary>
        private IEnumerable<SeriesData> GetCurveSeriesUnsafe(CurveOverlayReportCurve curve)
        {
            if (curve.TransformNumSpecified)
            {
                return CurveFactory
                    .GenerateCurveSeries(curve, FindCorrespondingCharts(curve).ToArray(), this.ColorsManager)
                    .Where(c => c != null);
            }

            if (!string.IsNullOrEmpty(curve.FilePath))
            {
                //get and use first available color from palette because there isn't any more input data which can be used
                return CurveFactory.GenerateCurveSeriesFromFile(curve, this.ColorsManager.GetNextColor(), this.ZContainerNum + 1).AsArray();
            }

            // Thrown when neither source is set and caught in GetCurveSeries, which turns it into
            // a curve warning.
            throw new Exception("Transform number or Curve file path not specified.");
        }

        /// <summary>
        /// Rows follow series order, and within each series the curve-level evaluations come before
        /// the report-level ones.
        /// </summary>
        private EvaluationTableData GenerateEvaluationsTable(IEnumerable<SeriesData> series)
        {
            var evals = series.SelectMany(c => c.EvaluationsData).ToArray();
            if (evals.Length == 0)
            {
                //evaluation table will not be appended to the report content
                return null;
            }

            // The id is derived from the report id so that each overlay element gets its own table
            // id.
            return new EvaluationTableData
            {
                Id = "EvaluationTable" + this.Report.Id,
                IncludeDescription = true,
                IncludeHeader = false,
                IncludeExpression = false,
                IncludeFirstColumn = true,
                FirstColumnHeader = "Curve",
                FirstColumnIsBold = true,
                SheetName = this.Report.SheetName,
                Rows = evals.Select(e => e.AsEvaluationRow).ToList()
            };
        }

        /// <summary>
        /// TransformNum is one-based, so 3 reads Transform[2]; an out-of-range number throws and is
        /// reported as a curve warning. curve.Container is zero-based with -1 meaning all
        /// containers, while ContainerNum in the output data is one-based.
        /// </summary>
        private IEnumerable<AnalysisControl> FindCorrespondingCharts(CurveOverlayReportCurve curve)
        {
            var transform = this.GeneratorContext.GetConfig().Transforms.Transform[curve.TransformNum - 1];
            var transformOutputs = this.GeneratorContext.GetTransformOutputs();
            var outputData = transformOutputs.EnumerateAnalysisControlChartData(curve.TransformNum).ToArray();

            // A transform with no chart output yields no charts, and the curve factory receives an
            // empty array.
            if (!outputData.Any())
            {
                return Enumerable.Empty<AnalysisControl>();
            }

            // The default keeps outputs of every container, which is the case when curve.Container
            // is -1.
            Func<AnalysisControlChartData, bool> wherePredicate = _ => true;
            if (transform != null && transform.ClassName == ClassName.StandardCurveFitFromLibrary)
            {
                //there could be more containers for this transform output. However
                //so far we only support single container output for library curve transform, regardless
                //of whichever container user picks.
                wherePredicate = c => c.ContainerNum == 1;
            }
            else if (curve.Container > -1)
            {
                //curve container is set
                wherePredicate = c => c.ContainerNum == (curve.Container + 1);
            }

            //all transform outputs of specified container
            return outputData
                .Where(wherePredicate)
                .Select(p => p.AnalysisControl);
        }

        /// <summary>
        /// Adds the evaluations defined on each series' own source curve; series built from the
        /// same curve all get that curve's evaluations.
        /// </summary>
        private void EvaluateAndAppendEvaluationToSeries(IEnumerable<SeriesData> series)
        {
            foreach (var s in series)
            {
                s.EvaluationsData.AddRange(GetEvaluation(s, s.OriginalCurve));
            }
        }

        /// <summary>
        /// Lazy iterator: fit variables are only computed when the curve has evaluations, and the
        /// items are created when AddRange enumerates them.
        /// </summary>
        private IEnumerable<EvaluationsData> GetEvaluation(SeriesData seriesData, CurveOverlayReportCurve curve)
        {
            if (curve.Evaluations?.Any() != true)
            {
                yield break;
            }

            var variables = GetTransformFitOutputVariables(seriesData.TransformCurveFit.FittedResult);

            foreach (var evalItem in curve.Evaluations)
            {
                yield return this.EvaluationFactory.GetEvaluation(evalItem, variables, seriesData);
            }
        }

        /// <summary>
        /// Maps names to values: fit parameters under their parameter names, and goodness measures
        /// under their user input names. Dictionary.Add throws ArgumentException if two entries
        /// resolve to the same name.
        /// </summary>
        private Dictionary<string, double> GetTransformFitOutputVariables(TransformCurveFitResult fitResult)
        {
            var variables = new Dictionary<string, double>();
            if (!(fitResult.FitParameters is null))
            {
                foreach (var fitParam in fitResult.FitParameters)
                {
                    variables.Add(fitParam.Parameter, fitParam.Value);
                }
            }

            if (!(fitResult.GoodnessMeasures is null))
            {
                foreach (var goodnessMeasure in fitResult.GoodnessMeasures)
                {
                    // The helper map is keyed by user input name with the measure type as value,
                    // so this is a reverse lookup. Measure types without a name are skipped, and
                    // when several names share a type, the first in enumeration order is used.
                    if (CurveFitHelper.GoodnessParametersUserInputName.ContainsValue(goodnessMeasure.Type))
                    {
                        variables.Add(CurveFitHelper.GoodnessParametersUserInputName.FirstOrDefault(x => x.Value == goodnessMeasure.Type).Key, goodnessMeasure.Value);
                    }
                }
            }

            return variables;
        }

        /// <summary>
        /// Valid values run from -1 up to container count - 1: with 2 containers, -1, 0 and 1 pass
        /// and 2 throws.
        /// </summary>
        private void ValidateContainerNumber(CurveOverlayReportCurve curve)
        {
            // containers range
            if (curve.Container < -1 || curve.Container >= (this.GeneratorContext.GetContainers()).Count)
            {
                throw new Exception("Curve container is out of valid containers range.");
            }
        }

        private ChartData CreateReportChart(IEnumerable<SeriesData> series, string title, string xAxisTitle, string yAxisTitle)
        {
            var curveSeries = new CloneableList<ReportChartSeries>();
            // OrderBy is stable and false sorts before true, so series with ShowLegend explicitly
            // false move to the end and all other series keep their order.
            curveSeries.AddRange(series.SelectMany(s => s.AsReportSeries)
                .OrderBy(s => s.ShowLegendSpecified && !s.ShowLegend));
            var chart = new ChartData
            {
                Id = this.Report.Id,
                XAxisType = ((this.Report.XAxisType == ChartAxisType.Linear) ? ChartAxisType.Linear : ChartAxisType.Logarithmic),
                YAxisType = ((this.Report.YAxisType == ChartAxisType.Linear) ? ChartAxisType.Linear : ChartAxisType.Logarithmic),
                ChartTitle = title,
                ChartSeries = curveSeries.GetClonedList(),
                XMax = this.ChartBounds.XBounds.Max,
                XMin = this.ChartBounds.XBounds.Min,
                XMinSpecified = true,
                YMinSpecified = !ExcelChartYBounds.CanUseAuto(this.ChartBounds.YBounds),
                YMin = ExcelChartYBounds.Evaluate(this.ChartBounds.YBounds).Min,
                XAxisTitle = xAxisTitle,
                YAxisTitle = yAxisTitle,
                Type = ReportChartType.ScatterXY,
                SheetName = string.IsNullOrEmpty(this.Report.SheetName) ? string.Empty : this.Report.SheetName,
                CustomizableChartType = CustomizableChartType.XYPlot
            };
            // These helpers adjust the already built chart and validate the customization,
            // reporting under the fixed element name and the report id.
            CurveFitHelper.SetReportChartAxisLogValues(chart, this.Report.XAxisLogBase, this.Report.YAxisLogBase, reportName: CurveOverlayReportElementName, reportId: this.Report.Id);
            var customization = CurveFitHelper.UpdateCustomization(this.Report.ChartCustomization);
            CurveFitHelper.ValidateAsReportCustomization(customization, reportName: CurveOverlayReportElementName, reportId: this.Report.Id);
            chart.ChartCustomization = customization;

            return chart;
        }

        /// <summary>
        /// Unlike the report chart, both axes get explicit minimum and maximum values, the minimums
        /// are narrowed to float, and series keep their original order.
        /// </summary>
        private ChartType CreateAnalysisControlChart(IEnumerable<SeriesData> series, string title, string xAxisTitle, string yAxisTitle)
        {
            var curveSeries = new CloneableList<ChartTypeDataSeries>();
            curveSeries.AddRange(series.SelectMany(s => s.AsAnalysisControlSeries));

            var result = new ChartType();
            // The resolved title doubles as the chart id.
            result.Id = title;
            result.Type = ChartTypeType.ScatterXY;
            result.Title = title;
            result.LegendShow = true;
            result.LegendPosition = Position.Top;
            result.LegendPositionSpecified = true;
            result.FitLine = new ChartTypeFitLine
            {
                Type = ChartTypeFitLineType.None
            };
            result.Axis = new[]
            {
                new ChartTypeAxis
                {
                    Id = ChartTypeAxisID.X, Type = this.Report.XAxisType == ChartAxisType.Linear ? ChartTypeAxisType.Lin : ChartTypeAxisType.Log, Title = xAxisTitle,
                    Min = (float)this.ChartBounds.XBounds.Min, MinSpecified = true, Max = this.ChartBounds.XBounds.Max, MaxSpecified = true
                },
                new ChartTypeAxis
                {
                    Id = ChartTypeAxisID.Y, Type = this.Report.YAxisType == ChartAxisType.Linear ? ChartTypeAxisType.Lin : ChartTypeAxisType.Log, Title = yAxisTitle,
                    Min = (float)this.ChartBounds.YBounds.Min, MinSpecified = true, Max = this.ChartBounds.YBounds.Max, MaxSpecified = true
                }
            };
            result.Data = new ChartTypeData { Series = curveSeries.GetClonedArray() };

            return result;
        }

        /// <summary>
        /// Bounds come only from the calibration points of each series' curve element. Both axes
        /// are overwritten on every call.
        /// </summary>
        private void AdjustBounds(IReadOnlyList<SeriesData> series)
        {
            var extremes = new ChartExtremes();
            foreach (var point in series.SelectMany(s => s.CurveElement.CalibrationData.Points))
            {
                extremes.Probe(point.X, point.Y);
            }

            this.ChartBounds.XBounds = extremes.GetXBounds();
            this.ChartBounds.YBounds = extremes.GetYBounds();

            RoundMinimums();
        }

        /// <summary>
        /// Only the minimums are rounded, and only for axes whose precision is specified; maximums
        /// keep their probed values.
        /// </summary>
        private void RoundMinimums()
        {
            if (this.Report.XAxisPrecisionSpecified)
            {
                RoundMinX();
            }

            if (this.Report.YAxisPrecisionSpecified)
            {
                RoundMinY();
            }
        }

        private void RoundMinX()
        {
            this.ChartBounds.XBounds = RoundMin(this.ChartBounds.XBounds, this.Report.XAxisPrecision);
        }

        private void RoundMinY()
        {
            this.ChartBounds.YBounds = RoundMin(this.ChartBounds.YBounds, this.Report.YAxisPrecision);
        }

        /// <summary>
        /// The minimum goes through decimal for rounding, so a value outside decimal's range, or
        /// NaN or infinity, makes the cast throw OverflowException.
        /// </summary>
        private Bounds RoundMin(Bounds bounds, int precision) => new Bounds(DoubleFormattingTypes.RoundDown((decimal)bounds.Min, precision), bounds.Max);

        /// <summary>
        /// Written at summary level, using the resolved titles rather than the raw report values.
        /// </summary>
        private void LogCurveOverlaySettings(string title, string xAxisTitle, string yAxisTitle)
        {
            LogSettings("Curve Overlay Settings", EnumerateXyPlotSettings(title, xAxisTitle, yAxisTitle));
        }

        /// <summary>
        /// The evaluation name is embedded in the log heading so that each evaluation's settings
        /// can be told apart.
        /// </summary>
        private void LogCurveEvaluationSettings(CurveEvaluation evaluation)
        {
            LogSettings($"Evaluation '{evaluation.Name}' Settings", EnumerateCurveEvaluationSettings(evaluation));
        }

        private IEnumerable<string> EnumerateXyPlotSettings(string title, string xAxisTitle, string yAxisTitle)
        {
            yield return $"Title: {title}";
            yield return $"X Axis title: {xAxisTitle}";
            yield return $"Y Axis title: {yAxisTitle}.";
        }

        private IEnumerable<string> EnumerateCurveEvaluationSettings(CurveEvaluation evaluation)
        {
            yield return $"Type: {evaluation.Type}";
            // Expression and description go through the context's setting formatter before they
            // are logged.
            yield return $"Expression: {this.GeneratorContextBase.FormatSettingStringValue(evaluation.Expression)}";
            yield return $"Description: {this.GeneratorContextBase.FormatSettingStringValue(evaluation.Description)}";
            yield return $"Plot on Chart: {evaluation.Plot}";
        }

        /// <summary>
        /// The heading entry returned by Logger.Write is the parent under which each setting line
        /// is written, so the settings appear nested beneath their title.
        /// </summary>
        private void LogSettings(string title, IEnumerable<string> settings)
        {
            var log = Logger.Write(title, CalculationLogLevel.Summary);

            foreach (var setting in settings)
            {
                log.Write(setting, CalculationLogLevel.Summary);
            }
        }
    }
}
