/*
 * Fits a calibration curve for one General Curve Fit transform and turns the fit into an
 * interactive chart and into report content. The static factory builds an instance and runs
 * DataInit. DataInit evaluates each calibrator's X and Y expressions, fits the chosen curve model,
 * and stores the fit, the fitted points, the axis settings and one curve-table row per calibrator.
 * CreateAnalysisControl, GetReportContentItems and GetChartContent then only read that stored
 * state, together with PointsOnCurve, EvaluationPoints and FitEvaluationTable. Those three are set
 * from outside this class. The X range of the plotted fit line is computed once and cached for
 * every later chart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NormeRex.MatrixTransform.Analysis.OrderSources;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.ReportContents;
using NormeRex.MatrixTransform.Analysis.ProcessorData;
using static NormeRex.Data.Layout.LayoutDetails;
using System.Xml.Serialization;
using NormeRex.MatrixTransform.Analysis.Transforms.StandardCurveFit;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.Analysis.Expressions;
using NormeRex.MatrixTransform.Analysis.Transforms;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.Data.Extensions;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits.NonLinear;
using NormeRex.CurveFits.Data.CurveFitData;
using NormeRex.CurveFits.Data.LogTransform;
using NormeRex.MatrixTransform.Analysis.CurveFits;

namespace NormeRex.MatrixTransform.Analysis.TransformData
{
    /// <summary>
    /// An instance is meant to be used only after DataInit has run, which CreateGeneralCurveData
    /// does before returning it; DataInit sets CurveFit, the axis settings and the fit points that
    /// the chart and report builders need.
    /// </summary>
    class GeneralCurveFitData : ITransformData
    {
        /// <summary>
        /// Evaluates to null when the transform's Settings.Item is some other settings type, which
        /// is why callers reach ChartCustomization through the null-conditional operator.
        /// </summary>
        private MatrixTransformAnalysisTransformsTransformSettingsGeneralCurveFit GeneralCurveFit
        {
            get
            {
                return (Transform.Settings.Item as MatrixTransformAnalysisTransformsTransformSettingsGeneralCurveFit);
            }
        }
        private MatrixTransformAnalysisTransformsTransform Transform { get; set; }
        /// <summary>
        /// Filled by GetFitMethodString in DataInit; later read for the display name, the weight
        /// method, UsedFitMethod and the best-fit search results.
        /// </summary>
        internal FitInfo FitSettings { get; set; } = new FitInfo();

        /// <summary>
        /// Keyed by sample type id; this class never fills it and only reads it, and every key must
        /// also be a sample type id in the layout because _sampleTypesAndColors is indexed with it
        /// directly.
        /// </summary>
        internal Dictionary<int, List<NormeRex.Data.Pmc.Point2D<double>>> PointsOnCurve { get; set; } = new Dictionary<int, List<NormeRex.Data.Pmc.Point2D<double>>>();
        /// <summary>
        /// Sample type ids parsed from the PointsOnCurve setting; they decide which sample series
        /// are visible in the control, which are included in the report chart, and which widen the
        /// X range.
        /// </summary>
        protected readonly List<int> PointsOnCurveTypeId = new List<int>();
        
        /// <summary>
        /// True when either axis uses a log transform, for example a log X with a linear Y.
        /// </summary>
        public bool XYAxisTransformIsLog { get; set; }
        internal CurveFitBase CurveFit { get; set; }
        /// <summary>
        /// Copied from the fit result at the end of DataInit; GetChartContent returns null while
        /// this is false.
        /// </summary>
        internal bool IsValid { get; set; }
        public string Units { get; set; }
        public Func<IEnumerable<IReportContent>, Report> ReportGenerator { get; set; }
        /// <summary>
        /// Set from outside; each point becomes its own blue series in the control and also widens
        /// the X range in CalcMinMaxX.
        /// </summary>
        internal List<EvaluationPoint> EvaluationPoints { get; set; } = new List<EvaluationPoint>();
        /// <summary>
        /// Set from outside; when null, it is left out of both the report content and the chart
        /// description.
        /// </summary>
        internal EvaluationTable FitEvaluationTable { get; set; }


        /// <summary>
        /// Gets one row per calibrator as GetFitPoints is enumerated, including calibrators whose
        /// expressions failed or were skipped for a log transform.
        /// </summary>
        private readonly List<ReportGroupTableRow> _curveTableRows = new List<ReportGroupTableRow>();
        /// <summary>
        /// Collects the control's series in order: the fit line, the calibrators, the sample types
        /// and then the evaluation points.
        /// </summary>
        private readonly List<ChartTypeDataSeries> _dataSeries = new List<ChartTypeDataSeries>();
        private const string TransformName = "General Curve Fit";
        internal const string GoodnessMeasuresTableDefaultName = "GoodnessMeasuresTable";
        internal const string CoefficientsTableDefaultName = "CoefficientsTable";
        internal const string CurveDataTableDefaultName = "CurveDataTable";
        internal const string FitEquationTypeName = "FitEquation";
        internal const string FitEquationWithValuesTypeName = "FitEquationWithValues";
        internal const string FitEquationInverseTypeName = "FitEquationInverse";
        internal const string FitEquationInverseWithValuesTypeName = "FitEquationInverseWithValues";
        internal const string FitEvaluationTableTypeName = "FitEvaluationTable";
        internal const string BestFitResultsTableDefaultName = "BestFitResultsTable";
        internal const string CustomFitMethodDefaultName = "Custom Fit";
        private readonly IProcessorData _analysisData;
        private readonly int _transformIndex;
        private readonly TransformOutputData _transformOutputData;
        private Evaluator _evaluator;
        private Dictionary<int, Tuple<string, string>> _sampleTypesAndColors;
        private LogType _xLogType;
        private LogType _yLogType;
        private List<CurveFitDataPoint> _fitPoints;
        private ChartAxisType _xAxisType;
        private ChartAxisType _yAxisType;
        private string _xAxisTitle;
        private string _yAxisTitle;
        /// <summary>
        /// Used both as the number of decimal places for Math.Round and as the significant-figure
        /// count for X values in the report chart.
        /// </summary>
        private const int Decimals = 7;
        private const int ChartContentRowAfter = 1;


        public GeneralCurveFitData(IProcessorData analysisData, TransformOutputData transformOutputData, int transformIndex) {
            _analysisData = analysisData;
            _transformOutputData = transformOutputData;
            _transformIndex = transformIndex;
        }

        public List<int> ForPlates {
            get;
            set;
        }

        /// <summary>
        /// Content items that resolve to null are filtered out here, for example equations when no
        /// fit method was used, or an evaluation table that was never set.
        /// </summary>
        public IEnumerable<IReportContent> GetReportContentItems() {
            return GetReportContent().Where(r => r != null);
        }

        /// <summary>
        /// Builds the interactive chart: the fit line over the cached X range, the calibrators in
        /// red, one point series per non-empty sample type, and the evaluation points, followed by
        /// the axes, customization and a description report.
        /// </summary>
        public AnalysisControl CreateAnalysisControl(string id)
        {
            // The X range must be known before the fit line is generated, because the line is
            // sampled between _minX and _maxX.
            CalcMinMaxX();

            AnalysisControlHelper.CreateFitLine(_dataSeries, CurveFit, _minX, _maxX, FitSettings.UsedFitMethod, _xAxisType, _yAxisType, XYAxisTransformIsLog, FitSettings.FitMethodDisplayName, null, FitSettings.WeightMethod);

            // Calibrator coordinates are rounded to 7 decimals; only points that passed evaluation
            // and the log checks in GetFitPoints appear here.
            _dataSeries.Add(new ChartTypeDataSeries() { AllowFlagging = false, AllowFlaggingSpecified = true, Name = "Calibrators", Type = ChartTypeDataSeriesType.Point, Hidden = false, HiddenSpecified = true, Appearance = new ChartTypeDataSeriesAppearance { Marker = Marker.Circle, MarkerSpecified = true, MarkerColour = "Red" }, Point = _fitPoints.Select(p => new ChartTypeDataSeriesPoint { X = Math.Round(p.X, Decimals), Y = Math.Round(p.Y, Decimals) }).ToArray() });

            foreach (var sampleTypeId in PointsOnCurve.Keys) {
                var curve = PointsOnCurve[sampleTypeId];

                // Every non-empty sample type gets a series, but it stays hidden unless its id is
                // listed in PointsOnCurveTypeId, so the user can still switch it on.
                if (curve.Count > 0) {
                    _dataSeries.Add(new ChartTypeDataSeries() { AllowFlagging = false, AllowFlaggingSpecified = true, Name = _sampleTypesAndColors[sampleTypeId].Item1, Type = ChartTypeDataSeriesType.Point, Hidden = !PointsOnCurveTypeId.Contains(sampleTypeId), HiddenSpecified = true, Appearance = new ChartTypeDataSeriesAppearance { Marker = Marker.Circle, MarkerSpecified = true, MarkerColour = _sampleTypesAndColors[sampleTypeId].Item2 }, Point = (from point in curve select new ChartTypeDataSeriesPoint { X = Math.Round(point.X, Decimals), Y = Math.Round(point.Y, Decimals) }).ToArray() });
                }
            }

            // The calibrator series is always added before this line, so at least one non-line
            // series exists and First does not throw; the first such series is forced visible.
            _dataSeries.First(x => x.Type != ChartTypeDataSeriesType.Line).Hidden = false;

            AnalysisControlAddEvaluationPoints();

            // The transform's chart customization is passed through UpdateCustomization and is
            // then applied to the finished chart in the step after the ChartType is built.
            var customization = (GeneralCurveFit?.ChartCustomization).UpdateCustomization(CustomizationOriginalTransformType.GeneralCurveFit, Transform, _analysisData);

            var ctype = new ChartType
            {
                Id = id,
                Type = ChartTypeType.LineAndPoint,
                LegendPosition = Position.Top,
                LegendPositionSpecified = true,
                FitLine = new ChartTypeFitLine { Type = ChartTypeFitLineType.PolynomialRegression },
                Axis = new[]
                {
                    CurveFitHelper.CreateChartTypeAxis( _xAxisType == ChartAxisType.Log ? ChartTypeAxisType.Logarithmic : ChartTypeAxisType.Linear, _xAxisTitle, customization, false, TransformName, _transformIndex + 1 ),
                    CurveFitHelper.CreateChartTypeAxis( _yAxisType == ChartAxisType.Log ? ChartTypeAxisType.Logarithmic : ChartTypeAxisType.Linear, _yAxisTitle, customization, true, TransformName, _transformIndex + 1 ),
                },
                Data = new ChartTypeData
                {
                    Series = _dataSeries.ToArray(),
                },
            };
            customization.AddChartTypeCustomization(ctype, TransformName, _transformIndex + 1);
            // The description is a small report built from the equations, the evaluation table,
            // the coefficients and the goodness measures; when ReportGenerator produces nothing,
            // this becomes an empty array.
            ctype.Description = CreateDescription(GetReportContentForDescription())?.ToArray();

            return new AnalysisControl { Chart = ctype };
        }


        /// <summary>
        /// Returns an empty sequence when the transform at tIndex is not a General Curve Fit, and
        /// otherwise a single fully initialised instance.
        /// </summary>
        public static IEnumerable<ITransformData> CreateGeneralCurveData(IProcessorData analysisData, TransformOutputData transformOutputData, Func<IEnumerable<IReportContent>, Report> reportGenerator, int tIndex)
        {
            if (analysisData.MatrixTransformAnalysis.Transforms.Transform[tIndex].ClassName != ClassName.GeneralCurveFit)
                return Enumerable.Empty<ITransformData>();

            var transform = new GeneralCurveFitData(analysisData, transformOutputData, tIndex);
            // Covers every container index; for example, 3 containers give plates 0, 1 and 2.
            transform.ForPlates = new List<int>(Enumerable.Range(0, analysisData.Containers.Count));
            transform.ReportGenerator = reportGenerator;

            // DataInit throws InvalidTransformConfigurationException when the fit cannot be made,
            // so this factory also throws in that case.
            transform.DataInit();

            return new List<ITransformData> { transform };
        }

        /// <summary>
        /// Builds an expression evaluator that already holds the values of the transform output
        /// variables, so that calibrator expressions and fit constraints can refer to them by name.
        /// </summary>
        private static Evaluator GetEvaluator(IProcessorData analysisData, TransformOutputData transformOutputData, int matrixIndex)
        {
            // The variables and the evaluation context are taken from container 1.
            int containerIndex = 1;

            // When several variables share a ReferenceName, only the first of them is kept; for
            // example, two entries named A with values 2 and 5 leave A = 2.
            var variables = transformOutputData.TransformOutputVariables.Where(x => x.ContainerIndex == containerIndex)
                .GroupBy(x => x.ReferenceName)
                .Select(x => x.First()).ToList();

            // The matrix number in the context is one-based, so a matrix index of 0 becomes
            // MatrixNum 1.
            Evaluator evaluator = new Evaluator(analysisData.Containers, analysisData.LayoutDetails,
                variables.Select(x => x.ReferenceName).ToList())
            {
                EvaluationContext = new Evaluator.Context()
                {
                    ContainerNum = containerIndex,
                    MatrixNum = matrixIndex + 1,
                }
            };

            variables.ForEach(x => { evaluator.SetVariableValue(x.ReferenceName, x.Value); });

            return evaluator;
        }

        /// <summary>
        /// Reads the settings, evaluates the calibrators, fits the curve and prepares the axis
        /// titles, colours and visible sample types; the order of the steps matters because later
        /// steps read fields set by earlier ones.
        /// </summary>
        private void DataInit() {
            Transform = _analysisData.MatrixTransformAnalysis.Transforms.Transform[_transformIndex];

            MatrixTransformAnalysisTransformsTransformSettingsGeneralCurveFit settings = Transform.Settings.Item as MatrixTransformAnalysisTransformsTransformSettingsGeneralCurveFit;

            // When the settings are of another type, nothing is initialised: CurveFit stays null
            // and IsValid stays false.
            if (settings == null) {
                return;
            }

            // The input matrix's index is used to place the evaluator; Units is read later from
            // the output matrix.
            MatrixInfo curveFitExpressionsMatrix = _analysisData.MatricesInfo.FirstOrDefault(x => x.Key == Transform.Matrices.Input[0].Id).Value;

            _evaluator = GetEvaluator(_analysisData, _transformOutputData, curveFitExpressionsMatrix.Index);

            // The log types have to be set before GetFitPoints runs, because it drops points that
            // are zero or negative on a log-transformed axis.
            _xLogType = settings.XTransformSpecified ? settings.XTransform.GetLogType() : LogType.Linear;
            _yLogType = settings.YTransformSpecified ? settings.YTransform.GetLogType() : LogType.Linear;
            XYAxisTransformIsLog = _xLogType != LogType.Linear || _yLogType != LogType.Linear;

            // ToList forces the lazy iterator, so the calibrators are evaluated, logged and added
            // to the curve table exactly once, at this point.
            _fitPoints = GetFitPoints(settings).ToList();

            var curveFitData = new CurveFitData(_fitPoints);
            FitSettings.GetFitMethodString(_analysisData, curveFitData, settings, _transformIndex, _transformOutputData, ClassName.GeneralCurveFit);

            // The factory picks the model and the weighting from the strings that
            // GetFitMethodString resolved in FitSettings.
            CurveFit = CurveFitFactory.Create(FitSettings.FitMethodStr, FitSettings.WeightMethodStr, curveFitData, true, weightInfinityResolution: (string)null);
            CurveFit.SetWeightInfinityResolution(settings);

            FitResult fitResult = null;

            try {
                // Constraints are applied only when some are configured and the model is a four-
                // or five-parameter logistic.
                if (settings.FitConstraints?.Any() == true) {
                    if (CurveFit is FourParameterLogistic || CurveFit is FiveParameterLogistic) {
                        this.UpdateFitConstraints(CurveFit, settings.FitConstraints);
                    }
                }

                fitResult = CurveFit.Fit(_xLogType, _yLogType);
            }
            catch (Exception ex) {
                string errorMessage;
                // Fit exceptions are turned into a user-facing message: too few points, no points
                // at all, 1/X² weighting with an X within 1E-11 of zero, 1/Y² weighting with a Y
                // within 1E-11 of zero, or otherwise a generic message. The message is logged and
                // then rethrown with the transform's display name and its one-based number.
                if (ex.Message == "The number of data points must be greater than or equal to the number of curve parameters.") {
                    errorMessage = "There are not enough data points to fit the curve to.\n" + ex.Message;
                }
                else if (_fitPoints.Count == 0) {
                    errorMessage = "There are not enough data points to fit the curve to.";
                }
                else if (_fitPoints.Any(p => Math.Abs(p.X) < 1E-11) &&
                    (settings.WeightMethod == CurveFitWeightMethod.OneOverXSquared || settings.WeightMethod == CurveFitWeightMethod.OneOverXSquaredTimesY)) {
                    errorMessage = $"The weighting method {settings.WeightMethod.GetWeightMethodString()} is used with a concentration that has a value of zero. This cannot be computed. Consider user WeightInfinityResolution option.";
                }
                else if (_fitPoints.Any(p => Math.Abs(p.Y) < 1E-11) &&
                    (settings.WeightMethod == CurveFitWeightMethod.OneOverYSquared || settings.WeightMethod == CurveFitWeightMethod.OneOverYSquaredTimesX)) {
                    errorMessage = $"The weighting method {settings.WeightMethod.GetWeightMethodString()} is used with a concentration that has a value of zero. This cannot be computed. Please select a different weighting method for this data.";
                }
                else {
                    errorMessage = "Unable to create curve fit with the current configuration.\n" + ex.Message;
                }

                _analysisData.Logger.WriteErrorLog(errorMessage, AnalysisLoggerLevel.Summary);
                throw new InvalidTransformConfigurationException(errorMessage, ex)
                {
                    TransformName = TransformsInformation.DictionaryInfo[ClassName.GeneralCurveFit].DisplayName,
                    TransformNumber = _transformIndex + 1
                };
            }

            // A fit that returns without an exception but reports failure is logged and rethrown
            // in the same way, using the fit's own error message.
            if (!fitResult.Success) {
                _analysisData.Logger.WriteErrorLog(fitResult.ErrorMessage, AnalysisLoggerLevel.Summary);
                throw new InvalidTransformConfigurationException(fitResult.ErrorMessage)
                {
                    TransformName = TransformsInformation.DictionaryInfo[ClassName.GeneralCurveFit].DisplayName,
                    TransformNumber = _transformIndex + 1
                };
            }

            // The units of the output matrix's default settings are appended to the X axis title
            // further down.
            MatrixInfo curveFitMatrix = _analysisData.MatricesInfo.FirstOrDefault(x => x.Key == Transform.Matrices.Output[0].Id).Value;
            Units = curveFitMatrix.Default.Units;

            IsValid = fitResult.Success;
            
            // When an axis type is not specified, the X axis defaults to log and the Y axis to
            // linear.
            _xAxisType = settings.XAxisTypeSpecified ? settings.XAxisType : ChartAxisType.Log;
            _yAxisType = settings.YAxisTypeSpecified ? settings.YAxisType : ChartAxisType.Linear;
            _xAxisTitle = settings.XAxisTitle;
            _yAxisTitle = settings.YAxisTitle;

            // Empty titles fall back to "X" and "Y"; for example, an empty X title with Units "mg"
            // becomes "X (mg)".
            if (string.IsNullOrEmpty(_xAxisTitle)) {
                _xAxisTitle = "X";
            }
            if (string.IsNullOrEmpty(_yAxisTitle)) {
                _yAxisTitle = "Y";
            }

            // Units are appended only to the X title, never to the Y title.
            if (!string.IsNullOrEmpty(Units)) {
                _xAxisTitle += string.Format(" ({0})", Units);
            }
            _xAxisTitle = ReportElementMacrosHelper.ApplyEmptyMacros(_xAxisTitle);
            _yAxisTitle = ReportElementMacrosHelper.ApplyEmptyMacros(_yAxisTitle);

             // Maps each layout sample type id to its name and colour; ToDictionary throws if two
             // sample types share an id.
             _sampleTypesAndColors = _analysisData.LayoutDetails.SampleTypes.ToDictionary(
                x => x.Id,
                x => new Tuple<string, string>(x.Name, x.Colour)
                );


            // These ids are appended to the list and never cleared, so DataInit is expected to run
            // only once per instance.
            PointsOnCurveTypeId.AddRange(settings.PointsOnCurve.ReadCsvToInts());
        }

        /// <summary>
        /// Passes the constraints, evaluated through _evaluator, to the helper; it does nothing
        /// when the fit is not a NonLinear model.
        /// </summary>
        private void UpdateFitConstraints(CurveFitBase curveFit, FitConstraintsConstraint[] fitConstraints)
        {

            NonLinear nonLinearCurveFit = null;

            if (curveFit is NonLinear)
                nonLinearCurveFit = (NonLinear)curveFit;

            if (nonLinearCurveFit == null)
                return;
                        
            CurveFitHelper.ApplyFitConstraint(fitConstraints, _evaluator, nonLinearCurveFit, _analysisData.Logger, ClassName.GeneralCurveFit, _transformIndex);
        }


        /// <summary>
        /// A lazy iterator that evaluates each calibrator's X and Y expressions, records a table
        /// row for each one, and yields only the points that can be fitted on the configured log or
        /// linear transforms.
        /// </summary>
        private IEnumerable<CurveFitDataPoint> GetFitPoints(MatrixTransformAnalysisTransformsTransformSettingsGeneralCurveFit settings)
        {
            _analysisData.Logger.WriteCalculationLog("Evaluation of calibrator points:", AnalysisLoggerLevel.Summary);
            foreach (var f
                in settings.Calibrators
                )
            {
                // Four columns: the X expression, the Y expression, then the evaluated X and Y, or
                // the evaluation error in place of a value.
                ReportGroupTableRow curveTableRow = new ReportGroupTableRow();
                curveTableRow.Col = new ReportGroupTableRowCol[]{
                    new ReportGroupTableRowCol(), 
                    new ReportGroupTableRowCol(), 
                    new ReportGroupTableRowCol(), 
                    new ReportGroupTableRowCol()
                };                

                curveTableRow.Col[0].Text = new string[] { f.X };
                curveTableRow.Col[1].Text = new string[] { f.Y };

                bool xAndYExpressionsAreValid = true;

                double concentration;
                // EvaluateSafe reports a failure as a non-empty message instead of throwing; the
                // point is then marked invalid, and the Y expression is still evaluated so that
                // its column can be filled.
                string errorMessage = EvaluatorHelper.EvaluateSafe(_evaluator, f.X, out concentration);
                if (!string.IsNullOrEmpty(errorMessage)) {
                    curveTableRow.Col[2].Text = new string[] { errorMessage };
                    xAndYExpressionsAreValid = false;
                }
                else {
                    // Evaluated values are shown with 6 significant figures in the table and in
                    // the log.
                    curveTableRow.Col[2].Text = new string[] { concentration.SignificantFigures(6) };
                }

                double absorbance;
                errorMessage = EvaluatorHelper.EvaluateSafe(_evaluator, f.Y, out absorbance);
                if (!string.IsNullOrEmpty(errorMessage)) {
                    curveTableRow.Col[3].Text = new string[] { errorMessage };
                    xAndYExpressionsAreValid = false;
                }
                else {
                    curveTableRow.Col[3].Text = new string[] { absorbance.SignificantFigures(6) };
                }


                _analysisData.Logger.WriteCalculationLog(string.Format("X expression: {0}    Evaluated value: {1}", curveTableRow.Col[0].Text[0], curveTableRow.Col[2].Text[0]), AnalysisLoggerLevel.Summary);
                _analysisData.Logger.WriteCalculationLog(string.Format("Y expression: {0}    Evaluated value: {1}", curveTableRow.Col[1].Text[0], curveTableRow.Col[3].Text[0]), AnalysisLoggerLevel.Summary);

                // The row is stored before any of the skip checks, so the curve table shows every
                // calibrator, even one that is left out of the fit.
                _curveTableRows.Add(curveTableRow);

                // The three checks that follow drop the point from the fit: an expression error, X
                // at or below zero with a log X transform, or Y at or below zero with a log Y
                // transform. For example, X = 0 is kept for a linear fit and dropped for a log
                // fit.
                if (!xAndYExpressionsAreValid)
                    continue;

                // The calculated concentration is less than or equal zero, cannot compute
                if (_xLogType != LogType.Linear && concentration <= 0)
                    continue;                

                // The calculated absorbance is less than or equal zero, cannot compute
                if (_yLogType != LogType.Linear && absorbance <= 0)
                    continue;
                                
                yield return new CurveFitDataPoint(concentration, absorbance);
            }
        }

        /// <summary>
        /// Turns each configured report content item into report content, in the configured order.
        /// Tables are matched by name, equations go through GetEquationContent, and charts through
        /// GetChartContent.
        /// </summary>
        private IEnumerable<IReportContent> GetReportContent()
        {
            MatrixTransformAnalysisTransformsTransformReportContentItemType? prevItemType = null;
            // When the transform has no report content configured, nothing is yielded.
            foreach (var contentItem in Transform.ReportContent?.Item ?? Enumerable.Empty<MatrixTransformAnalysisTransformsTransformReportContentItem>()) {
                switch (contentItem.Type) {
                    case MatrixTransformAnalysisTransformsTransformReportContentItemType.Table:
                        // A table name that matches none of the cases yields nothing for that
                        // item.
                        switch (contentItem.Name) {
                            case GoodnessMeasuresTableDefaultName:
                                yield return this.CurveFit.GetGoodnessTable(contentItem.Id);
                                break;
                            case CoefficientsTableDefaultName:
                                yield return this.CurveFit.GetCoefficientTable(contentItem.Id);
                                break;
                            case CurveDataTableDefaultName:
                                yield return this.GetCurveTable(contentItem);
                                break;
                            case FitEvaluationTableTypeName:
                                // The evaluation table's ID is overwritten with the content item's
                                // Id before it is yielded.
                                if (this.FitEvaluationTable != null) {
                                    this.FitEvaluationTable.ID = contentItem.Id;
                                    yield return this.FitEvaluationTable;
                                }
                                break;
                            case BestFitResultsTableDefaultName:
                                yield return this.FitSettings.BestFitSearch.GetBestFitResultsTable(FitSettings.BestFitResults, contentItem.Id);
                                break;
                        }
                        break;
                    case MatrixTransformAnalysisTransformsTransformReportContentItemType.Equation:
                        yield return this.GetEquationContent(contentItem, prevItemType);
                        break;
                    case MatrixTransformAnalysisTransformsTransformReportContentItemType.Chart:
                        yield return this.GetChartContent(contentItem.Id);
                        break;
                }

                // Equations are paired so that the second equation of each pair floats beside the
                // first. With four equations in a row, the first sets prev to Equation; the second
                // floats and resets prev to null; the third is not floated; the fourth floats.
                if (contentItem.Type == MatrixTransformAnalysisTransformsTransformReportContentItemType.Equation &&
                    prevItemType == MatrixTransformAnalysisTransformsTransformReportContentItemType.Equation) {
                    prevItemType = null;
                }
                else {
                    prevItemType = contentItem.Type;
                }
            }
        }


        /// <summary>
        /// Builds the fixed description set: the inverse equation, the forward equation, the
        /// optional evaluation table, and then the coefficient and goodness tables, with their own
        /// ids.
        /// </summary>
        private IEnumerable<IReportContent> GetReportContentForDescription()
        {
            List<IReportContent> retVal = new List<IReportContent>();
            retVal.Add(GetEquationContentForDescription(FitEquationInverseWithValuesTypeName + "1", true));
            retVal.Add(GetEquationContentForDescription(FitEquationWithValuesTypeName + "1"));
            if (FitEvaluationTable != null) {
                retVal.Add(FitEvaluationTable);
            }
            retVal.Add(CurveFit.GetCoefficientTable("CoefficientTable1"));
            retVal.Add(CurveFit.GetGoodnessTable("GoodnessTable1"));

            // The equations are null when UsedFitMethod is null, and they are removed here before
            // the alignment pass looks at neighbouring items.
            retVal.RemoveAll(x => x == null);

            // An item directly after an equation is aligned left when it is a SimpleCurveFitTable
            // or an EvaluationTable; for example, with both equations present, the item at index 2
            // is checked.
            for (int i = 1; i < retVal.Count; i++) {
                if (!(retVal[i] is EquationContent) && retVal[i - 1] is EquationContent) {
                    if (retVal[i] is SimpleCurveFitTable) {
                        (retVal[i] as SimpleCurveFitTable).ElementAlignment = BaseReportElementWithIdElementAlignment.Left;
                    }
                    if (retVal[i] is EvaluationTable) {
                        (retVal[i] as EvaluationTable).ElementAlignment = BaseReportElementWithIdElementAlignment.Left;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns null when no fit method was used, so the equation drops out of the description.
        /// </summary>
        private IReportContent GetEquationContentForDescription(string id, bool isInverse = false)
        {
            if (FitSettings.UsedFitMethod == null)
                return null;

            return new EquationContent(id, CurveFit, (isInverse? EquationType.FitEquationInverse : EquationType.FitEquation), FitSettings.UsedFitMethod.Value);
        }

        /// <summary>
        /// Returns an empty list when there is no content, when the report generator returns null,
        /// or when the generated report has no items.
        /// </summary>
        private List<ChartTypeContent> CreateDescription(IEnumerable<IReportContent> description)
        {
            var retVal = new List<ChartTypeContent>();
            var filtered = description.Where(x => x != null);
            if (filtered.Any()) {
                Report report = ReportGenerator.Invoke(filtered);
                if (report != null) {
                    if (report.Items.Length > 0) {
                        retVal.Add(new ChartTypeContent { Report = report });
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Maps the item's name to an equation type; an unknown name is logged and yields null, as
        /// does a missing UsedFitMethod.
        /// </summary>
        private IReportContent GetEquationContent(MatrixTransformAnalysisTransformsTransformReportContentItem contentItem, MatrixTransformAnalysisTransformsTransformReportContentItemType? prevItemType)
        {
            if (FitSettings.UsedFitMethod == null)
                return null;

            EquationType equation;

            switch (contentItem.Name) {
                case FitEquationTypeName:
                    equation = EquationType.FitEquation;
                    break;
                case FitEquationWithValuesTypeName:
                    equation = EquationType.FitEquationWithValues;
                    break;
                case FitEquationInverseTypeName:
                    equation = EquationType.FitEquationInverse;
                    break;
                case FitEquationInverseWithValuesTypeName:
                    equation = EquationType.FitEquationInverseWithValues;
                    break;
                default:
                    _analysisData.Logger.WriteCalculationAndErrorLog(
                        string.Format("In transform {0}: Equation of type {1} is not supported.", Transform.ClassName, contentItem.Name), AnalysisLoggerLevel.Summary);
                    return null;
            }

            EquationContent equationContent = new EquationContent(contentItem.Id, CurveFit, equation, FitSettings.UsedFitMethod.Value);
            // prevItemType has already been reset to null after a floated pair, so only the second
            // equation of each pair floats.
            if (prevItemType.HasValue && prevItemType.Value == MatrixTransformAnalysisTransformsTransformReportContentItemType.Equation) {
                equationContent.Float = true;
            }
            return equationContent;
        }

        /// <summary>
        /// Wraps the rows gathered by GetFitPoints in a four-column group table whose ID is the
        /// content item's Id.
        /// </summary>
        private IReportContent GetCurveTable(MatrixTransformAnalysisTransformsTransformReportContentItem contentItem) {
            ReportElementWithIdContent retVal = new ReportElementWithIdContent() { ID = contentItem.Id };
            ReportGroupTable element = new ReportGroupTable {
                Id = string.Format("{0}", contentItem.Id),
                GroupSeparatorStyle = LineStyle.Dash,
                GroupSeparatorStyleSpecified = true,
                AutoFit = AutoFitBehavior.OneColumnPerCategory,
                AutoFitSpecified = true,
                AutoFitColumns = true,
                AutoFitColumnsSpecified = true,
                RepOrientationSpecified = true,
                RepOrientation = ReportGroupTableRepOrientation.Vertical,
                Header = new ReportGroupTableHeader {
                    Col = new ReportGroupTableHeaderCol[] { 
                        new ReportGroupTableHeaderCol{Value = "X"},
                        new ReportGroupTableHeaderCol{Value = "Y"},
                        new ReportGroupTableHeaderCol{Value = "Calculated X"},
                        new ReportGroupTableHeaderCol{Value = "Calculated Y"},
                    }
                },
                Row = _curveTableRows.ToArray()
            };
            retVal.ReportElement = element;
                        
            return retVal;
        }


        /// <summary>
        /// Each evaluation point gets its own single-point blue series, so it can be shown and
        /// named separately.
        /// </summary>
        private void AnalysisControlAddEvaluationPoints() {
            foreach (var ep in EvaluationPoints) {
                ChartTypeDataSeriesAppearance appearance = new ChartTypeDataSeriesAppearance {
                    Marker = Marker.Circle,
                    MarkerSpecified = true,
                    MarkerColour = "Blue",
                    LineColour = "Blue",
                    LineShow = true,
                    LineShowSpecified = true,
                };
                this._dataSeries.Add(new ChartTypeDataSeries() { AllowFlagging = false, AllowFlaggingSpecified = true, Name = ep.Name, Type = ChartTypeDataSeriesType.EvaluationPoint, Hidden = false, HiddenSpecified = true, Appearance = appearance, Point = new[] { new ChartTypeDataSeriesPoint() { X = ep.X, Y = ep.Y } } });
            }
        }

        private double _minX;
        private double _maxX;
        private bool _minMaxWasCalculated;

        /// <summary>
        /// Finds the X range that covers the calibrators, the evaluation points and the visible
        /// sample-type points, and caches it; changes to those collections after the first call do
        /// not change the range.
        /// </summary>
        private void CalcMinMaxX() {
            if (_minMaxWasCalculated)
                return;

            // The range starts from the fitted calibrator points and is widened only outward by
            // the other points.
            var minX = _fitPoints.Select(p => p.X).Min();
            var maxX = _fitPoints.Select(p => p.X).Max();

            foreach (var ep in EvaluationPoints) {
                if (ep.X < minX)
                    minX = ep.X;
                if (ep.X > maxX)
                    maxX = ep.X;
            }

            // Only sample types listed in PointsOnCurveTypeId widen the range, which matches the
            // series the report chart includes.
            foreach (var sampleTypeId in PointsOnCurve.Keys) {
                if (PointsOnCurveTypeId.Contains(sampleTypeId)) {
                    var curve = PointsOnCurve[sampleTypeId];

                    foreach (var th in curve) {
                        if (th.X < minX)
                            minX = th.X;
                        if (th.X > maxX)
                            maxX = th.X;
                    }
                }
            }

            _minX = minX;

            // A log axis cannot start at or below zero, so a minimum that is zero or negative is
            // replaced by 1E-12.
            if (_xAxisType == ChartAxisType.Log && _minX <= 0)
                _minX = 1E-12;

            // X values at or below zero are not adjusted on the maximum side; only the minimum is
            // clamped for a log axis.
            _maxX = maxX;
            _minMaxWasCalculated = true;
        }

        /// <summary>
        /// Builds the report chart from the cached X range: the fit line, the calibrators and the
        /// selected sample types. All series start hidden, and the chart is null when the fit is
        /// invalid.
        /// </summary>
        internal IReportContent GetChartContent(string id) {
            if (!IsValid) {
                return null;
            }

            CalcMinMaxX();

            // The fit line is sampled between _minX and _maxX; the flags tell the curve whether
            // each axis is log.
            var results = CurveFit.CreateFitLineDataPointsTuple(_minX, _maxX, _xAxisType == ChartAxisType.Log, _yAxisType == ChartAxisType.Log).ToList();

            var chart = new ChartContent
            {
                ID = id,
                XAxisType = this._xAxisType,
                YAxisType = this._yAxisType,
                XMax = _maxX,
                XMin = _minX,
                XAxisTitle = _xAxisTitle,
                YAxisTitle = _yAxisTitle,
                CalcYMin = true
            };

            chart.EvaluationPoints = this.EvaluationPoints;

            // X values are formatted to 7 significant figures, while Y values are rounded to 7
            // decimal places.
            chart.Series.Add(new ReportChartSeries() { Type = ReportChartSeriesType.Line, Name = AnalysisControlHelper.GetSeriesNameWithWeightMethod(FitSettings.FitMethodDisplayName, FitSettings.WeightMethod), Hidden = true, HiddenSpecified = true, Point = results.Select(x => new ReportChartSeriesPoint { X = x.Item1.SignificantFigures(Decimals), Y = Math.Round(x.Item2, Decimals) }).ToArray() });

            chart.Series.Add(new ReportChartSeries() { Type = ReportChartSeriesType.Point, Hidden = true, HiddenSpecified = true, Name = "Calibrators", Point = _fitPoints.Select(point => new ReportChartSeriesPoint { X = point.X.SignificantFigures(Decimals), Y = Math.Round(point.Y, Decimals) }).ToArray() });

            // Unlike the interactive control, the report chart includes only sample types whose id
            // is in PointsOnCurveTypeId and which have at least one point.
            foreach (var sampleTypeId in PointsOnCurve.Keys) {
                if (PointsOnCurveTypeId.Contains(sampleTypeId)) {
                    var curve = PointsOnCurve[sampleTypeId];

                    if (curve.Count > 0) {
                        chart.Series.Add(new ReportChartSeries() { Type = ReportChartSeriesType.Point, Hidden = true, HiddenSpecified = true, Name = _sampleTypesAndColors[sampleTypeId].Item1, Point = (from point in curve select new ReportChartSeriesPoint { X = point.X.SignificantFigures(Decimals), Y = Math.Round(point.Y, Decimals) }).ToArray(), Appearance = new ReportChartSeriesAppearance { Marker = ReportChartSeriesAppearanceMarker.Circle, MarkerSpecified = true, MarkerColour = _sampleTypesAndColors[sampleTypeId].Item2 } });
                    }
                }
            }

            chart.RowSpaceAfter = ChartContentRowAfter;

            // The customization is validated here before it is attached to the report chart, using
            // the transform name and the one-based transform number.
            var customization = (GeneralCurveFit?.ChartCustomization).UpdateCustomization(CustomizationOriginalTransformType.GeneralCurveFit, Transform, _analysisData);
            customization.ValidateTransformCustomization(TransformName, _transformIndex + 1);
            chart.ChartCustomization = customization;

            return chart;
        }
    }
}
