/*
 * Converts a one-dimensional matrix of measured sample values into values read off a calibration
 * curve loaded from a curve library file. Perform first validates the inputs and loads the curve
 * file through ValidateSettings. It then builds the fit through the nested CurveHelper and maps
 * each used sample's measurements through the fit's CalculateX. Along the way it records flag
 * labels for wells that cannot be evaluated and gathers report items taken from the curve file,
 * with unit text swapped. It also accumulates chart series (fit line, library standards and
 * averages, one series per sample type), which CreateAnalysisControl later assembles into a
 * scatter chart. ValidateSettings must run before anything that reads _curveSetting, and the
 * helper must be built before any output is calculated.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Data.LogTransform;
using NormeRex.CurveFits.Weighting;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Helpers;
using NormeRex.MatrixTransform.Analysis.Logger;
using NormeRex.MatrixTransform.Analysis.ReportContents;
using NormeRex.PlugIns;
using Position = NormeRex.Data.Xml.Position;
using NormeRex.Data;
using NormeRex.MatrixTransform.Analysis.TransformOutputData;

namespace NormeRex.MatrixTransform.Analysis.Transforms
{
    /// <summary>
    /// Instance state outlives a single Perform call: series, descriptions and the once-only
    /// creation flags persist, so a chart built by CreateAnalysisControl reflects everything added
    /// by earlier Perform calls on the same object.
    /// </summary>
    public class StandardCurveFitFromLibrary : TransformBase
    {
        /// <summary>
        /// Keys are well position ids from LayoutDetails.GetPositionId and values are
        /// invariant-culture flag labels. Perform hands this same dictionary out as
        /// customFlagLabels before calculating, so entries added during the calculation are visible
        /// to the caller.
        /// </summary>
        private readonly Dictionary<string, string> _customFlagLabels = new Dictionary<string, string>();

        /// <summary>
        /// Curve deserialized from the library file in ValidateSettings; it stays null until then.
        /// ValidateSettings also fills in default axis types on it, and the chart and fit line code
        /// read those later.
        /// </summary>
        private Curve _curveSetting;
        /// <summary>
        /// Built in ValidateSettings from the library title (or "X"), a units suffix in parentheses
        /// and the report macros; used as the chart's X axis title.
        /// </summary>
        private string _xAxisTitle;
        private string _yAxisTitle;
        /// <summary>
        /// Fallback colour and name for the library standard series when the curve file leaves them
        /// empty; the average series always uses the Average constants.
        /// </summary>
        private const string AverageColour = "Pink";
        private const string AverageName = "Library Average";
        private const string StandardColour = "Red";
        private const string StandardName = "Library Standard";

        //data from curve fit
        private CurveHelper _curveHelper;

        /// <summary>
        /// Filled by GenerateDataForAnalysisControl and CreateStandardPoints, and turned into chart
        /// data by CreateAnalysisControl; nothing here clears it.
        /// </summary>
        private readonly List<ChartTypeDataSeries> _dataSeries = new List<ChartTypeDataSeries>();

        internal List<ChartTypeDataSeries> DataSeries { get { return _dataSeries; } }

        /// <summary>
        /// Set once by CreateDescription, which only builds it while it is null, so later Perform
        /// calls keep the first description.
        /// </summary>
        private List<ChartTypeContent> _descriptions;

        internal List<ChartTypeContent> Descriptions { get { return _descriptions; } set { _descriptions = value; } }

        /// <summary>
        /// Guard so the fit line series is added only once per instance even if
        /// GenerateDataForAnalysisControl runs more than once.
        /// </summary>
        internal bool AnalysisControlFitLineCreated { get; set; }

        /// <summary>
        /// Same once-only guard for the library standard and average series added by
        /// CreateStandardPoints.
        /// </summary>
        internal bool AnalysisControlStandartSeriesCreated { get; set; }

        /// <summary>
        /// Number of decimals that sample chart points are rounded to in
        /// CreateChartTypeDataSeriesPoint; library standard points are not rounded.
        /// </summary>
        private int _decimals = 12;

        public StandardCurveFitFromLibrary(MatrixTransformAnalysisTransformsTransform transform, Data.Layout.LayoutDetails.Layout layoutDetails)
            : base(transform, layoutDetails)
        { }

        /// <summary>
        /// Only the first input matrix is used, cast to Matrix1D, and the result is always a
        /// one-element list. Failed validation returns an empty clone of the input, while a missing
        /// curve file or a failed fit throws instead. After the output is calculated, report
        /// content, transform output variables, chart data and the fit and weight method names are
        /// recorded in that order.
        /// </summary>
        public override IEnumerable<IMatrix<double>> Perform(IEnumerable<IMatrix<double>> inputMatrices, out IEnumerable<IReportContent> reportContent, out Dictionary<string, string> customFlagLabels)
        {
            Logger.WriteCalculationLog(string.Format("Evaluating {0} transform.", nameof(StandardCurveFitFromLibrary)), AnalysisLoggerLevel.Summary);

            // Assigned up front so the out parameter has a value on the early-return paths below.
            reportContent = new List<IReportContent>();
            customFlagLabels = _customFlagLabels;

            var transformInputMatrices = inputMatrices.ToList();
            if (!ValidateMatrixCountAndType(transformInputMatrices))
            {
                return new List<IMatrix<double>>
                    {
                       MatrixHelpers.CloneAsEmptyMatrix((Matrix1D<double>)transformInputMatrices[0])
                    };
            }

            if (!ValidateSettings())
            {
                return new List<IMatrix<double>>
                    {
                        MatrixHelpers.CloneAsEmptyMatrix((Matrix1D<double>)transformInputMatrices[0])
                    };
            }

            // _curveSetting is only guaranteed to be set from here on, because ValidateSettings
            // loads it.
            Logger.WriteCalculationLog(string.Format("Fit Method: {0}", _curveSetting.TransformSettings.FactoryFitMethod), AnalysisLoggerLevel.Summary);
            if (!string.IsNullOrEmpty(_curveSetting.TransformSettings.FactoryWeightMethod))
            {
                Logger.WriteCalculationLog(string.Format("Weight method: {0}", _curveSetting.TransformSettings.FactoryWeightMethod), AnalysisLoggerLevel.Summary);
            }
            else
            {
                Logger.WriteCalculationLog("Weight method: None", AnalysisLoggerLevel.Summary);
            }

            // The fit must exist before CalculateOutputMatrix, which reads _curveHelper.CurveFit;
            // CreateCurveFit throws InvalidTransformConfigurationException when fitting fails, so
            // Perform does not return in that case.
            _curveHelper = new CurveHelper(_curveSetting);
            _curveHelper.CreateCurveFit(Logger, TransformIndex);

            var outputMatrices = new List<IMatrix<double>>
                {
                    CalculateOutputMatrix((Matrix1D<double>) transformInputMatrices[0])
                };

            // GetReportContent is a lazy iterator; ToList runs it now, while _curveSetting is
            // loaded, and the filter drops missing elements and unsupported equations, which come
            // back as null.
            reportContent = GetReportContent().Where(x => x != null).ToList();

            AddTransformOutputVariables();

            // The input and calculated matrices are passed together so each chart point can pair a
            // calculated value (X) with its measured value (Y).
            GenerateDataForAnalysisControl((Matrix1D<double>)transformInputMatrices[0], outputMatrices[0] as Matrix1D<double>, GetReportContentForDescription());

            // Indices are shifted to one-based, the same way as in AddTransformOutputVariables.
            TransformOutputData.TransformOutputValues.Add(new TransformOutputData.TransformOutputValue(TransformIndex + 1, PlateIndex + 1, OutputMatrixInfo.First().Index + 1, "FitMethodStr", _curveSetting.TransformSettings.FactoryFitMethod));
            TransformOutputData.TransformOutputValues.Add(new TransformOutputData.TransformOutputValue(TransformIndex + 1, PlateIndex + 1, OutputMatrixInfo.First().Index + 1, "WeightMethodStr", _curveSetting.TransformSettings.FactoryWeightMethod));

            Logger.WriteCalculationLog(string.Format("Evaluation of {0} transform finished.", nameof(StandardCurveFitFromLibrary)), AnalysisLoggerLevel.Summary);

            return outputMatrices;
        }

        /// <summary>
        /// Copies each output variable stored in the library curve into the shared transform output
        /// data, tagged with one-based transform, plate and output matrix indices; adds nothing
        /// when the curve defines none.
        /// </summary>
        private void AddTransformOutputVariables()
        {
            var matrixIndex = OutputMatrixInfo.First().Index;
            if (_curveSetting.TransformOutputVariables != null)
            {
                foreach (var transformOutputVariable in _curveSetting.TransformOutputVariables)
                {
                    // the transformIndex and platIndex are incremented by 1, so that they are aligned with other parts of NormeRex. 
                    this.TransformOutputData.TransformOutputVariables.Add(TransformOutputVariable.Create(
                        transformOutputVariable.ReferenceName, transformOutputVariable.Value,
                        this.TransformIndex + 1, this.PlateIndex + 1, matrixIndex + 1));
                    // Reads back the entry just added with Last() so the log shows exactly what
                    // was stored.
                    Logger.WriteCalculationLog(string.Format("TOV added: {0} = {1}", this.TransformOutputData.TransformOutputVariables.Last().ReferenceName, this.TransformOutputData.TransformOutputVariables.Last().Value), AnalysisLoggerLevel.Summary);
                }
            }
        }

        /// <summary>
        /// Logs the fit, computes the sample results, then lets MatrixHelper.AddExcludedResults
        /// merge the excluded results and positions of the input matrix into the new matrix.
        /// </summary>
        private IMatrix<double> CalculateOutputMatrix(Matrix1D<double> matrix)
        {
            //log fit data
            CurveFitHelper.LogFitData(Logger, _curveHelper.CurveFit);

            var newMatrix = MatrixHelper.AddExcludedResults(CalculateConcentrationsOfSamplesFromCurveFit(matrix), matrix, GetExcludedResults(), GetExcludedPosition());

            return newMatrix;
        }

        /// <summary>
        /// Starts from an empty clone and fills only usable positions of used sample groups whose
        /// type is in GetUsedTypes. Positions that are not usable get a flag label. In Average mode
        /// the mean of the usable values goes through CalculateX once and the result is written to
        /// every usable position; otherwise each position is converted on its own. A failed
        /// conversion adds flag labels instead of a value.
        /// </summary>
        private Matrix1D<double> CalculateConcentrationsOfSamplesFromCurveFit(Matrix1D<double> matrix)
        {
            //calculate concentrations    
            var newMatrix = MatrixHelpers.CloneAsEmptyMatrix(matrix);
            var usedTypes = GetUsedTypes();
            // Together with the next flag, this tracks whether the run contained both successes
            // and failures; only that mix shows the out-of-range message.
            bool atLeastOneUnknownSampleFlagged = false;
            bool atLeastOneUnknownSampleNotFlagged = false;
            foreach (var unknownSampleWellPosition in SampleGroups.Where(x => x.IsUsed && usedTypes.Contains(x.TypeId)))
            {
                var sampleName = GetSampleName(unknownSampleWellPosition);

                Logger.WriteCalculationLog(string.Format("Evaluation of {0}.", sampleName), AnalysisLoggerLevel.Detailed);

                var allPositions = LayoutDetails.Positions(ContainerIndex, unknownSampleWellPosition).ToList();
                // A position is usable only if it has points, is not flagged, and its first point
                // exists and is not flagged; every other layout position of the sample is treated
                // as flagged below.
                var positions = allPositions.Where(x => matrix[x].HasPoints && !matrix[x].IsFlagged && matrix[x].FirstOrDefault() != null && !matrix[x].FirstOrDefault().IsFlagged).ToList();
                // GetPositionId takes a one-based index, hence x + 1: matrix index 0 maps to the
                // id of position 1.
                var wellPositions = positions.Select(x => LayoutDetails.GetPositionId((uint)(x + 1))).ToList();
                var wellPositionsStr = String.Join(", ", wellPositions);

                Logger.WriteCalculationLog(string.Format("Positions: {0}.", wellPositionsStr), AnalysisLoggerLevel.Detailed);

                //Raise Flag for other samples positions
                var flaggedPositions = allPositions.Where(x => !(positions.Contains(x))).ToList();

                // Unlike the failure branches below, the label is recorded here without a blank
                // check.
                if (flaggedPositions.Count > 0)
                {
                    var label = ExpressionHelper.TranslateFromCurrentToInvariant(OutputMatrixInfo.First().CustomFlagLabel);
                    flaggedPositions.ForEach(x => _customFlagLabels.Add(LayoutDetails.GetPositionId((uint)(x + 1)), label));
                }

                // Skipped when no position is usable, so all of the sample's positions stay empty
                // in the new matrix.
                if (flaggedPositions.Count != allPositions.Count)
                {
                    if (_curveSetting.TransformSettings.CalculateFrom == CurveTransformSettingsCalculateFrom.Average)
                    {
                        var values = matrix.GetValuesByPositions(positions).ToList();
                        var strVal = string.Join(", ", values);
                        Logger.WriteCalculationLog(string.Format("Values: {0}.", strVal), AnalysisLoggerLevel.Detailed);
                        // No value is written and no flag is raised when the usable positions
                        // yield no values.
                        if (values.Count != 0)
                        {
                            var avgVal = values.Average();
                            Logger.WriteCalculationLog(string.Format("Values average: {0}.", avgVal), AnalysisLoggerLevel.Detailed);
                            // Solves the fit for the X that gives the averaged measurement; for
                            // example, replicate values 0.4 and 0.6 average to 0.5, and
                            // CalculateX(0.5) is written to both wells.
                            var result = _curveHelper.CurveFit.CalculateX(avgVal);
                            if (result.Success)
                            {
                                atLeastOneUnknownSampleNotFlagged = true;
                                Logger.WriteCalculationLog(string.Format("Result: {0}.", result.Result), AnalysisLoggerLevel.Detailed);
                                newMatrix.SetValueByPositions(positions, result.Result);
                            }
                            else
                            {
                                atLeastOneUnknownSampleFlagged = true;
                                WriteToErrorAndCalculationLog(String.Format("Evaluation of {0} failed. {1} is flagged.", sampleName, sampleName));
                                var label = ExpressionHelper.TranslateFromCurrentToInvariant(OutputMatrixInfo.First().CustomFlagLabel);
                                if (!string.IsNullOrWhiteSpace(label))
                                {
                                    // A failed average flags every usable well of the sample,
                                    // since they would all have shared the one result.
                                    wellPositions.ForEach(x => _customFlagLabels.Add(x, label));
                                }
                            }
                        }
                    }
                    else
                    {
                        // Individual mode: each usable position is converted on its own, so one
                        // replicate can fail while others succeed.
                        for (var i = 0; i < positions.Count; i++)
                        {
                            var wellPosition = LayoutDetails.GetPositionId((uint)(positions[i] + 1));
                            // The usability filter above guarantees a non-null first point here.
                            var value = matrix[positions[i]].First().Value;
                            var result = _curveHelper.CurveFit.CalculateX(value);
                            if (result.Success)
                            {
                                atLeastOneUnknownSampleNotFlagged = true;
                                Logger.WriteCalculationLog(string.Format("Position {0} input value = {1}, calculated result = {2}.", wellPosition, value, result.Result), AnalysisLoggerLevel.Detailed);
                                newMatrix[positions[i]] = new Position1D<double>(result.Result);
                            }
                            else
                            {
                                atLeastOneUnknownSampleFlagged = true;
                                Logger.WriteCalculationLog(String.Format("Calculation of {0} failed. {1} is flagged.", wellPosition, wellPosition), AnalysisLoggerLevel.Detailed);
                                var label = ExpressionHelper.TranslateFromCurrentToInvariant(OutputMatrixInfo.First().CustomFlagLabel);
                                if (!string.IsNullOrWhiteSpace(label))
                                {
                                    _customFlagLabels.Add(wellPosition, label);
                                }
                            }
                        }
                    }
                }
            }

            // Shown only when some samples were converted and others failed.
            if (atLeastOneUnknownSampleFlagged && atLeastOneUnknownSampleNotFlagged)
            {
                Logger.ShowSaam(PluginSaamMessageInfo.StandardCurveFitSampleOutsideOfTheRange, "Some of the samples are outside of the quantification range of the curve (i.e. their concentrations cannot be calculated from the curve). These samples have been flagged.");
            }

            // Copies position-level flags from the input so they carry over to the output,
            // including positions that were never evaluated; the output is a clone of the input,
            // so indices line up.
            for (var i = 0; i < matrix.Count; i++)
            {
                if (matrix[i].IsFlagged)
                {
                    newMatrix[i].IsFlagged = true;
                }
            }

            return newMatrix;
        }

        /// <summary>
        /// Walks the report items configured on the transform and yields, for each table, equation
        /// or chart, a fresh element taken from the library curve by name. Unit text is swapped
        /// only when both the transform and the library define units. Unknown table names yield
        /// nothing, and unknown equation names yield null.
        /// </summary>
        protected override IEnumerable<IReportContent> GetReportContent()
        {
            if (Transform.ReportContent?.Item != null)
            {
                foreach (var contentItem in Transform.ReportContent.Item)
                {
                    if (contentItem.Type == MatrixTransformAnalysisTransformsTransformReportContentItemType.Table)
                    {
                        switch (contentItem.Name)
                        {
                            case "GoodnessMeasuresTable":
                                yield return GetReportContentElement(contentItem.Id, "GoodnessMeasuresTable");
                                break;
                            case "CoefficientsTable":
                                yield return GetReportContentElement(contentItem.Id, "CoefficientsTable");
                                break;
                            case "CurveDataTable":
                                var curveDataTable = GetReportContentElement(contentItem.Id, "CurveDataTable");
                                // Only the text changes, and no values are rescaled: with library
                                // units "ng/mL" and transform units "pg/mL", a header "Conc
                                // (ng/mL)" becomes "Conc (pg/mL)".
                                if (curveDataTable != null && !string.IsNullOrEmpty(Transform.Settings.Units) && !string.IsNullOrEmpty(_curveSetting.TransformSettings.Units))
                                {
                                    ReplaceUnitsInHeader(curveDataTable);
                                }
                                yield return curveDataTable;
                                break;
                            case "FitEvaluationTable":
                                var fitTable = GetReportContentElement(contentItem.Id, "FitEvaluationTable");
                                if (fitTable != null && !string.IsNullOrEmpty(Transform.Settings.Units) && !string.IsNullOrEmpty(_curveSetting.TransformSettings.Units))
                                {
                                    ReplaceUnitsInFirstColumn(fitTable);
                                }
                                yield return fitTable;
                                break;
                            case "BestFitResultsTable":
                                yield return GetReportContentElement(contentItem.Id, "BestFitResultsTable");
                                break;
                        }
                    }
                    if (contentItem.Type == MatrixTransformAnalysisTransformsTransformReportContentItemType.Equation)
                    {
                        yield return GetEquationContent(contentItem);
                    }
                    if (contentItem.Type == MatrixTransformAnalysisTransformsTransformReportContentItemType.Chart)
                    {
                        var chartItem = GetReportContentElement(contentItem.Id, "Chart");
                        if (chartItem != null && !string.IsNullOrEmpty(Transform.Settings.Units) && !string.IsNullOrEmpty(_curveSetting.TransformSettings.Units))
                        {
                            ReplaceChartTitleUnits(chartItem);
                        }
                        yield return chartItem;
                    }
                }
            }
        }

        /// <summary>
        /// Only the first axis title of the chart has its parenthesised library units replaced by
        /// the transform units.
        /// </summary>
        private void ReplaceChartTitleUnits(IReportContent repItem)
        {
            var curveChart = (ReportChart)(repItem as ReportElementWithIdContent).ReportElement;
            var replacedItem = curveChart.Axis[0].Title.Replace("(" + _curveSetting.TransformSettings.Units + ")", "(" + Transform.Settings.Units + ")");
            curveChart.Axis[0].Title = replacedItem;
        }

        /// <summary>
        /// Rewrites the first text of each row's first column; rows whose first cell text is null
        /// or empty are left alone.
        /// </summary>
        private void ReplaceUnitsInFirstColumn(IReportContent fitTable)
        {
            var rows = ((ReportGroupTable)((ReportElementWithIdContent)fitTable).ReportElement).Row;
            foreach (var row in rows)
            {
                var firstMsg = row.Col.FirstOrDefault()?.Text[0];
                if (!string.IsNullOrEmpty(firstMsg))
                {
                    var replaceCol = row.Col[0]?.Text[0].Replace("(" + _curveSetting.TransformSettings.Units + ")", "(" + Transform.Settings.Units + ")");
                    row.Col[0].Text[0] = replaceCol;
                }
            }
        }

        /// <summary>
        /// Replaces the parenthesised library units in every header column value.
        /// </summary>
        private void ReplaceUnitsInHeader(IReportContent fitTable)
        {
            var cols = ((ReportGroupTable)((ReportElementWithIdContent)fitTable).ReportElement).Header.Col;
            foreach (var col in cols)
            {
                var replaceCol = col.Value.Replace("(" + _curveSetting.TransformSettings.Units + ")", "(" + Transform.Settings.Units + ")");
                col.Value = replaceCol;
            }
        }

        /// <summary>
        /// Maps the four supported equation names to their library elements; any other name is
        /// logged as an error and returns null, which callers filter out.
        /// </summary>
        private IReportContent GetEquationContent(MatrixTransformAnalysisTransformsTransformReportContentItem contentItem)
        {
            switch (contentItem.Name)
            {
                case "FitEquation":
                    return GetReportContentElement(contentItem.Id, "FitEquation");
                case "FitEquationWithValues":
                    return GetReportContentElement(contentItem.Id, "FitEquationWithValues");
                case "FitEquationInverse":
                    return GetReportContentElement(contentItem.Id, "FitEquationInverse");
                case "FitEquationInverseWithValues":
                    return GetReportContentElement(contentItem.Id, "FitEquationInverseWithValues");
                default:
                    WriteToErrorAndCalculationLog(String.Format("Equation of type {0} is not supported.", contentItem.Name));
                    return null;
            }
        }

        /// <summary>
        /// Looks up the first report element in the curve (the loaded library curve unless another
        /// is passed) whose Id contains elementName as a substring. A search for "FitEquation"
        /// therefore also matches an Id such as "FitEquationInverse1" if that element comes first.
        /// Returns null when nothing matches.
        /// </summary>
        private IReportContent GetReportContentElement(string contentItemId, string elementName, Curve curve = null)
        {
            curve = curve ?? _curveSetting;
            var element = curve.ReportContent?.Items?.Where(r => r is BaseReportElementWithId).Cast<BaseReportElementWithId>().FirstOrDefault(r => r.Id.Contains(elementName));
            if (element == null)
            {
                return null;
            }

            // Each known element type goes through NormeRexObjectSerializer.Convert to the same
            // type before its Id is overwritten; other element types are used as found.
            if (element is ReportChart)
            {
                element = NormeRexObjectSerializer.Convert<ReportChart, ReportChart>(element as ReportChart, false);
            }
            if (element is ReportGroupTable)
            {
                element = NormeRexObjectSerializer.Convert<ReportGroupTable, ReportGroupTable>(element as ReportGroupTable, false);
            }
            if (element is ReportEquation)
            {
                element = NormeRexObjectSerializer.Convert<ReportEquation, ReportEquation>(element as ReportEquation, false);
            }
            if (element == null)
            {
                return null;
            }

            // The element takes the report item's Id so the generated report refers to it under
            // the configured name.
            element.Id = contentItemId;
            return new ReportElementWithIdContent
            {
                ReportElement = element,
                ID = contentItemId
            };
        }

        /// <summary>
        /// Reads the curve file again from the CurveFilePath setting and builds five fixed
        /// description elements with fixed Ids. The equations are set not to float, and the three
        /// tables are set to float. Elements missing from the curve are dropped at the end.
        /// </summary>
        private IEnumerable<IReportContent> GetReportContentForDescription()
        {
            var curveSettings = NormeRexObjectSerializer.DeserializeFile<Curve>((Transform.Settings?.Item as MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFromLibrary).CurveFilePath, true);

            var replacedText = new List<ReportElementWithIdContent>();   // item Id and description replaced text for every transform
            //fill report
            replacedText.Add((ReportElementWithIdContent)GetReportContentElement("FitEquationWithValues1", "FitEquationWithValues", curveSettings));
            // Float is set without FloatSpecified here, unlike the tables below, which mark both.
            if (replacedText.Last() != null) replacedText.Last().ReportElement.Float = false;
            replacedText.Add((ReportElementWithIdContent)GetReportContentElement("FitEquationInverseWithValues1", "FitEquationInverseWithValues", curveSettings));
            if (replacedText.Last() != null) replacedText.Last().ReportElement.Float = false;
            replacedText.Add((ReportElementWithIdContent)GetReportContentElement("FitEvaluationTable1", "FitEvaluationTable", curveSettings));
            if (replacedText.Last() != null) replacedText.Last().ReportElement.Float = true;
            if (replacedText.Last() != null) replacedText.Last().ReportElement.FloatSpecified = true;
            if (replacedText.Last() != null) replacedText.Last().ReportElement.ElementAlignment = BaseReportElementWithIdElementAlignment.Left;
            if (replacedText.Last() != null) replacedText.Last().ReportElement.ElementAlignmentSpecified = true;
            // Of the description elements, only the fit evaluation table gets its units replaced,
            // and only when both unit settings are present.
            if (replacedText.Last() != null && !string.IsNullOrEmpty(Transform.Settings.Units) && !string.IsNullOrEmpty(_curveSetting.TransformSettings.Units))
            {
                ReplaceUnitsInFirstColumn(replacedText.Last());
            }
            replacedText.Add((ReportElementWithIdContent)GetReportContentElement("CoefficientTable1", "CoefficientsTable", curveSettings));
            if (replacedText.Last() != null) replacedText.Last().ReportElement.Float = true;
            if (replacedText.Last() != null) replacedText.Last().ReportElement.FloatSpecified = true;
            replacedText.Add((ReportElementWithIdContent)GetReportContentElement("GoodnessTable1", "GoodnessMeasuresTable", curveSettings));
            if (replacedText.Last() != null) replacedText.Last().ReportElement.Float = true;
            if (replacedText.Last() != null) replacedText.Last().ReportElement.FloatSpecified = true;
            //remove null value (stop description without msg)
            replacedText.RemoveAll(x => x == null);
            return replacedText;
        }

        /// <summary>
        /// Returns false for a wrong settings type or a curve file that deserializes to null, but
        /// throws for a missing or unfound path. On success, _curveSetting, both axis titles and
        /// the default axis types are ready for the rest of Perform.
        /// </summary>
        private bool ValidateSettings()
        {
            if (!(ValidateSettingsOfType<MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFromLibrary>()))
            {
                return false;
            }

            var settings = Transform.Settings?.Item as MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFromLibrary;

            var curvePath = settings.CurveFilePath;
            if (string.IsNullOrEmpty(curvePath))
            {
                WriteToErrorAndCalculationLog("The Library Curve File was not specified.");
                throw GetInvalidTransformConfigurationException("The Library Curve File was not specified.");
            }
            if (!File.Exists(curvePath))
            {
                // When the path as given does not exist, only its file name is kept and looked up
                // in the folder of the protocol assay XML file.
                var curvePathInProAssayFileFolder = Path.Combine(Path.GetDirectoryName(ProtocolAssayXmlFilePath), Path.GetFileName(settings.CurveFilePath));
                if (!File.Exists(curvePathInProAssayFileFolder))
                {
                    WriteToErrorAndCalculationLog(string.Format("The Library Curve File was not found at {0}", settings.CurveFilePath));
                    throw GetInvalidTransformConfigurationException(string.Format("The Library Curve File was not found at {0}", settings.CurveFilePath));
                }
                curvePath = curvePathInProAssayFileFolder;
            }
            _curveSetting = NormeRexObjectSerializer.DeserializeFile<Curve>(curvePath, true);
            if (_curveSetting == null)
            {
                WriteCalcErrorLogMatrixFlagged("Curve Library is invalid.");
                return false;
            }

            _xAxisTitle = _curveSetting.TransformSettings.XAxisTitle;
            _yAxisTitle = _curveSetting.TransformSettings.YAxisTitle;

            if (string.IsNullOrEmpty(_xAxisTitle))
            {
                _xAxisTitle = "X";
            }

            if (string.IsNullOrEmpty(_yAxisTitle))
            {
                _yAxisTitle = "Y";
            }

            // Transform units take precedence over library units: with transform units "pg/mL",
            // library units "ng/mL" and title "Concentration", the X title becomes "Concentration
            // (pg/mL)".
            if (!string.IsNullOrEmpty(Transform.Settings.Units))
            {
                _xAxisTitle += string.Format(" ({0})", Transform.Settings.Units);
            }
            else if (!string.IsNullOrEmpty(_curveSetting.TransformSettings.Units))
            {
                _xAxisTitle += string.Format(" ({0})", _curveSetting.TransformSettings.Units);
            }

            // Plex containers expand macros with the plate index; otherwise ApplyEmptyMacros is
            // used.
            if (UsePlexContainers)
            {
                _xAxisTitle = ReportElementMacrosHelper.ApplyMacros(_xAxisTitle, PlateIndex);
                _yAxisTitle = ReportElementMacrosHelper.ApplyMacros(_yAxisTitle, PlateIndex);
            }
            else
            {
                _xAxisTitle = ReportElementMacrosHelper.ApplyEmptyMacros(_xAxisTitle);
                _yAxisTitle = ReportElementMacrosHelper.ApplyEmptyMacros(_yAxisTitle);
            }

            // Unspecified axis types default to Log for X and Linear for Y; the loaded curve is
            // changed in place, and the chart axes and the fit line read these values.
            if (!_curveSetting.TransformSettings.XAxisTypeSpecified)
            {
                _curveSetting.TransformSettings.XAxisType = CurveLibraryChartAxisType.Log;
            }
            if (!_curveSetting.TransformSettings.YAxisTypeSpecified)
            {
                _curveSetting.TransformSettings.YAxisType = CurveLibraryChartAxisType.Linear;
            }

            return true;
        }

        /// <summary>
        /// Wraps points into one chart series and appends it to _dataSeries. AllowFlagging is
        /// marked specified only when it is false. The container index is marked specified only
        /// when flagging is allowed and the index exceeds 1, and the matrix index only when
        /// flagging is allowed.
        /// </summary>
        internal void AnalysisControlCreateSeries(
            ChartTypeDataSeriesPoint[] points, string color, string name,
            Marker marker,
            int uMatrixIndex = 1, int uContainerIndex = 1,
            ChartTypeDataSeriesType type = ChartTypeDataSeriesType.Scatter, bool hidden = true, bool allowFlagging = true)
        {
            var appearance = new ChartTypeDataSeriesAppearance
            {
                Marker = marker,
                MarkerSpecified = true,
                MarkerColour = color
            };
            _dataSeries.Add(new ChartTypeDataSeries
            {
                AllowFlagging = allowFlagging,
                AllowFlaggingSpecified = !(allowFlagging),
                Name = name,
                Type = type,
                Hidden = hidden,
                HiddenSpecified = true,
                Appearance = appearance,
                Point = points,
                ContainerIndex = uContainerIndex,
                ContainerIndexSpecified = (allowFlagging && uContainerIndex > 1),
                MatrixIndex = uMatrixIndex,
                MatrixIndexSpecified = allowFlagging
            });
        }

        /// <summary>
        /// Returns null when no series exist. Otherwise it builds a scatter chart with the legend
        /// on top, no chart-level fit line, axes typed and titled from the library settings, every
        /// accumulated series and, when present, the description.
        /// </summary>
        public override AnalysisControl CreateAnalysisControl(string id)
        {
            if (!_dataSeries.Any())
            {
                return null;
            }

            _dataSeries.First(x => x.Type != ChartTypeDataSeriesType.FitLine).Hidden = false; // if the only visible series was made invisible by configuration, at least one must be visible

            var chart = new ChartType
            {
                Id = id,
                Type = ChartTypeType.Scatter,
                LegendPosition = Position.Top,
                LegendPositionSpecified = true,
                FitLine = new ChartTypeFitLine { Type = ChartTypeFitLineType.None },
                Axis = new[]
                    {
                        ChartTypeAxis(ChartTypeAxisID.X,
                                      _curveSetting.TransformSettings.XAxisType == CurveLibraryChartAxisType.Linear ? ChartTypeAxisType.Linear : ChartTypeAxisType.Log,
                                      _xAxisTitle),
                        ChartTypeAxis(ChartTypeAxisID.Y,
                                      _curveSetting.TransformSettings.YAxisType == CurveLibraryChartAxisType.Linear ? ChartTypeAxisType.Linear : ChartTypeAxisType.Log,
                                      _yAxisTitle)
                    },
                Data = new ChartTypeData { Series = _dataSeries.ToArray() }
            };

            // Description is attached only when CreateDescription produced at least one entry.
            if (Descriptions != null && Descriptions.Count > 0)
            {
                chart.Description = Descriptions.ToArray();
            }

            return new AnalysisControl
            {
                Chart = chart
            };
        }

        /// <summary>
        /// Small factory for an axis with id, scale type and title; used for both chart axes.
        /// </summary>
        protected ChartTypeAxis ChartTypeAxis(ChartTypeAxisID id, ChartTypeAxisType axisType, string title)
        {
            return new ChartTypeAxis
            {
                Id = id,
                Type = axisType,
                Title = title
            };
        }

        /// <summary>
        /// Builds the description once, the fit line once and the library series once (guarded by
        /// the flags). It then adds one series per sample type from the layout, each point pairing
        /// a calculated value (X) with the measured input (Y).
        /// </summary>
        private void GenerateDataForAnalysisControl(Matrix1D<double> inputMatrix, Matrix1D<double> calcMatrix, IEnumerable<IReportContent> description)
        {
            CreateDescription(description);

            if (!AnalysisControlFitLineCreated)
            {
                // The fit line spans the X range of all library calibration points, whatever
                // FitToStandard is set to.
                var points = _curveHelper.GetDataPointsForCreatingCurveFit(CurveTransformSettingsFitToStandard.AllDataPoints);
                var minX = points.Min(p => p.X);
                var maxX = points.Max(p => p.X);

                // A log X axis cannot show negative values, so the lower bound is clamped:
                // calibration X from -1 to 100 gives a line from 0 to 100.
                if (_curveSetting.TransformSettings.XAxisType == CurveLibraryChartAxisType.Log && minX < 0)
                {
                    minX = 0;
                }

                // Zoom control is requested when the fit uses a log transform on either X or Y.
                bool includeZoomControl = (_curveSetting.TransformSettings.XTransformSpecified && _curveSetting.TransformSettings.XTransform != CurveLibraryFitLogType.None) ||
                                          (_curveSetting.TransformSettings.YTransformSpecified && _curveSetting.TransformSettings.YTransform != CurveLibraryFitLogType.None);
                AnalysisControlHelper.CreateFitLine(DataSeries, _curveHelper.CurveFit, minX, maxX, _curveSetting.TransformSettings.FactoryFitMethod,
                    _curveSetting.TransformSettings.XAxisType,
                    _curveSetting.TransformSettings.YAxisType,
                    includeZoomControl,
                    _curveSetting.TransformSettings.FitMethodDisplayName,
                    null,
                    _curveSetting.TransformSettings.FactoryWeightMethod);
                AnalysisControlFitLineCreated = true;
            }

            if (!AnalysisControlStandartSeriesCreated)
            {
                CreateStandardPoints();
                AnalysisControlStandartSeriesCreated = true;
            }

            // Every used sample group of the container is grouped by type id, so each sample type
            // becomes a single series.
            var usedTypes = LayoutDetails.SampleGroups(ContainerIndex).Where(x => x.IsUsed).ToList();
            // Falls back to the container kind's name followed by the one-based plate index when
            // no container name is set.
            var platename = string.IsNullOrEmpty(ContainerName) ? string.Format("{0} {1}", ContainerNamingHelper.GetContainerName(UsePlexContainers), PlateIndex + 1) : ContainerName;

            foreach (var group in usedTypes.GroupBy(x => x.TypeId))
            {
                var createdPoints = new List<ChartTypeDataSeriesPoint>();
                foreach (var sample in group)
                {
                    var sampleName = GetSampleName(sample);

                    var positions = LayoutDetails.Positions(ContainerIndex, sample).ToList();

                    // Average mode gives one point per sample: X is the first usable calculated
                    // value (all usable positions share it), and Y is the mean of the usable
                    // inputs. Inputs 0.4 and 0.6 with result 12 give the point (12, 0.5).
                    if (_curveSetting.TransformSettings.CalculateFrom == CurveTransformSettingsCalculateFrom.Average)
                    {
                        // Zero-based position indices joined with commas serve as the point Id.
                        var positionsStr = string.Join(",", positions);
                        var outputValues = positions.Select(x => calcMatrix[x]).Where(x => x.HasPoints && !x.IsFlagged).ToList();
                        var inputValues = positions.Select(x => inputMatrix[x]).Where(x => x.HasPoints && !x.IsFlagged).ToList();
                        if (outputValues.Any() && inputValues.Any() && outputValues.First()[0].HasValue && !outputValues.First()[0].IsFlagged)
                        {
                            if (inputValues.Select(x => x.First()).Any(x => x.HasValue || x.IsFlagged))
                            {
                                var labelStr = string.Format("{0} [{1}] = ({2},{3})", sampleName, platename, FormatValueAsOutputMatxix(outputValues.First()[0].Value),
                                                          FormatValueAsInputMatxix(inputValues.Select(x => x[0].Value).Average()));
                                createdPoints.Add(CreateChartTypeDataSeriesPoint(outputValues.First()[0].Value,
                                                                              inputValues.Select(x => x[0].Value).Average(),
                                                                              positionsStr,
                                                                              labelStr, PlateIndex + 1));
                            }
                        }
                    }
                    else
                    {
                        // Individual mode gives one point per plotted position; the replicate
                        // number counts only plotted positions, while count is all of the sample's
                        // positions. With three positions and the second not plotted, the labels
                        // read "replicate 1 of 3" and "replicate 2 of 3".
                        int replicate = 1;
                        var count = positions.Count;
                        foreach (var pos in positions)
                        {
                            var outputPosition = calcMatrix[pos];
                            var input_position = inputMatrix[pos];

                            if (outputPosition.HasPoints && !outputPosition.IsFlagged
                                && outputPosition[0].HasValue && !outputPosition[0].IsFlagged)
                            {
                                var wellPosition = LayoutDetails.GetPositionId((uint)(pos + 1));
                                var label = string.Format("{0} ({1}, {2} replicate {3} of {4}) = ({5},{6})", sampleName, platename, wellPosition, replicate++, count, FormatValueAsOutputMatxix(outputPosition[0].Value), FormatValueAsInputMatxix(input_position[0].Value));
                                // The point Id is the zero-based position index, formatted with
                                // the invariant culture.
                                createdPoints.Add(CreateChartTypeDataSeriesPoint(outputPosition[0].Value, input_position[0].Value, pos.ToString(CultureInfo.InvariantCulture), label, PlateIndex + 1));
                            }
                        }
                    }

                }

                // Series colour and name come from the layout's sample type for this group.
                var sampleType = LayoutDetails.SampleTypes.First(x => x.Id == group.Key);
                if (createdPoints.Any())
                {
                    var name = sampleType.Name;
                    // Sample series use the defaults: hidden, flaggable, a Scatter type, a
                    // one-based input matrix index and a one-based plate index as container.
                    AnalysisControlCreateSeries(createdPoints.ToArray(), sampleType.Colour, name, Marker.Circle, InputMatrixIndex + 1, PlateIndex + 1);
                }
            }
        }

        /// <summary>
        /// Runs only while Descriptions is null; when no usable items exist, it stores an empty
        /// list, which CreateAnalysisControl treats as having no description.
        /// </summary>
        private void CreateDescription(IEnumerable<IReportContent> description)
        {

            if (Descriptions == null)
            {
                var descr = new List<ChartTypeContent>();
                var descriptionItems = description.Where(x => x != null);
                if (descriptionItems.Any())
                {
                    var report = ConvertToReport(descriptionItems);
                    if (report != null && report.Items.Length > 0)
                    {
                        descr.Add(new ChartTypeContent { Report = report });
                    }
                }
                Descriptions = descr;
            }
        }

        /// <summary>
        /// X and Y are rounded to _decimals places, and the container index is always marked
        /// specified.
        /// </summary>
        private ChartTypeDataSeriesPoint CreateChartTypeDataSeriesPoint(double x, double y, string id, string label, int uContainerIndex)
        {
            return new ChartTypeDataSeriesPoint
            {
                X = Math.Round(x, _decimals),
                Y = Math.Round(y, _decimals),
                Id = id,
                Label = label,
                ContainerIndex = uContainerIndex,
                ContainerIndexSpecified = true
            };
        }

        /// <summary>
        /// Adds up to two visible, non-flaggable series: all library calibration points and their
        /// averages. Each is added only when it has points.
        /// </summary>
        private void CreateStandardPoints()
        {
            var standardPoints = _curveHelper.GetDataPointsForCreatingCurveFit(CurveTransformSettingsFitToStandard.AllDataPoints);
            var averagePoints = _curveHelper.GetDataPointsForCreatingCurveFit(CurveTransformSettingsFitToStandard.Average);

            var standardColour = string.IsNullOrEmpty(_curveSetting.TransformSettings.StandardSampleColour) ? StandardColour : _curveSetting.TransformSettings.StandardSampleColour;
            // A library name "Std" becomes "Library Std"; an empty name falls back to "Library
            // Standard".
            var standardname = string.IsNullOrEmpty(_curveSetting.TransformSettings.StandardSampleName) ? StandardName : string.Format("Library {0}", _curveSetting.TransformSettings.StandardSampleName);

            var standardSettingsPoints = standardPoints.Select(p => new ChartTypeDataSeriesPoint
            {
                X = p.X,
                Y = p.Y,
                Id = string.Format("{0}", standardname),
                Label = string.Format("{0}", standardname),
                ContainerIndexSpecified = false
            }).ToArray();

            var averageSettingsPoints = averagePoints.Select(p => new ChartTypeDataSeriesPoint
            {
                X = p.X,
                Y = p.Y,
                Id = string.Format("AverageFor{0}", standardname),
                Label = string.Format("Average for {0}", standardname),
                ContainerIndexSpecified = false
            }).ToArray();

            if (standardSettingsPoints.Any())
            {
                AnalysisControlCreateSeries(standardSettingsPoints, standardColour, standardname, Marker.Circle,
                       InputMatrixIndex + 1, 1,
                    ChartTypeDataSeriesType.Scatter, false, false);
            }

            if (averageSettingsPoints.Any())
            {
                // With flagging off, neither the matrix nor the container index is marked
                // specified, for this series or the standard one.
                AnalysisControlCreateSeries(averageSettingsPoints, AverageColour, AverageName, Marker.Cross, 1, 1,
                    ChartTypeDataSeriesType.Scatter, false, false);
            }
        }

        /// <summary>
        /// Holds the library curve and builds the fit from its stored calibration data rather than
        /// from plate measurements.
        /// </summary>
        internal class CurveHelper
        {
            private Curve _curveSetting;
            private CurveFitBase _curveFit;

            public CurveFitBase CurveFit { get { return _curveFit; } }

            internal CurveHelper(Curve curveSetting)
            {
                _curveSetting = curveSetting;
            }

            /// <summary>
            /// Takes points according to FitToStandard and creates the fit through CurveFitFactory
            /// with the library fit method, weight method and inverse-equation setting. It applies
            /// the infinity weight settings and fits with the configured log transforms. Exceptions
            /// and unsuccessful results are logged and rethrown as
            /// InvalidTransformConfigurationException, carrying the transform's display name and
            /// one-based number.
            /// </summary>
            internal void CreateCurveFit(IAnalysisLogger logger, int transformIndex)
            {
                var points = GetDataPointsForCreatingCurveFit(_curveSetting.TransformSettings.FitToStandard);
                var data = new CurveFitData(points);

                _curveFit = CurveFitFactory.Create(_curveSetting.TransformSettings.FactoryFitMethod, _curveSetting.TransformSettings.FactoryWeightMethod, data, true, _curveSetting.TransformSettings.EquationInverse);

                // Weight handling must be set after the fit object exists and before Fit runs, so
                // that it applies to the fitting.
                SetWeightInfinityResolution();

                var xlog = _curveSetting.TransformSettings.XTransformSpecified ? CurveFitHelper.GetLogType(_curveSetting.TransformSettings.XTransform) : LogType.None;
                var ylog = _curveSetting.TransformSettings.YTransformSpecified ? CurveFitHelper.GetLogType(_curveSetting.TransformSettings.YTransform) : LogType.None;

                FitResult result;
                try
                {
                    result = _curveFit.Fit(xlog, ylog);
                }
                catch (Exception ex)
                {
                    var message = string.Empty;
                    // The message is compared as exact text; only that wording gets the friendlier
                    // "not enough standard data points" prefix with the original text appended.
                    if (ex.Message == "The number of data points must be greater than or equal to the number of curve parameters.")
                    {
                        message = string.Format("There are not enough standard data points to fit the {0} curve to.", _curveSetting.TransformSettings.FactoryFitMethod) + "\n" + ex.Message;
                    }
                    else if (points.Count == 0)
                    {
                        message = string.Format("There are not enough standard data points to fit the {0} curve to.", _curveSetting.TransformSettings.FactoryFitMethod);
                    }
                    else
                    {
                        message = "Unable to create curve fit with the current configuration.\n" + ex.Message;
                    }
                    logger.WriteErrorLog(message, AnalysisLoggerLevel.Summary);
                    throw new InvalidTransformConfigurationException(message, ex)
                    {
                        TransformName = TransformsInformation.DictionaryInfo[ClassName.StandardCurveFitFromLibrary].DisplayName,
                        TransformNumber = transformIndex + 1
                    };
                }
                // A fit that returns without throwing can still fail; its error message is raised
                // the same way.
                if (!result.Success)
                {
                    logger.WriteErrorLog(result.ErrorMessage, AnalysisLoggerLevel.Summary);
                    throw new InvalidTransformConfigurationException(result.ErrorMessage)
                    {
                        TransformName = TransformsInformation.DictionaryInfo[ClassName.StandardCurveFitFromLibrary].DisplayName,
                        TransformNumber = transformIndex + 1
                    };
                }

            }

            /// <summary>
            /// Any value other than AllDataPoints uses the averaged points, dropping those whose Y
            /// is NaN or infinite; AllDataPoints takes every stored point without filtering.
            /// </summary>
            internal List<CurveFitData.CurveFitDataPoint> GetDataPointsForCreatingCurveFit(CurveTransformSettingsFitToStandard fitToStandard)
            {
                if (fitToStandard != CurveTransformSettingsFitToStandard.AllDataPoints)
                {
                    return (from p in _curveSetting.CalibrationData.AveragePoints where !double.IsNaN(p.Y) && !double.IsInfinity(p.Y) select new CurveFitData.CurveFitDataPoint(p.X, p.Y)).ToList();
                }
                return (from x in _curveSetting.CalibrationData.Points
                        select new CurveFitData.CurveFitDataPoint(x.X, x.Y)).ToList();
            }

            /// <summary>
            /// Nothing changes unless the resolution is specified. Any value other than Finite maps
            /// to Infinity. Finite is applied only together with its max factor, so Finite without
            /// a factor leaves the fit's own settings untouched.
            /// </summary>
            private void SetWeightInfinityResolution()
            {
                if (!_curveSetting.TransformSettings.WeightInfinityResolutionSpecified)
                {
                    return;
                }

                var weightInfinityResolution = _curveSetting.TransformSettings.WeightInfinityResolution ==
                                                    CurveTransformSettingsWeightInfinityResolution.Finite
                                                        ? InfinityWeightResolution.Finite
                                                        : InfinityWeightResolution.Infinity;

                if (weightInfinityResolution == InfinityWeightResolution.Finite &&
                    _curveSetting.TransformSettings.WeightInfinityReplacementFiniteMaxFactorSpecified)
                {
                    _curveFit.WeightInfinityResolution = weightInfinityResolution;
                    _curveFit.WeightInfinityReplacementFiniteMaxFactor =
                        _curveSetting.TransformSettings.WeightInfinityReplacementFiniteMaxFactor;
                }
                else if (weightInfinityResolution == InfinityWeightResolution.Infinity)
                {
                    //no need to set WeightInfinityReplacementFiniteMaxFactor, as it is not needed
                    _curveFit.WeightInfinityResolution = weightInfinityResolution;
                }
            }

        }

    }

}
