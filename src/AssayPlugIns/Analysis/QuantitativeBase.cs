/*
 * Runs a quantitative standard-curve analysis for one plate and turns the results into report XML
 * elements. Calculate drives the flow. CalculatePreFitData builds a ReportResults of numbered
 * matrix slots: raw, an optional blank-corrected slot and an optional normalised slot. The fit is
 * then run against the concentration slot, and CalculatePostFitData fills the later slots for
 * dilution, interpretation, warnings and statistics, computes the LDL and packs everything into a
 * CreateReportForPlateParams. CreateReportForPlate later yields the chart, the tables and the
 * optional layout sheet from that object. Slots are handed out in a fixed order that must agree
 * with the count from DetermineNumMatrices, so every index passed between these methods depends on
 * which earlier optional steps ran.
 */
using AssayPlugIns.ReportElements;
using AssayPlugIns.Utility;
using AssayRun;
using QuavaRia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace AssayPlugIns.Analysis
{
    /// <summary>
    /// This plugin CAN be included in the configuration file
    /// </summary>
    class QuantitativeBase : MantaFitPlugInBase
    {
        /// <summary>
        /// Set by BuildFitChartAnalysisControl when the analysis control chart has been written
        /// </summary>
        protected bool AnalysisControlChartProduced { get; set; }

        /// <summary>
        /// Public flag; inside CreateReportForPlate a parameter of the same name hides it, so that
        /// method never reads this property.
        /// </summary>
        public bool includeChartContent { get; set; }

        /// <summary>
        /// Returns true only when the fit succeeded and createReportForPlateParams is filled, and
        /// xElements is then null. Failure has three shapes. A pre-fit failure keeps whatever
        /// CalculatePreFitData set. A null fit result sets both outs to null. A fit that cannot
        /// continue sets the params to null and fills xElements with a chart plus a message.
        /// </summary>
        protected bool Calculate(PlugInSettings.Quantitative quantitativeSettings, int plateNum, out CreateReportForPlateParams createReportForPlateParams, out IEnumerable<XElement> xElements)
        {
            // On a single plate this flag decides whether results go to a named "Results Table"
            // sheet or to the unnamed default sheet.
            bool includeMatrixSheet = IncludeMatrixSheet(quantitativeSettings);
            // For example plate index 1 of a three-plate run targets "Plate 2"; a single plate
            // without a matrix sheet gets an empty name.
            string targetSheetNameForResultsTable = GetTargetSheetNameForResultsTable(plateNum, includeMatrixSheet);

            // BlankCorrection set in PreFit / PreFit must not apply to TypeOnly pages so it should
            // be set after the creation of the fit
            bool calculateNormalisation = GetCalculateNormalisation(quantitativeSettings);

            // These locals receive the pre-fit state. nextTargetMatrix is the first ReportResults
            // slot not yet claimed by the raw, blank-corrected or normalised matrices, and it
            // becomes the concentration slot just below.
            bool areAllGroupsSinglet;
            ReportResults results;
            int transNumConcentrations;
            int transNumDilutionFactors;
            Matrix matrixRaw;
            ReportResults validationReportResults;
            ValidationResults validationResults;
            int nextTargetMatrix;
            Matrix matrixNormalised;
            Matrix matrixConcInput;
            bool blankCorrectionApplied;

            // A false return ends the calculation with the outputs the pre-fit step chose, e.g.
            // when every standard on this plate is flagged or a normalisation reference is
            // invalid; in both cases the report params and xElements are null.
            if (!CalculatePreFitData(quantitativeSettings, plateNum, out createReportForPlateParams, out xElements,
                                     out areAllGroupsSinglet, out results, out transNumConcentrations,
                                     out transNumDilutionFactors, out matrixRaw, out validationReportResults,
                                     out validationResults, out nextTargetMatrix, out matrixNormalised,
                                     out matrixConcInput, out blankCorrectionApplied))
            {
                // Nothing was fitted yet, so no chart or message is produced on this path.
                return false;
            }

            // Add another matrix for the final concentration results
            // the fit and final concentrations needs to be added to the associated sheet:
            // - on a single plate if that plate was the source plate for the curve (matrixConc)
            // - on all plates for multi plate curves (matrixConcAll)
            Matrix matrixConc = results[nextTargetMatrix];

            // checking all groups singlet was added to prevent the app crashing when false and all matrix number counters counted up by 1 (overlapping with other matrices) 
            // (i.e. we do not have duplicate reps like for a standard curve)
            // when we set concentrationsCalculatesForEachReplicate true
            // we need to build our matrix with IncludeReplicates = quantitativeSettings.GroupTable.IncludeConcentrationReplicates;
            SetupMatrixForConc(quantitativeSettings, matrixConc, areAllGroupsSinglet);

            // do quantitative analysis - Manta Fit assumes that the list of sample indices is packed inxo an array of CellHandles with 
            // a length matching the number of samples to fit of Type fitToSampleType 

            string fitMethodToDisplay, weightMethodToDisplay;
            GetFitWeightMethods(quantitativeSettings, out fitMethodToDisplay, out weightMethodToDisplay);

            // This stays null only on a fatal fit failure, which is checked apart from the
            // continue flag returned by the fit.
            MantaFitResult mantaFitResultForPlate;
            PlugInSettings.AxesAxis xAxisSettings = PluginSettingsHelpers.GetAxis(quantitativeSettings, PlugInSettings.AxesAxisID.X);
            PlugInSettings.AxesAxis yAxisSettings = PluginSettingsHelpers.GetAxis(quantitativeSettings, PlugInSettings.AxesAxisID.Y);

            string concentrationUnitsXAxis = xAxisSettings.Units;
            string concentrationUnitsBackFit = quantitativeSettings.GroupTable.ConcentrationUnits;
            // The fit reads from matrixConcInput, which the pre-fit step set to either the
            // normalised matrix or the raw / blank-corrected one, depending on
            // FitToRawOrBlankCorrected. The false argument means output generation is not skipped.
            bool continueWithCalculation = MantaFit(quantitativeSettings, results.LayoutWidth, plateNum, 2,
                                                    matrixNormalised, matrixConcInput, matrixConc, false,
                                                    out mantaFitResultForPlate);

            // A null result leaves nothing to chart, so both outputs are cleared before returning.
            if (mantaFitResultForPlate == null)
            { // FATAL ERROR - fit NULL NG!
                xElements = null;
                createReportForPlateParams = null;
                return false;
            }
            // Chart settings are built before the continue check because both the failure chart
            // and the success path need them.
            FitChartSettings chartSettings = CreateChartSettings(quantitativeSettings);

            int chartWidthExcelColumns = GetChartWidthExcelColumns(quantitativeSettings);

            // The fit ran but could not continue. A chart of the points and an explanatory text
            // are still returned so the report shows why no concentrations appear, yet the method
            // reports false and gives no params.
            if (!continueWithCalculation)
            {
                // add the the chart with the points
                // add a message for the fit
                List<XElement> xElementList = new List<XElement>();
                // Both elements go to the results-table sheet name chosen at the start, so the
                // failure output lands where the results would have been.
                xElementList.Add(CreateFitChart(mantaFitResultForPlate,chartSettings,targetSheetNameForResultsTable, chartWidthExcelColumns));
                xElementList.Add(ReportElementHelpers.NewTextElement("Text1", "The curve fit could not be performed.", 0, targetSheetNameForResultsTable));
                IEnumerable<XElement> xElements1 = (xElementList);
                xElements = xElements1;
                createReportForPlateParams = null;
                return false;
            }

            // map the rows that are to be included in statistical opertaions to the rows in our Matrix

            List<int> typesInReport = GetTypesToIncludeInReport(quantitativeSettings);

            // Maps each included row, meaning a row of a type listed in IncludeTypes, to its
            // matrix row. If the helper returns null, the ?. keeps the array null instead of
            // throwing.
            int[] includedRowToMatrixRowLookUp = BuildIncludedRowToMatrixRowLookUp(typesInReport, plateNum)?.ToArray();

            // Out-of-range rows are found in matrix-row numbering and then translated, because
            // HighlightRowCheck looks them up by included-row index.
            List<int> rowsOutsideStandardRange = GetMatrixRowsOutsideStandardsRange(matrixRaw, 2, plateNum);
            // convert the rows to the included data rows (the rows included specifed by the result table group)
            rowsOutsideStandardRange = ConvertMatrixRowsToIncludedRows(rowsOutsideStandardRange, includedRowToMatrixRowLookUp);

            // The curve-range check runs on the fitted concentration matrix rather than the raw
            // one, so it reflects the back-calculated values.
            List<int> rowsOutsideCurveRange = GetRowsOutsideCurveFitRange(matrixConc);
            rowsOutsideCurveRange = ConvertMatrixRowsToIncludedRows(rowsOutsideCurveRange, includedRowToMatrixRowLookUp);

            // When true, concentrations exist per replicate, so the statistics below are taken
            // over concentrations instead of raw values.
            bool concentrationsCalculatesForEachReplicate = quantitativeSettings.Fit.CalculateConcentrationForEachReplicate;

            // For example, with per-replicate concentrations the SD and CV columns describe
            // concentration spread; otherwise they describe the raw endpoint spread.
            Matrix matrixInputForStatOps = GetMatrixInputForStatOps(concentrationsCalculatesForEachReplicate, matrixConc, matrixRaw);

            // The control chart is written to file only when an analysis control is requested;
            // that call also sets AnalysisControlChartProduced.
            if (BuildAnalysisControl)
            {
                BuildFitChartAnalysisControl(mantaFitResultForPlate, chartSettings, results.LayoutWidth, plateNum);
            }

            // This is common to both standardised and non-standardised data

            // result output containing chart and row counts, and the flag to obtain the last chart of a multi plate run
            createReportForPlateParams = CalculatePostFitData(quantitativeSettings, plateNum,
                                                            nextTargetMatrix,
                                                            matrixInputForStatOps,
                                                            results,
                                                            matrixConc,
                                                            matrixRaw,
                                                            mantaFitResultForPlate, chartSettings, validationReportResults, validationResults, rowsOutsideStandardRange, rowsOutsideCurveRange, blankCorrectionApplied, targetSheetNameForResultsTable);

            // On success xElements stays null. Report content is produced later, and lazily, by
            // CreateReportForPlate from the returned params.
            xElements = null;
            return true;
        }

        /// <summary>
        /// The flag counts only when it was present in the settings; an absent IncludeMatrixSheet
        /// reads as false whatever its value field holds.
        /// </summary>
        protected static bool IncludeMatrixSheet(PlugInSettings.Quantitative quantitativeSettings)
        {
            return quantitativeSettings.IncludeMatrixSheetSpecified && quantitativeSettings.IncludeMatrixSheet;
        }

        /// <summary>
        /// Sets the concentration matrix's title, number format and autofit, then decides which of
        /// its replicate and average columns appear, using the per-replicate setting and the
        /// singlet state.
        /// </summary>
        protected void SetupMatrixForConc(PlugInSettings.Quantitative quantitativeSettings, Matrix matrixConc, bool areAllGroupsSinglet)
        {
            // GetConcentrationTextForGroupTable also stores any custom text in
            // ConcentrationTextForGroupTable, so later calls see that text too.
            string concentrationTitle = GetConcentrationTextForGroupTable(quantitativeSettings);
            matrixConc.NumberFormattingOptions = GetNumberFormattingForConc(quantitativeSettings);
            matrixConc.Title = concentrationTitle;
            matrixConc.AutoFit = true;

            SetupConcColumnsToInclude(quantitativeSettings, areAllGroupsSinglet, matrixConc, quantitativeSettings.Fit.CalculateConcentrationForEachReplicate);
        }

        /// <summary>
        /// Builds the fit chart's titles, log flags, axis limits and Y autoscale from the axis and
        /// fit settings. It is called once per plate calculation and its result is shared by the
        /// failure chart, the success chart and the analysis control chart.
        /// </summary>
        protected FitChartSettings CreateChartSettings(PlugInSettings.Quantitative quantitativeSettings)
        {
            string fitMethodToDisplay, weightMethodToDisplay;
            GetFitWeightMethods(quantitativeSettings, out fitMethodToDisplay, out weightMethodToDisplay);

            bool calculateNormalisation = GetCalculateNormalisation(quantitativeSettings);
            PlugInSettings.AxesAxis xAxisSettings = PluginSettingsHelpers.GetAxis(quantitativeSettings, PlugInSettings.AxesAxisID.X);
            PlugInSettings.AxesAxis yAxisSettings = PluginSettingsHelpers.GetAxis(quantitativeSettings, PlugInSettings.AxesAxisID.Y);

            // The Y axis autoscales only when neither Min nor Max is set. Setting either one turns
            // autoscale off, so the chart uses that bound.
            bool autoScaleYAxis = !yAxisSettings.MinSpecified && !yAxisSettings.MaxSpecified;
            // A log Y axis never autoscales, even with no limits given.
            if (autoScaleYAxis && yAxisSettings.Type == PlugInSettings.AxesAxisType.Log)
            {
                autoScaleYAxis = false;
            }

            // For a fit shown as "A" with weighting "B" the description is "A (B weighting)"; with
            // no weighting specified only "A" is used, because GetFitWeightMethods returns an
            // empty string then.
            string fitDescription = fitMethodToDisplay;
            if (!String.IsNullOrEmpty(weightMethodToDisplay))
            {
                fitDescription += string.Format(" ({0} weighting)", weightMethodToDisplay);
            }

            string xAxisTitle = GetAxisTitle(xAxisSettings);
            // A non-empty Analyte is placed before the X title with a space, e.g. analyte "X" and
            // title "Conc." become "X Conc.".
            if (!String.IsNullOrEmpty(quantitativeSettings.Analyte))
            {
                xAxisTitle = string.Format("{0} {1}", quantitativeSettings.Analyte, xAxisTitle);
            }

            string yAxisTitle = GetAxisTitle(yAxisSettings);
            // With normalisation on, the Y title may be replaced by the raw text or the normalised
            // result title, depending on what the fit was run against.
            if (calculateNormalisation)
            {
                yAxisTitle = ModifyYAxisTitleForNormalisation(quantitativeSettings, yAxisTitle);
            }

            // Unspecified axis limits are passed as NaN instead of a bound. The first argument is
            // an empty title, and the boolean before autoScaleYAxis is always false here.
            return new FitChartSettings("",
                                        fitDescription,
                                        xAxisTitle,
                                        xAxisSettings.Type == PlugInSettings.AxesAxisType.Log,
                                        yAxisTitle,
                                        yAxisSettings.Type == PlugInSettings.AxesAxisType.Log,
                                        xAxisSettings.MinSpecified ? xAxisSettings.Min : double.NaN,
                                        xAxisSettings.MaxSpecified ? xAxisSettings.Max : double.NaN,
                                        yAxisSettings.MinSpecified ? yAxisSettings.Min : double.NaN,
                                        yAxisSettings.MaxSpecified ? yAxisSettings.Max : double.NaN,
                                        false,
                                        autoScaleYAxis);
        }

        /// <summary>
        /// When the fit uses raw or blank-corrected data, the Y title becomes RawText. Otherwise it
        /// becomes the Normalise ResultTitle. In either case an empty replacement keeps the
        /// incoming title.
        /// </summary>
        private static string ModifyYAxisTitleForNormalisation(PlugInSettings.Quantitative quantitativeSettings, string yAxisTitle)
        {
            bool fitToRawOrBlankCorrected = quantitativeSettings.Fit.FitToRawOrBlankCorrectedSpecified && quantitativeSettings.Fit.FitToRawOrBlankCorrected;
            if (fitToRawOrBlankCorrected)
            {
                if (!String.IsNullOrEmpty(quantitativeSettings.RawText))
                {
                    yAxisTitle = quantitativeSettings.RawText;
                }
            }
            else if (!String.IsNullOrEmpty(quantitativeSettings.Normalise.ResultTitle))
            {
                yAxisTitle = quantitativeSettings.Normalise.ResultTitle;
            }

            return yAxisTitle;
        }

        /// <summary>
        /// Per-replicate concentrations feed the statistics from the concentration matrix;
        /// otherwise the raw matrix is used, because the concentration matrix then has no replicate
        /// columns.
        /// </summary>
        protected static Matrix GetMatrixInputForStatOps(bool concentrationsCalculatesForEachReplicate, Matrix matrixConc, Matrix matrixRaw)
        {
            return concentrationsCalculatesForEachReplicate ? matrixConc : matrixRaw;
        }

        /// <summary>
        /// An iterator: nothing is built until the caller enumerates the sequence, and each
        /// enumeration runs the builders again. The output order is chart content, then the
        /// validation and group tables, then the layout sheet.
        /// </summary>
        protected IEnumerable<XElement> CreateReportForPlate(CreateReportForPlateParams createReportForPlateParams, bool includeChartContent = true, bool includeMainTables = true)
        {
            if (includeChartContent)
            {
                foreach (XElement element in CreateChartReportContent(createReportForPlateParams))
                {
                    yield return element;
                }
            }

            if (includeMainTables)
            {

                // create the validation table
                foreach (XElement element in CreateTableReportContent(createReportForPlateParams))
                {
                    yield return element;
                }
            }

            // Unlike the other two parts, the layout sheet is controlled by the params rather than
            // by a parameter, so it follows the IncludeMatrixSheet setting captured at post-fit
            // time.
            if (createReportForPlateParams.IncludeMatrixSheet)
            {
                foreach (XElement element in CreateMatrixReportContent(createReportForPlateParams))
                {
                    yield return element;
                }
            }
        }

        /// <summary>
        /// Parameter object containing all data that is required to create the results output for a post-fit plate
        /// - this plate is the calculation target for the curve fit
        /// </summary>
        protected class CreateReportForPlateParams
        {
            /// <summary>
            /// Captures every value the report builders need, so output can be produced after the
            /// calculation has finished. PlateNumCurveSource is the only member that can change
            /// after construction.
            /// </summary>
            public CreateReportForPlateParams(MantaFitResult mantaFitResult,
                                              FitChartSettings chartSettings,
                                              int chartWidthExcelColumns,
                                              bool showLdlResult,
                                              string ldlText,
                                              ReportResults results,
                                              string concUnitsXAxis,
                                              string concUnitsBackFit,
                                              PlugInSettings.Quantitative quantitativeSettings,
                                              ReportResults validationReportResults,
                                              ValidationResults validationResults,
                                              bool includeGroupTable,
                                              List<int> typesToIncludeInReport,
                                              bool hasFootnote,
                                              List<int> rowsOutsideStandardRange,
                                              List<int> rowsOutsideCurveRange,
                                              SampleType[] typeByMatrixRow,
                                              SampleType[] typeByIncludedRow,
                                              bool blankCorrectionApplied,
                                              int plateNum,
                                              bool includeMatrixSheet,
                                              string targetSheetName = "")
            {
                _mantaFitResult = mantaFitResult;
                _chartSettings = chartSettings;
                _chartWidthExcelColumns = chartWidthExcelColumns;
                _showLdlResult = showLdlResult;
                _ldlText = ldlText;
                _results = results;
                _concUnitsXAxis = concUnitsXAxis;
                _concUnitsBackFit = concUnitsBackFit;
                _quantitativeSettings = quantitativeSettings;
                _validationReportResults = validationReportResults;
                _validationResults = validationResults;
                _includeGroupTable = includeGroupTable;
                _typesToIncludeInReport = typesToIncludeInReport;
                _hasFootnote = hasFootnote;
                _rowsOutsideStandardRange = rowsOutsideStandardRange;
                _rowsOutsideCurveRange = rowsOutsideCurveRange;
                _typeByMatrixRow = typeByMatrixRow;
                _typeByIncludedRow = typeByIncludedRow;
                _blankCorrectionApplied = blankCorrectionApplied;
                _plateNum = plateNum;
                _targetSheetName = targetSheetName;
                _includeMatrixSheet = includeMatrixSheet;

                // A value of -1 means the curve came from this plate; CreateChartReportContent
                // then uses PlateNum for the fit data table.
                PlateNumCurveSource = -1;
            }

            MantaFitResult _mantaFitResult;
            public MantaFitResult MantaFitResult
            {
                get { return _mantaFitResult; }
            }

            FitChartSettings _chartSettings;
            public FitChartSettings ChartSettings
            {
                get { return _chartSettings; }
            }

            int _chartWidthExcelColumns;
            public int ChartWidthExcelColumns
            {
                get { return _chartWidthExcelColumns; }
            }

            bool _showLdlResult;
            public bool ShowLdlResult
            {
                get { return _showLdlResult; }
            }

            string _ldlText;
            public string LdlText
            {
                get { return _ldlText; }
            }

            ReportResults _results;
            public ReportResults Results
            {
                get { return _results; }
            }

            string _concUnitsXAxis;
            public string ConcUnitsXAxis
            {
                get { return _concUnitsXAxis; }
            }

            string _concUnitsBackFit;
            public string ConcUnitsBackFit
            {
                get { return _concUnitsBackFit; }
            }

            PlugInSettings.Quantitative _quantitativeSettings;
            public PlugInSettings.Quantitative QuantitativeSettings
            {
                get { return _quantitativeSettings; }
            }

            ReportResults _validationReportResults;
            public ReportResults ValidationReportResults
            {
                get { return _validationReportResults; }
            }

            ValidationResults _validationResults;
            public ValidationResults ValidationResults
            {
                get { return _validationResults; }
            }

            bool _includeGroupTable;
            public bool IncludeGroupTable
            {
                get { return _includeGroupTable; }
            }

            List<int> _typesToIncludeInReport;
            public List<int> TypesToIncludeInReport
            {
                get { return _typesToIncludeInReport; }
            }

            bool _hasFootnote;
            public bool HasFootnote
            {
                get { return _hasFootnote; }
            }

            /// <summary>
            /// Holds included-row indices, already converted from matrix rows in Calculate, so they
            /// can be compared directly with the group table's row numbers.
            /// </summary>
            List<int> _rowsOutsideStandardRange;
            public List<int> RowsOutsideStandardRange
            {
                get { return _rowsOutsideStandardRange; }
            }

            List<int> _rowsOutsideCurveRange;
            public List<int> RowsOutsideCurveRange
            {
                get { return _rowsOutsideCurveRange; }
            }

            /// <summary>
            /// Indexed by matrix row, meaning every sample group of the plate in GetSampleGroups
            /// order, including types left out of the report.
            /// </summary>
            SampleType[] _typeByMatrixRow;
            public SampleType[] TypeByMatrixRow
            {
                get { return _typeByMatrixRow; }
            }

            /// <summary>
            /// Indexed by included row, meaning only groups of the report types. HighlightRowCheck
            /// indexes this with the row numbers held in the two out-of-range lists.
            /// </summary>
            SampleType[] _typeByIncludedRow;
            public SampleType[] TypeByIncludedRow
            {
                get { return _typeByIncludedRow; }
            }

            int _plateNum;
            public int PlateNum
            {
                get { return _plateNum; }
            }

            /// <summary>
            /// Settable after construction. Any value other than -1 replaces PlateNum when the
            /// curve data table is built.
            /// </summary>
            public int PlateNumCurveSource { get; set; }

            string _targetSheetName;
            public string TargetSheetName
            {
                get { return _targetSheetName; }
            }

            bool _blankCorrectionApplied;
            public bool BlankCorrectionApplied
            {
                get { return _blankCorrectionApplied; }
            }

            bool _includeMatrixSheet;
            public bool IncludeMatrixSheet
            {
                get { return _includeMatrixSheet; }
            }
        }

        /// <summary>
        /// Builds the "Results by Layout" sheet: a title, then a grid of sample ids coloured by
        /// type, then a grid of result values placed at the well each replicate came from. Values
        /// are gathered from every matrix in results into one array indexed by plate position.
        /// </summary>
        private IEnumerable<XElement> CreateMatrixReportContent(CreateReportForPlateParams createReportForPlateParams)
        {
            int plateNum = createReportForPlateParams.PlateNum;
            var targetSheetName = createReportForPlateParams.TargetSheetName;
            var results = createReportForPlateParams.Results;

            // One slot per well in row-major order, e.g. 96 for a 12 x 8 layout. Wells never
            // written stay null and later render as "-".
            int numPlatePositions = LayoutWidth * LayoutHeight;
            var dataByPosition = new Tuple<double, string>[numPlatePositions];

            var quantitativeSettings = createReportForPlateParams.QuantitativeSettings;

            // does not include control data - only unknown and calibrators (according to includeOnlyTheseTypesInReport)            
            for (int rowIndex = 0; rowIndex < results.Count; rowIndex++)
            {
                // row 0 is the raw data, 1 may be the baseline corrected data
                // the report matrix will show both the raw and baseline corrected along with any other intermidiate results
                var matrix = results[rowIndex];

                // Replicates per group are taken from each matrix, so position lookup uses that
                // matrix's own shape.
                int numReplicates = matrix.NumReplicatesInGroup;

                // Each group index is matched to the sample group at the same index in
                // GetSampleGroups for this plate, so matrix groups must follow that order.
                for (int groupIndex = 0; groupIndex < matrix.NumGroups; groupIndex++)
                {
                    // A matrix holds a group a sample group of the plate, in GetSampleGroups order.
                    var sampleGroup = GetSampleGroups(plateNum).ElementAt(groupIndex);
                    SampleType type = sampleGroup.Item1;
                    if (type.Id == 1)
                    {
                        // this is a control - these are not included in the Result Tables -> do NOT appear in matrix
                        continue;
                    }

                    // The sample ids are those the layout matrix shows.
                    string sampleId = GetSampleId(type.Id, sampleGroup.Item2, plateNum, 5);

                    for (int repIndex = 0; repIndex < matrix.NumReplicatesInGroup; ++repIndex)
                    {
                        // A null cell is skipped, so the well keeps any value an earlier matrix
                        // wrote there.
                        var resultEndpointGroup = results[rowIndex][groupIndex, repIndex];
                        if (resultEndpointGroup == null)
                        {
                            // no blank supplied and no blank correction possible
                            continue;
                        }

                        // Item1 keeps the unrounded mean so GetMatrixColElementByPosition can test
                        // it for NaN.
                        double resultValue = resultEndpointGroup.MeanRFU;
                        // Turns the group, replicate and sample id into a plate position using the
                        // matrix's group count and replicate count.
                        int positionIndex = translateSampleIdToPositionId(sampleId, numReplicates, matrix.NumGroups, repIndex, groupIndex, plateNum);

                        // Each matrix writes to the same position, so a well ends up showing the
                        // last matrix in results that has a value for it. The text is read from
                        // the matrix found by this matrix's title and rounded to 3 significant
                        // figures.
                        dataByPosition[positionIndex] = Tuple.Create(resultValue, AssayRun.NumberFormattingHelpers.SignificantFigures(results[matrix.Title][groupIndex, repIndex].MeanRFU, 3));
                    }
                }
            }

            // This name serves both as the sheet title and as the target sheet of the text and
            // matrix elements below.
            string matrixTitle = GetTargetSheetNameForMatrixSheet(plateNum);

            // do both the layout and the data at the same time!
            Func<int, int, XElement> matrixColLayout = (x, y) => GetMatrixColLayoutElementByPosition(plateNum, x, y);

            // NewMatrix calls both lambdas once per cell with column and row; they close over
            // plateNum and dataByPosition.
            Func<int, int, XElement> matrixColElement = (x, y) => GetMatrixColElementByPosition(dataByPosition, x, y);

            // The title element carries no sheet name, unlike the texts and grids that follow.
            var titleElement = ReportElementHelpers.NewTextElement("Title1", matrixTitle, 1);
            yield return titleElement;

            var textElement = ReportElementHelpers.NewTextElement("Text1", "Results By Layout", 0, matrixTitle);
            yield return textElement;

            // First grid: sample ids with background colours by type, built from the plate layout
            // rather than from the results.
            var matrixElement = ReportElementHelpers.NewMatrix("Matrix1",
                                                                LayoutWidth,
                                                                LayoutHeight,
                                                                matrixTitle,
                                                                matrixColLayout);
            yield return matrixElement;

            var textElement2 = ReportElementHelpers.NewTextElement("Text1", "Results In Wells", 0, matrixTitle);
            yield return textElement2;

            // Second grid: values per well, from dataByPosition.
            var matrixElement2 = ReportElementHelpers.NewMatrix("Matrix2",
                                                                LayoutWidth,
                                                                LayoutHeight,
                                                                matrixTitle,
                                                                matrixColElement);
            yield return matrixElement2;
        }

        /// <summary>
        /// Returns one layout cell. The index is row-major, e.g. with LayoutWidth 12, column 3 and
        /// row 2 give 3 + 2 * 12 = 27.
        /// </summary>
        private XElement GetMatrixColLayoutElementByPosition(int plateNum, int izCol, int izRow)
        {
            int index = izCol + (izRow * LayoutWidth);
            var positions = AssayRun.LayoutDetails.GetPositionsForPlate(LayoutListPlatePositionsForReport, plateNum);
            var position = positions[index];

            // Unused wells give an empty cell with no colour.
            if (position.Type == UNUSED)
            {
                return new XElement("Col", "");
            }

            // Sample ids use the same width argument of 5 as the ids placed in the value grid, so
            // the two grids label wells alike.
            var sampleId = GetSampleId(position.Type, position.Group, plateNum, 5);
            return new XElement("Col",
                                new object[]
                                {
                                    sampleId,
                                    new XAttribute("BackColour", GetSampleTypeColourName(position.Type))
                                });
        }

        /// <summary>
        /// Returns one value cell from dataByPosition, using the same row-major index as the layout
        /// grid.
        /// </summary>
        private XElement GetMatrixColElementByPosition(Tuple<double, string>[] dataByPosition, int izCol, int izRow)
        {
            int index = izCol + (izRow * LayoutWidth);
            var data = dataByPosition[index];
            // A well that no matrix wrote shows "-".
            if (data == null)
            {
                return new XElement("Col", "-");
            }

            bool showTextHighlighted = false;
            // A cell is highlighted only when the number is NaN while the text exists and is not
            // the "-" placeholder.
            if (double.IsNaN(data.Item1) && data.Item2 != null && data.Item2 != "-")
            {
                showTextHighlighted = true;
            }

            // A null attribute argument is ignored by XElement, so unhighlighted cells carry only
            // their text.
            return new XElement("Col",
                                 data.Item2,
                                 (showTextHighlighted) ? new XAttribute("BackColour", "Yellow") : null);
        }

        /// <summary>
        /// Yields the validation table, then the group table, then a highlight key line when at
        /// least one unknown row was highlighted.
        /// </summary>
        private IEnumerable<XElement> CreateTableReportContent(CreateReportForPlateParams createReportForPlateParams)
        {
            // validation table - if specified add the validation table

            var validationTable = CreateValidationTable(createReportForPlateParams.ValidationReportResults, createReportForPlateParams.ValidationResults, createReportForPlateParams.QuantitativeSettings, createReportForPlateParams.PlateNum, createReportForPlateParams.TargetSheetName);
            // CreateValidationTable returns null when no validation is configured or no validation
            // results exist, so the loop is skipped then.
            if (validationTable != null)
            {
                foreach (var element in validationTable)
                {
                    // Null entries from the table builders are dropped here rather than passed on
                    // to the caller.
                    if (element != null)
                    {
                        yield return element;
                    }
                }
            }

            // These counters are filled by HighlightRowCheck through the callback below, and they
            // decide whether the key text appears and what it says.
            int numHighlightedUnknownRows = 0;
            int numHighlightedUnknownRowsOutsideStandardRange = 0;
            int numHighlightedUnknownRowsOutsideCurveRange = 0;

            if (createReportForPlateParams.IncludeGroupTable)
            {
                // The callback runs HighlightRowCheck for each included row the group table asks
                // about and updates the three counters through the closure. Footnote text and
                // height are passed only when a footnote exists, otherwise null and 0.
                IEnumerable<XElement> groupTable = CreateResultsGroupTable(createReportForPlateParams.Results,
                                                                           createReportForPlateParams.PlateNum,
                                                                           GetNumberFormattingForPCV(createReportForPlateParams.QuantitativeSettings),
                                                                           createReportForPlateParams.TargetSheetName,
                                                                           createReportForPlateParams.QuantitativeSettings.GroupTable.TableTitle,
                                                                           createReportForPlateParams.TypesToIncludeInReport,
                                                                           createReportForPlateParams.HasFootnote ? createReportForPlateParams.QuantitativeSettings.GroupTable.Footnote.Value : null,
                                                                           createReportForPlateParams.HasFootnote ? createReportForPlateParams.QuantitativeSettings.GroupTable.Footnote.RowHeight : 0,
                                                                           row => HighlightRowCheck(createReportForPlateParams, row, ref numHighlightedUnknownRows, ref numHighlightedUnknownRowsOutsideStandardRange, ref numHighlightedUnknownRowsOutsideCurveRange),
                                                                           false
                                                                           );

                // Enumerating the group table is what runs the row callbacks, so the counters are
                // only complete after this loop ends.
                foreach (XElement element in groupTable)
                {
                    if (element != null)
                    {
                        yield return element;
                    }
                }
            }

            // The counters are read only after the loop above has drained the group table. The key
            // line appears only when at least one unknown row was highlighted.
            if (numHighlightedUnknownRows > 0)
            {
                yield return ReportElementHelpers.NewTextElementHighlightKey("HighlightText1", "Yellow", GetHighlightedText(numHighlightedUnknownRowsOutsideStandardRange, numHighlightedUnknownRowsOutsideCurveRange), createReportForPlateParams.TargetSheetName);
            }
        }

        /// <summary>
        /// Returns a yellow background attribute for an included row whose unknown sample lies
        /// outside the standards range, the curve range, or both, and null otherwise. Each
        /// highlighted row bumps the counters passed by reference.
        /// </summary>
        private static object[] HighlightRowCheck(CreateReportForPlateParams createReportForPlateParams, int includedRow, ref int numHighlightedUnknownRows, ref int numHighlightedUnknownRowsOutsideStandardRange, ref int numHighlightedUnknownRowsOutsideCurveRange)
        {
            // highlight any rows outside of the standards curve range
            bool rowIsOutsideStandardsCurveRange = createReportForPlateParams.RowsOutsideStandardRange.Contains(includedRow);
            // Both lists hold included-row indices, so includedRow can be looked up directly
            // without conversion.
            bool rowIsOutsideCurveRange = createReportForPlateParams.RowsOutsideCurveRange.Contains(includedRow);
            if (rowIsOutsideStandardsCurveRange || rowIsOutsideCurveRange)
            {
                // we want to highlight only unknowns - standards outside of the range are potentially outliers
                // and they are adding 'noise' to the highlighting

                if (createReportForPlateParams.TypeByIncludedRow[includedRow].Id == UNKNOWN)
                {
                    // A row outside both ranges adds 1 to the total and 1 to each range counter,
                    // so the two range counters can add up to more than the total.
                    numHighlightedUnknownRows++;
                    if (rowIsOutsideStandardsCurveRange) { ++numHighlightedUnknownRowsOutsideStandardRange; }
                    if (rowIsOutsideCurveRange) { ++numHighlightedUnknownRowsOutsideCurveRange; }

                    return new object[] { new XAttribute("BackColour", "Yellow") };
                }
            }

            // Null means the row gets no extra attributes.
            return null;
        }

        /// <summary>
        /// Yields the fit chart, the fit parameters table, the LDL text and then the non-null
        /// elements of the fit data table. A non-empty overrideTargetSheetName redirects all of
        /// them to another sheet.
        /// </summary>
        protected IEnumerable<XElement> CreateChartReportContent(CreateReportForPlateParams createReportForPlateParams, string overrideTargetSheetName = "")
        {
            var targetSheetName = string.IsNullOrEmpty(overrideTargetSheetName) ? createReportForPlateParams.TargetSheetName : overrideTargetSheetName;
            var chartElement = CreateFitChart(createReportForPlateParams.MantaFitResult, createReportForPlateParams.ChartSettings, targetSheetName, createReportForPlateParams.ChartWidthExcelColumns);
            yield return chartElement;

            // create the fit data table
            var fitParametersData = CreateFitParametersTable(createReportForPlateParams.MantaFitResult.mantaFit, targetSheetName);
            yield return fitParametersData;

            // When no LDL is shown, a null element is yielded in its place.
            var ldlElement = (!createReportForPlateParams.ShowLdlResult)
                                    ? null
                                    : ReportElementHelpers.NewTextElement("LDL", createReportForPlateParams.LdlText, 0, targetSheetName);
            yield return ldlElement;

            PlugInSettings.Quantitative quantitativeSettings = createReportForPlateParams.QuantitativeSettings;
            PlugInSettings.QuantitativeCurveDataTable settings = quantitativeSettings.CurveDataTable;

            // A curve source plate other than -1 supplies the fit data table, e.g. a multi-plate
            // curve fitted on plate 0 shown on plate 2.
            int platenumToUse = (createReportForPlateParams.PlateNumCurveSource != -1) ? createReportForPlateParams.PlateNumCurveSource : createReportForPlateParams.PlateNum;

            // Normalisation counts as on whenever a Normalise block exists. Only then can
            // axisNormalised be true and the normalised columns default to shown.
            var calculateNormalisation = quantitativeSettings.Normalise != null;
            var axisNormalised = false;
            if (calculateNormalisation)
            {
                // axisNormalised takes the FitToRawOrBlankCorrected flag, and is false when that
                // flag is unspecified.
                axisNormalised = quantitativeSettings.Fit.FitToRawOrBlankCorrectedSpecified ? quantitativeSettings.Fit.FitToRawOrBlankCorrected : false;
            }
            // With normalisation on, an unspecified include flag defaults to true; with it off,
            // both normalised columns are hidden whatever the settings say.
            var includeNormalisedResult = (calculateNormalisation) ? (quantitativeSettings.CurveDataTable.IncludeNormalisedSpecified ? quantitativeSettings.CurveDataTable.IncludeNormalised : true) : false;
            var includeNomalisedResulltAverage = (calculateNormalisation) ? (quantitativeSettings.CurveDataTable.IncludeNormalisedAverageSpecified ? quantitativeSettings.CurveDataTable.IncludeNormalisedAverage : true) : false;
            var numberFormattingPCV = GetNumberFormattingForPCV(quantitativeSettings);
            // Unspecified options fall back to fixed defaults. Standard error, back-fit values and
            // percent recovery are shown. Raw values, raw average, raw PCV, back-fit average,
            // back-fit PCV and percent recovery average are hidden.
            var fitDateTable = CreateFitDataTable(createReportForPlateParams.Results,
                                                    createReportForPlateParams.MantaFitResult,
                                                    createReportForPlateParams.ConcUnitsXAxis,
                                                    createReportForPlateParams.ConcUnitsBackFit,
                                                    quantitativeSettings.RawText,
                                                    GetFitDataTableCurveInputTitle(quantitativeSettings),
                                                    createReportForPlateParams.BlankCorrectionApplied,
                                                    settings.TableTitle,
                                                    platenumToUse,
                                                    settings.IncludeRawSpecified ? settings.IncludeRaw : false,
                                                    settings.IncludeRawAverageSpecified ? settings.IncludeRawAverage : false,
                                                    settings.IncludeRawPCVSpecified ? settings.IncludeRawPCV : false,
                                                    includeNormalisedResult,
                                                    includeNomalisedResulltAverage,
                                                    axisNormalised,
                                                    settings.IncludeStandardErrorSpecified ? settings.IncludeStandardError : true,
                                                    settings.IncludeBackFitValuesSpecified ? settings.IncludeBackFitValues : true,
                                                    settings.IncludeBackFitAverageSpecified ? settings.IncludeBackFitAverage : false,
                                                    settings.IncludeBackFitPCVSpecified ? settings.IncludeBackFitPCV : false,
                                                    settings.BackFitText,
                                                    settings.IncludePercentRecoverySpecified ? settings.IncludePercentRecovery : true,
                                                    settings.IncludePercentRecoveryAverageSpecified ? settings.IncludePercentRecoveryAverage : false,
                                                    numberFormattingPCV,
                                                    targetSheetName);

            // Null entries from the fit data table are skipped, unlike the LDL element above.
            foreach (XElement element in fitDateTable)
            {
                if (element != null)
                {
                    yield return element;
                }
            }
        }

        /// <summary>
        /// Prefers the Normalise ResultTitle when normalisation is configured and that title is
        /// non-empty; otherwise it falls back to RawText.
        /// </summary>
        private string GetFitDataTableCurveInputTitle(PlugInSettings.Quantitative quantitativeSettings)
        {
            if (quantitativeSettings.Normalise != null)
            {
                if (!String.IsNullOrEmpty(quantitativeSettings.Normalise.ResultTitle))
                {
                    return quantitativeSettings.Normalise.ResultTitle;
                }
            }

            return quantitativeSettings.RawText;
        }

        /// <summary>
        /// An unspecified raw format defaults to 3 significant figures.
        /// </summary>
        protected NumberFormattingOptions GetNumberFormattingForRaw(PlugInSettings.Quantitative quantitativeSettings)
        {
            if (quantitativeSettings.NumericalFormattingRawSpecified)
            {
                return GetNumberFormatting(quantitativeSettings.NumericalFormattingRaw);
            }

            return NumberFormattingOptions.SigFigs(3);
        }
        /// <summary>
        /// An unspecified concentration format defaults to 4 significant figures.
        /// </summary>
        protected NumberFormattingOptions GetNumberFormattingForConc(PlugInSettings.Quantitative quantitativeSettings)
        {
            if (quantitativeSettings.NumericalFormattingConcSpecified)
            {
                return GetNumberFormatting(quantitativeSettings.NumericalFormattingConc);
            }

            return NumberFormattingOptions.SigFigs(4);
        }

        /// <summary>
        /// An unspecified PCV format defaults to 3 significant figures.
        /// </summary>
        protected NumberFormattingOptions GetNumberFormattingForPCV(PlugInSettings.Quantitative quantitativeSettings)
        {
            if (quantitativeSettings.NumericalFormattingPcvSpecified)
            {
                return GetNumberFormatting(quantitativeSettings.NumericalFormattingPcv);
            }

            return NumberFormattingOptions.SigFigs(3);
        }

        /// <summary>
        /// Percent recovery formatting is read from the curve data table settings, not the
        /// top-level settings, and defaults to 4 significant figures.
        /// </summary>
        public static NumberFormattingOptions GetNumberFormattingForCurveDataTablePercentageRecovery(PlugInSettings.Quantitative quantitativeSettings)
        {
            PlugInSettings.QuantitativeCurveDataTable curveDataTableSettings = quantitativeSettings.CurveDataTable;

            // take from the curve data table itself
            if (curveDataTableSettings.NumericalFormattingPercentRecoverySpecified)
            {
                return GetNumberFormatting(curveDataTableSettings.NumericalFormattingPercentRecovery);
            }

            return NumberFormattingOptions.SigFigs(4);
        }

        /// <summary>
        /// Plate numbers are shown 1-based, e.g. plateNum 0 gives "Plate 1". On a single plate the
        /// name depends only on whether a matrix sheet exists.
        /// </summary>
        protected string GetTargetSheetNameForResultsTable(int plateNum, bool includeMatrixSheet)
        {
            if (NumPlates > 1)  // only applicable for multi plate
            {
                return string.Format("Plate {0}", (plateNum + 1));
            }
            else
            {
                return includeMatrixSheet ? "Results Table" : "";
            }
        }

        /// <summary>
        /// For example plate index 0 of a two-plate run gives "Results by Layout - Plate 1"; a
        /// single plate gives "Results by Layout".
        /// </summary>
        protected string GetTargetSheetNameForMatrixSheet(int plateNum)
        {
            var sb = new StringBuilder();
            sb.Append("Results by Layout");

            if (NumPlates > 1)  // only applicable for multi plate
            {
                sb.AppendFormat(" - Plate {0}", plateNum + 1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Calculate the LDL according to the method in the settings - raw, concentration, interpolated or a combination
        /// </summary>
        protected bool CalculateLdl(PlugInSettings.Quantitative quantitativeSettings, bool showLdlResult, Matrix matrixRaw, MantaFitResult mantaFitResult, string concUnitsXAxis, Matrix matrixConc, ref string ldlText, int plateNum)
        {
            // Empty units are shown as "(Conc.)". Raw-based LDLs always use "(Raw)" instead.
            concUnitsXAxis = string.IsNullOrEmpty(concUnitsXAxis) ? "(Conc.)" : concUnitsXAxis;

            // Each method fills ldlText through its own helper. The combined methods compute both
            // parts into separate strings and join them. The result replaces the incoming
            // showLdlResult flag.
            switch (quantitativeSettings.LDL.Method)
            {
                case PlugInSettings.QuantitativeLDLMethod.InterpolatedRaw:
                    showLdlResult = CalculateLdlInterpolated(quantitativeSettings, matrixRaw, mantaFitResult.mantaFit, concUnitsXAxis, matrixConc.NumberFormattingOptions, ref ldlText, plateNum);
                    break;

                case PlugInSettings.QuantitativeLDLMethod.Concentration:
                    showLdlResult = CalculateLdl(quantitativeSettings, matrixConc, concUnitsXAxis, ref ldlText, plateNum);
                    break;

                case PlugInSettings.QuantitativeLDLMethod.Raw:
                    showLdlResult = CalculateLdl(quantitativeSettings, matrixRaw, "(Raw)", ref ldlText, plateNum);
                    break;

                // Raw and concentration LDLs are computed separately so that either can succeed
                // alone.
                case PlugInSettings.QuantitativeLDLMethod.RawAndConcentration:
                    {
                        string rawLdlText = "";
                        string concLdlText = "";
                        bool hasRawLdl = CalculateLdl(quantitativeSettings, matrixRaw, "(Raw)", ref rawLdlText, plateNum);
                        bool hasConcLdl = CalculateLdl(quantitativeSettings, matrixConc, concUnitsXAxis, ref concLdlText, plateNum);
                        showLdlResult = JoinLdlResults(showLdlResult, out ldlText, hasRawLdl, rawLdlText, hasConcLdl, concLdlText);
                    }
                    break;

                // Same pattern as above, but the second part interpolates the raw reference group
                // through the fit.
                case PlugInSettings.QuantitativeLDLMethod.RawAndInterpolated:
                    {
                        string rawLdlText = "";
                        string interpolatedLdlText = "";
                        bool hasRawLdl = CalculateLdl(quantitativeSettings, matrixRaw, "(Raw)", ref rawLdlText, plateNum);
                        bool hasInterpolatedLdl = CalculateLdlInterpolated(quantitativeSettings, matrixRaw, mantaFitResult.mantaFit, concUnitsXAxis, matrixConc.NumberFormattingOptions, ref interpolatedLdlText, plateNum);
                        showLdlResult = JoinLdlResults(showLdlResult, out ldlText, hasRawLdl, rawLdlText, hasInterpolatedLdl, interpolatedLdlText);
                    }
                    break;
            }

            return showLdlResult;
        }

        /// <summary>
        /// Joins two LDL texts with ", " when both exist, e.g. "A" and "B" give "A, B"; either part
        /// alone is used as is. The incoming flag is returned unchanged unless a part exists, in
        /// which case it becomes true; ldlText is empty when neither part exists.
        /// </summary>
        private static bool JoinLdlResults(bool showLdlResult, out string ldlText, bool isRawResult, string text1, bool isConcResult, string text2)
        {
            var sb = new StringBuilder();
            if (isRawResult)
            {
                sb.Append(text1);
                showLdlResult = true;
            }

            if (isConcResult)
            {
                if (isRawResult)
                {
                    sb.Append(", ");
                }
                sb.Append(text2);
                showLdlResult = true;
            }

            ldlText = showLdlResult ? sb.ToString() : "";
            return showLdlResult;
        }

        /// <summary>
        /// Calculate a range based on the specified conditions - output to the appropriate matrix based on where the process is up to.
        /// </summary>
        /// <param name="quantitativeSettings">Plugin settings</param>
        /// <param name="matrixInput">The matrix containing the data to calculate the range from - this should be the raw or baseline corrected data</param>
        /// <param name="concUnits">The units shown with the result.</param>
        /// <param name="ldlText">The resulting LDL text.</param>
        /// <param name="plateNum">The index of the plate to calculate the result for</param>
        /// <returns></returns>
        public bool CalculateLdl(PlugInSettings.Quantitative quantitativeSettings, Matrix matrixInput, string concUnits, ref string ldlText, int plateNum)
        {
            // Uses the LDL settings' sample type, group and SD multiplier to select and measure
            // the reference group in matrixInput.
            return CalculateLdl(matrixInput, quantitativeSettings.LDL.SampleType, quantitativeSettings.LDL.SampleGroup, quantitativeSettings.LDL.SDTimes, concUnits, ref ldlText, plateNum);
        }

        public bool CalculateLdlInterpolated(PlugInSettings.Quantitative quantitativeSettings, Matrix matrixInput, MantaFit mantaFit, string concUnits, NumberFormattingOptions numberFormattingOptions, ref string ldlText, int plateNum)
        {
            // Same as above, but it also needs the fit and the concentration number format, so the
            // interpolated value is formatted like the concentrations.
            return CalculateLdlInterpolated(matrixInput, mantaFit, quantitativeSettings.LDL.SampleType, quantitativeSettings.LDL.SampleGroup, quantitativeSettings.LDL.SDTimes, concUnits, numberFormattingOptions, ref ldlText, plateNum);
        }

        /// <summary>
        /// Determins the application of baseline correction to FI to RFU data from the plugin settings xml configuration file.
        /// If the baseline corrected data will be used in the fit, the blank correction will be used.
        /// If the fit uses the raw values then the back calculated fit value will be baseline corrected.
        /// </summary>
        /// <param name="quantitativeSettings">The configuration settings</param>
        /// <returns>Whether or not the blank correction is to be specified.</returns>
        protected bool IsBlankCorrectionApplicable(PlugInSettings.Quantitative quantitativeSettings, out double backgroundAverage, int plateNum)
        {
            // An explicit NoBlankCorrection of true returns false with a zero background. A
            // specified false, or no setting at all, falls through to the type and group checks.
            if (quantitativeSettings.NoBlankCorrectionSpecified)
            {
                if (quantitativeSettings.NoBlankCorrection)
                {
                    backgroundAverage = 0.0;
                    return false;
                }
            }

            int blankCorrectionType = 3; // default = not second plate, no reagent
            int blankCorrectionGroup = 1;

            // Unspecified type and group keep the defaults set just above.
            if (quantitativeSettings.BlankCorrectionTypeSpecified)
            {
                blankCorrectionType = quantitativeSettings.BlankCorrectionType;
            }
            if (quantitativeSettings.BlankCorrectionGroupSpecified)
            {
                blankCorrectionGroup = quantitativeSettings.BlankCorrectionGroup;
            }

            // The overload decides applicability and provides the background average that
            // ApplyBlankCorrection later subtracts.
            return IsBlankCorrectionApplicable(blankCorrectionType, blankCorrectionGroup, out backgroundAverage, plateNum);
        }

        /// <summary>
        /// Another LDL path: it takes the LDL reference group from matrixInput and passes it, with
        /// the fit and SDTimes, to CalculateLdlInterpolated. It returns false without touching
        /// ldlText when that call fails.
        /// </summary>
        protected bool CalculateLdl(Matrix matrixInput, MantaFit mantaFit, PlugInSettings.Quantitative quantitativeSettings, string concUnits, ref string ldlText, int plateNum)
        {
            var resultEndpointGroup = GetResultForGroup(matrixInput, quantitativeSettings.LDL.SampleType, quantitativeSettings.LDL.SampleGroup, plateNum);

            double ldl;
            if (!CalculateLdlInterpolated(resultEndpointGroup, mantaFit, quantitativeSettings.LDL.SDTimes, out ldl)) return false;

            // The LDL text is formatted using matrixInput and concUnits, so it follows that
            // matrix's settings.
            FormatLdlText(matrixInput, concUnits, out ldlText, ldl);
            return true;
        }

        /// <summary>
        /// Apply the muli-dilution group - if specified
        /// - add a new matrix for the diluted data and one for the back fit data after removal of the replicate conc values that represent the same sample
        /// </summary>
        /// <param name="results"></param>
        /// <param name="nextTargetMatrix"></param>
        /// <param name="concUnitsBackFit"></param>
        /// <param name="matrixConc"></param>
        /// <param name="quantitativeSettings"></param>
        /// <param name="matrixInputForStatOps"></param>
        /// <param name="statOpOutputMatrixIndex"></param>
        protected Matrix ApplyMultiDilutionGroup(ReportResults results, int nextTargetMatrix, string concUnitsBackFit, Matrix matrixConc, PlugInSettings.Quantitative quantitativeSettings, Matrix matrixInputForStatOps, ref int statOpOutputMatrixIndex, int plateNum)
        {
            // Claims the slot at nextTargetMatrix, the first slot after the concentration matrix,
            // for per-dilution concentrations.
            var dilutionConc = results[nextTargetMatrix];

            dilutionConc.NumberFormattingOptions = NumberFormattingOptions.SigFigs(4);

            dilutionConc.Title = ReportElementHelpers.CreateTitleWithOptionalUnits(ConcentrationTextDefault, concUnitsBackFit, true);

            // Fills the per-dilution matrix from the fitted concentrations using the dilution
            // factor at each plate position.
            ApplyDilutionFactorsByPosition(matrixConc, dilutionConc, plateNum);

            // With keep-one-type-only, the per-dilution matrix drops its average, and a second
            // slot holds the rescaled values with only an average column; that second slot feeds
            // the stat ops. Otherwise the per-dilution matrix keeps its average and feeds the stat
            // ops itself.
            if (MultiDilutionKeepOneTypeOnly)
            {
                dilutionConc.IncludeAverage = false;

                var multiDilutionKeepOnlyRescaled = results[nextTargetMatrix + 1];
                multiDilutionKeepOnlyRescaled.NumberFormattingOptions = NumberFormattingOptions.SigFigs(4);

                var titleBuilder = new StringBuilder();
                // title
                bool hasInsertedAnalyte = true;
                // When an analyte is present it becomes the first title line, and the units
                // helper's third argument switches to false.
                if (!String.IsNullOrEmpty(quantitativeSettings.Analyte))
                {
                    titleBuilder.AppendFormat("{0}\n", quantitativeSettings.Analyte);
                    hasInsertedAnalyte = false;
                }
                titleBuilder.Append(ReportElementHelpers.CreateTitleWithOptionalUnits("Conc.", concUnitsBackFit,hasInsertedAnalyte));

                // replicate & mean recalculation!
                multiDilutionKeepOnlyRescaled.Title = titleBuilder.ToString();
                multiDilutionKeepOnlyRescaled.AutoFit = true;
                multiDilutionKeepOnlyRescaled.IncludeAverage = true;
                multiDilutionKeepOnlyRescaled.IncludeReplicates = false;

                RemoveRedundantDilutionTypes(dilutionConc, multiDilutionKeepOnlyRescaled, plateNum);

                matrixInputForStatOps = multiDilutionKeepOnlyRescaled;
                // For example a statOpOutputMatrixIndex of 4 becomes 6 here and 5 in the else
                // branch, matching the one or two extra slots counted by DetermineNumMatrices.
                statOpOutputMatrixIndex += (2);
            }
            else
            {
                dilutionConc.IncludeAverage = true;

                matrixInputForStatOps = dilutionConc;
                statOpOutputMatrixIndex += (1);
            }

            // matrixInputForStatOps is a value parameter, so the replacement reaches the caller
            // only through this return value.
            return matrixInputForStatOps;
        }

        /// <summary>
        /// Returns null when validation is not configured or no validation results were made.
        /// CreateTableReportContent checks for that null.
        /// </summary>
        protected IEnumerable<XElement> CreateValidationTable(ReportResults validationReportResults, ValidationResults validationResults, PlugInSettings.Quantitative quantitativeSettings, int plateNum, string targetSheetName = "")
        {
            if (quantitativeSettings.Validation == null)
            {
                return null;
            }

            return (validationReportResults != null)
                                    ? CreateValidationTable(validationReportResults, validationResults, quantitativeSettings.Validation.TableTitle, DilutionColumnInGroupTable, plateNum, targetSheetName)
                                    : null;
        }
        /// <summary>
        /// Interpretation is the result of a set of checks defined by the Plugin Settings configuration xml file.
        /// </summary>
        /// <param name="quantitativeSettings"></param>
        /// <param name="includeInterpretationDescription"></param>
        /// <param name="results"></param>
        /// <param name="statOpOutputMatrixIndex"></param>
        /// <returns></returns>
        protected int ApplyInterpretation(PlugInSettings.Quantitative quantitativeSettings, bool includeInterpretationDescription, ReportResults results, int statOpOutputMatrixIndex, int plateNum)
        {
            // description1 is passed to PopulateInterpretation together with the two output
            // matrices; description3 exists only when a description column is wanted.
            Matrix description1;
            Matrix description2;
            Matrix description3;

            // A description needs one more slot, so the index moves up by one before the slots are
            // read.
            if (includeInterpretationDescription)
            {
                statOpOutputMatrixIndex++;
                // description1 is always the slot just before the incoming index. With an incoming
                // index of 4 it reads slot 3 in both branches. The result label goes to slot 4,
                // and the description, when present, to slot 5.
                description1 = results[statOpOutputMatrixIndex - 2];
                description2 = results[statOpOutputMatrixIndex - 1];
                description3 = results[statOpOutputMatrixIndex];

                description3.Title = IfStringSpecifiedUseItOtherwise(quantitativeSettings.Interpretation.DescriptionTitle, "Interpretation");
                description3.IncludeReplicates = false;
                // A configured column width wins; otherwise the description column autofits.
                if (quantitativeSettings.Interpretation.DescriptionColWidthSpecified)
                {
                    description3.ColumnWidth = quantitativeSettings.Interpretation.DescriptionColWidth;
                }
                else
                {
                    description3.AutoFit = true;
                }
            }
            else
            {
                description1 = results[statOpOutputMatrixIndex - 1];
                description2 = results[statOpOutputMatrixIndex];
                description3 = null;
            }

            // An empty or missing LabelTitle gives the title "Result".
            description2.Title = IfStringSpecifiedUseItOtherwise(quantitativeSettings.Interpretation.LabelTitle, "Result");
            description2.IncludeReplicates = false;
            description2.AutoFit = true;

            PopulateInterpretation(description1, description2, description3, quantitativeSettings.Interpretation, plateNum);

            // Returns the last slot written, 4 or 5 in the example above, so the caller adds 1 to
            // get the next free slot.
            return statOpOutputMatrixIndex;
        }

        protected string GetConcentrationTextForGroupTable(PlugInSettings.Quantitative quantitativeSettings)
        {
            if (!String.IsNullOrEmpty(quantitativeSettings.GroupTable.ConcentrationText))
            {
                // This also overwrites the member, so later calls and other users of
                // ConcentrationTextForGroupTable see the custom text even when it is cleared in
                // the settings.
                ConcentrationTextForGroupTable = quantitativeSettings.GroupTable.ConcentrationText;
            }
            // Units are added according to whether the text is still the default, so a custom
            // label gets different unit handling from the default one.
            return ReportElementHelpers.CreateTitleWithOptionalUnits(ConcentrationTextForGroupTable, quantitativeSettings.GroupTable.ConcentrationUnits, ConcentrationTextForGroupTable == ConcentrationTextDefault);
        }

        /// <summary>
        /// An unspecified chart width defaults to 8 columns.
        /// </summary>
        protected static int GetChartWidthExcelColumns(PlugInSettings.Quantitative quantitativeSettings)
        {
            return quantitativeSettings.ChartWidthExcelColumnsSpecified ? quantitativeSettings.ChartWidthExcelColumns : 8;
        }

        protected static void SetupConcColumnsToInclude(PlugInSettings.Quantitative quantitativeSettings, bool areAllGroupsSinglet, Matrix matrixConc, bool concentrationsCalculatesForEachReplicate)
        {
            // With per-replicate concentrations, replicate and average columns both follow the
            // group table settings. Otherwise there is one concentration per group, so replicates
            // are never shown.
            if (concentrationsCalculatesForEachReplicate)
            {
                matrixConc.IncludeReplicates = quantitativeSettings.GroupTable.IncludeConcentrationReplicates;
                matrixConc.IncludeAverage = quantitativeSettings.GroupTable.IncludeConcentrationAverage;
            }
            else
            {
                matrixConc.IncludeReplicates = false;
                matrixConc.IncludeAverage = quantitativeSettings.GroupTable.IncludeConcentrationAverage;
            }

            // With singlet groups each average equals its only replicate, so when both columns
            // would show, the average is dropped.
            if (areAllGroupsSinglet == true && matrixConc.IncludeReplicates == true && matrixConc.IncludeAverage == true)
            {
                matrixConc.IncludeAverage = false;
            }
        }

        /// <summary>
        /// Determines the number of matrices that are needed
        /// </summary>
        /// <param name="applyBlankCorrection"></param>
        /// <param name="calculateNormalisation"></param>
        /// <param name="includeInterpretation"></param>
        /// <param name="includeInterpretationDescription"></param>
        /// <param name="includeWarningResult"></param>
        /// <param name="includePcv"></param>
        /// <param name="includeSD"></param>
        /// <param name="includeSEM"></param>
        /// <returns></returns>
        protected int DetermineNumMatrices(bool applyBlankCorrection,
                                                 bool calculateNormalisation,
                                                 bool includeInterpretation,
                                                 bool includeInterpretationDescription,
                                                 bool includeWarningResult,
                                                 bool includePcv,
                                                 bool includeSD,
                                                 bool includeSEM)
        {
            // For example blank correction, normalisation, interpretation without description, and
            // PCV, SD and SEM give 3 + 1 + 1 + 1 + 1 + 1 = 8 slots: raw 0, corrected 1, normalised
            // 2, concentration 3, interpretation result 4, and statistics starting at 5.
            int numMatrices = applyBlankCorrection ? 3 : 2; // raw + conc (+ blank corrected)

            if (calculateNormalisation)
            {
                numMatrices++; // normalised
            }

            if (includeInterpretation)
            {
                numMatrices++; // interpretation result
            }

            if (includeInterpretationDescription)
            {
                numMatrices++; // interpretation notes
            }

            if (includeWarningResult)
            {
                numMatrices++; // warnings
            }

            if (includePcv)
            {
                numMatrices++; // CV
            }

            if (includeSD)
            {
                numMatrices++; // SD
            }

            if (includeSEM)
            {
                numMatrices++; // SE
            }

            // Multi-dilution adds one slot, or two when only one type is kept, matching the slots
            // claimed in ApplyMultiDilutionGroup.
            if (this.UsesMultiDilutionGroup)
            {
                numMatrices++; // conc per dilution 
                if (this.MultiDilutionKeepOneTypeOnly)
                {
                    numMatrices++; // rescaled back calc conc 
                }
            }

            // The count must cover every slot later read by index, because CalculatePreFitData
            // sizes ReportResults with it.
            return numMatrices;
        }

        /// <summary>
        /// Lets the settings rename a reported result label; with no alternatives, or no match, the
        /// label is used as given.
        /// </summary>
        protected override ResultEndpointGroup CreateResultEndpointGroupLabel(string label)
        {
            // The Settings object is cast to the quantitative type; this override assumes that
            // cast yields non-null settings.
            var settings = this.Settings as PlugInSettings.Quantitative;
            if (settings.GroupTable.ConcentrationLabelAlternative == null)
            {
                return new ResultEndpointGroup(label);
            }

            // The first alternative whose ReportedResult equals the label wins, and its value goes
            // through ReplaceWithSpecialCharacters before use.
            var replacement = settings.GroupTable.ConcentrationLabelAlternative.FirstOrDefault(x => x.ReportedResult == label);
            if (replacement == null)
            {
                return new ResultEndpointGroup(label);
            }

            return new ResultEndpointGroup(ReplaceWithSpecialCharacters(replacement.Value));
        }

        protected static void GetIncludeStatOps(PlugInSettings.Quantitative quantitativeSettings, bool areAllGroupsSinglet, out bool includePcv, out bool includeSD, out bool includeSEM)
        {
            // Singlet groups have no spread, so all three statistics are off whatever the settings
            // say.
            if (areAllGroupsSinglet)
            {
                includeSEM = includeSD = includePcv = false;
            }
            else
            {
                PlugInSettings.QuantitativeGroupTableStatisticOperations statisticOperations = quantitativeSettings.GroupTable.StatisticOperations;
                // Each statistic defaults to on when its setting is absent.
                includePcv = statisticOperations.CalculateSamplePercentageCVSpecified ? statisticOperations.CalculateSamplePercentageCV : true;
                includeSD = statisticOperations.CalculateSampleStandardDeviationSpecified ? statisticOperations.CalculateSampleStandardDeviation : true;
                includeSEM = statisticOperations.CalculateSampleStandardErrorSpecified ? statisticOperations.CalculateSampleStandardError : true;
            }
        }
        /// <summary>
        /// Warnings need both a Warnings block and unknown-sample warnings enabled; the result must
        /// match between pre-fit counting and post-fit use.
        /// </summary>
        protected bool GetIncludeWarningResult(PlugInSettings.Quantitative quantitativeSettings)
        {
            // If no sample types qualify as unknown (0) no warnings are possible
            return (quantitativeSettings.GroupTable.Warnings != null && IncludeUnknownSampleWarnings);
        }

        /// <summary>
        /// A description is included only when interpretation exists and IncludeDescription is
        /// present and true.
        /// </summary>
        protected static void GetIncludeInterpretationResultDescription(PlugInSettings.Quantitative quantitativeSettings, out bool includeInterpretationResult, out bool includeInterpretationDescription)
        {
            includeInterpretationResult = (quantitativeSettings.Interpretation != null);
            includeInterpretationDescription = false;
            if (includeInterpretationResult)
            {
                if (quantitativeSettings.Interpretation.IncludeDescriptionSpecified)
                {
                    includeInterpretationDescription = quantitativeSettings.Interpretation.IncludeDescription;
                }
            }
        }

        /// <summary>
        /// Obtain a query to only include the requested types - trim off groups to obtain only the correct nodes of the ParamTable
        /// </summary>
        /// <returns></returns>
        protected static List<int> GetTypesToIncludeInReport(PlugInSettings.Quantitative quantitativeSettings)
        {
            // Null means no type filter was configured; callers pass this null on to the helpers
            // that build included rows.
            List<int> typesInReport = null;
            if (quantitativeSettings.GroupTable.IncludeTypes != null)
            {
                // The CSV is parsed to integers, e.g. "0,2" gives [0, 2].
                typesInReport = AssayPlugIns.Utility.StringHelpers.SplitCsvAsInt(quantitativeSettings.GroupTable.IncludeTypes).ToList();
            }
            return typesInReport;
        }

        /// <summary>
        /// Perform the preperation steps for the calculation - just before the fit - this separation
        /// was required to apply the blank correction when CreateXML is called to create the individual plate results
        /// </summary>
        /// <returns></returns>
        protected bool CalculatePreFitData(PlugInSettings.Quantitative quantitativeSettings,
                                                 int plateNum,
                                                 out CreateReportForPlateParams createReportForPlateParams,
                                                 out IEnumerable<XElement> xElements,
                                        out bool areAllGroupsSinglet,
                                        out ReportResults results,
                                        out int transNumConcentrations,
                                        out int transNumDilutionFactors,
                                        out Matrix matrixRaw,
                                        out ReportResults validationReportResults,
                                        out ValidationResults validationResults,
                                        out int nextTargetMatrix,
                                        out Matrix matrixNormalised,
                                        out Matrix matrixConcInput,
                                        out bool blankCorrectionApplied)
        {
            // These outs are set first so that every early return, including the
            // all-standards-flagged case, leaves them defined.
            xElements = null;
            createReportForPlateParams = null;
            matrixConcInput = null;
            nextTargetMatrix = 0;
            validationResults = null;
            validationReportResults = null;
            matrixRaw = null;

            bool calculateNormalisation = GetCalculateNormalisation(quantitativeSettings);
            // Singlet state sizes ReportResults, fixes the orientation and decides which
            // statistics are counted.
            areAllGroupsSinglet = AreAllGroupsSinglet(plateNum); // applying features to ALL plates - loop for those applicable - e.g. conc / dil from 1st sheet
            double backgroundAverage;
            // The background average found here is later subtracted by ApplyBlankCorrection when
            // the correction applies.
            bool applyBlankCorrection = IsBlankCorrectionApplicable(quantitativeSettings, out backgroundAverage, plateNum); // baseline correct when calculating the normalised data
            blankCorrectionApplied = applyBlankCorrection;

            // These flags must match those CalculatePostFitData computes, because the slot count
            // made here has to equal the slots used there.
            GetIncludeInterpretationResultDescription(quantitativeSettings, out bool includeInterpretation, out bool includeInterpretationDescription);
            bool includeWarningResult = GetIncludeWarningResult(quantitativeSettings);
            GetIncludeStatOps(quantitativeSettings, areAllGroupsSinglet, out bool includePcv, out bool includeSD, out bool includeSEM);

            // get count for number of matrices and use this to size the ReportResults!
            int numberOfMatrices = DetermineNumMatrices(applyBlankCorrection,
                                                        calculateNormalisation,
                                                        includeInterpretation,
                                                        includeInterpretationDescription,
                                                        includeWarningResult,
                                                        includePcv,
                                                        includeSD,
                                                        includeSEM);
            // Orientation calculation - defaults to AlongMajor
            // - based on the concentration labels for ease of specification
            // - but was then changed to down the TableReplicateOrientation because there were layouts where each dilution sample (or sample
            // group) was not the same in each wel (e.g. dil1 - row 1, dil2 - row, dil3 row3)
            ReportResults.Orientation concentrationOrienatation = (ReportResults.Orientation)Enum.Parse(typeof(ReportResults.Orientation), quantitativeSettings.TableReplicateOrientation.ToString());
            // Enum.Parse maps by member name, so both orientation enums need matching names or it
            // throws. Singlet groups then force AlongMajor whatever the setting.
            if (areAllGroupsSinglet) { concentrationOrienatation = ReportResults.Orientation.AlongMajor; }

            // Sized with the slot count, so every later index into results must stay below
            // numberOfMatrices.
            results = new ReportResults(numberOfMatrices, areAllGroupsSinglet, LayoutWidth, LayoutHeight)
            {
                // Set the orientation of the ReportResults
                ReplicateOrienatation = concentrationOrienatation
            };

            // Setup the concentration values for the transformation steps we do not want to add them to the ReportResults as they do not need to be retured 
            //we need to know the transform numbers BEFORE we add the resut matrices (used to to match up the mean StdConcs values for the dilution results)
            transNumConcentrations = this.GetConcentrationValuesTransformNum();  // find and link the correct ParamTables node - 'Standards' / 'StandardConcs'
            // A missing concentration transform makes the fit impossible, so this throws instead
            // of returning false.
            if (transNumConcentrations == -1) { throw new InvalidProgramException("There is no ParamTable with DataType='StandardConcs'"); }

            // For dilution analysis - set the Tranform and transformation values
            transNumDilutionFactors = PrepareDilutionAnalysis(results);

            // if there are standards - check they are not flagged for this plate - if they are attempt would lead to crashing in PopulateOutputMatrixWithMantaFit
            if (AreAnyStandarGroups(plateNum))
            {
                // All standards flagged leaves nothing to fit; matrixNormalised is set here
                // because it is the only out not assigned earlier.
                if (TestIfAllStandardsFlagged(plateNum))
                {
                    matrixNormalised = null;
                    return false;
                }
            }

            // the ReportResults contains the results passed onto the summary statistics
            // - normally we have the 'Raw' matrix and a sibling matrix with each GroupResult representing the mean endpoint result over the replilcates
            // - Raw = RFU->Raw
            // - Blank Corrected = RFU -> Raw -> BaselineCorrected
            // - GroupTable = RFU -> Raw (-> BaselineCorrected) -> GroupTable - typically averges and sumary stats

            results.HeaderRowHeight = 30;

            // The first one when there are no groups will be the 'Raw' data - use the Text attribute to set a Title
            matrixRaw = results[0];
            // Slot 0 is always the raw matrix, whichever optional steps follow.
            matrixRaw.NumberFormattingOptions = GetNumberFormattingForRaw(quantitativeSettings);
            matrixRaw.Title = ReportElementHelpers.GetTextForRaw(quantitativeSettings.RawText);

            // note: these also appear in the curve data table but when includeAverages Excluded the table fails
            // - we leaev this in table as it is possible that someone wants the group averages for use in the standard
            // curve creation XLS. 
            matrixRaw.IncludeAverage = quantitativeSettings.GroupTable.IncludeRawAverageSpecified ? quantitativeSettings.GroupTable.IncludeRawAverage : false;
            // The raw average and raw PCV columns both default to hidden.
            matrixRaw.IncludePCV = quantitativeSettings.GroupTable.IncludeRawPCVSpecified ? quantitativeSettings.GroupTable.IncludeRawPCV : false;

            // default settings
            matrixRaw.AutoFit = true;

            // Raw data must be in place before blank correction and normalisation, which read from
            // this matrix.
            PopulateRawDataEndpointMatrix(matrixRaw, plateNum);

            // populate optional user specified validation flags - must be global
            // we have to store them loacally to use them for setting the out
            // highlight attributes for the overall tables - each table uses different keys
            validationReportResults = null;
            validationResults = null;

            // Validation uses its own three-matrix ReportResults with the same orientation, so it
            // never takes slots from the main count.
            if (quantitativeSettings.Validation != null)
            {
                // Need to have 3 calculated for the Sample: RFU -> Raw -> Expected Conc
                // - the RFU value is also used for the highlighting of unknowns below the LLOQ
                validationReportResults = new ReportResults(3, areAllGroupsSinglet, LayoutWidth, LayoutHeight)
                {
                    // Set the orientation of the ReportResults
                    ReplicateOrienatation = concentrationOrienatation
                };

                validationResults = PopulateValidationResults(quantitativeSettings.Validation, validationReportResults, quantitativeSettings.RawText, plateNum);

                // Advice is added only when at least one validation failed.
                if (validationResults.NumFailedValidations > 0)
                {
                    AddAdviceForFailedValidation(quantitativeSettings, validationResults);
                }
            }

            Matrix matrixRFUAsBaselineCorrectedIfApplicable;
            // With correction, slot 1 holds the corrected data and the next free slot is 2;
            // without it, the raw matrix stands in and the next free slot is 1.
            if (applyBlankCorrection)
            {
                var matrixRFUBaselineCorrected = results[1];
                matrixRFUAsBaselineCorrectedIfApplicable = ApplyBlankCorrection(matrixRFUBaselineCorrected, backgroundAverage, plateNum);
                nextTargetMatrix = 2; // 0 == raw  & 1 == baseline corrected
            }
            else
            {
                matrixRFUAsBaselineCorrectedIfApplicable = matrixRaw;
                nextTargetMatrix = 1;  // 0 == raw & 1 == normalised
            }

            // always do the normalisation calculation on the RFU (or RFU to Raw values - referred to as baseline corrected)
            // The Normalized data matrix - remains a constant for the ProcessPreCurveFit and ProcessDataFromSourcePlateAndCreateLayout methods
            // so to create the XML and handle the multi plate sheets its stored as a local member
            if (calculateNormalisation)
            {
                // The normalised matrix takes the next free slot, i.e. 2 after blank correction or
                // 1 without it.
                matrixNormalised = results[nextTargetMatrix];

                // For Raw Matrix
                matrixNormalised = ApplyNormalisation(quantitativeSettings.Normalise, matrixRFUAsBaselineCorrectedIfApplicable, matrixNormalised, out bool invalidNormalisationReference, plateNum);

                // Was the fit to be to the raw data or to the normalised data
                if (quantitativeSettings.Fit.FitToRawOrBlankCorrectedSpecified && quantitativeSettings.Fit.FitToRawOrBlankCorrected)
                {
                    // Fitting to raw means the fit reads the raw or corrected matrix, even though
                    // the normalised matrix is still built for the report.
                    matrixConcInput = matrixRFUAsBaselineCorrectedIfApplicable;
                }
                else
                {
                    matrixConcInput = matrixNormalised;
                }

                // The invalid-reference check comes after matrixConcInput is chosen, so that out
                // is set even on this false return.
                if (invalidNormalisationReference)
                {
                    xElements = null;
                    createReportForPlateParams = null;
                    return false;
                }

                // Moves past the normalised slot, so in the example with blank correction the
                // concentration slot becomes 3.
                nextTargetMatrix = nextTargetMatrix + 1;
            }
            else
            {
                // Without normalisation the fit reads the raw or corrected matrix and no slot is
                // used.
                matrixConcInput = matrixRFUAsBaselineCorrectedIfApplicable;
                matrixNormalised = null;
            }
            return true;
        }

        /// <summary>
        /// Normalisation is on whenever a Normalise block exists; no separate enable flag is read.
        /// </summary>
        protected static bool GetCalculateNormalisation(PlugInSettings.Quantitative quantitativeSettings)
        {
            return quantitativeSettings.Normalise != null;
        }

        /// <summary>
        /// Post fit calculations and output generation
        /// - applies to the source and each plate (if a multi plate 'page')
        /// </summary>
        protected CreateReportForPlateParams CalculatePostFitData(PlugInSettings.Quantitative quantitativeSettings, int plateNum, int nextTargetMatrix, Matrix matrixInputForStatOps, ReportResults results, Matrix matrixConc, Matrix matrixRaw, MantaFitResult mantaFitResultForPlate, FitChartSettings chartSettings, ReportResults validationReportResults, ValidationResults validationResults, List<int> rowsOutsideStandardRange, List<int> rowsOutsideCurveRange, bool blankCorrectionApplied, string targetSheetName)
        {
            // ################################ Post fit operations ######################################
            // need to add - for each concentration type - the numbers required - mean concentration and the stat ops 

            nextTargetMatrix++;
            // For example with the concentration matrix at slot 3, the outputs start at 4.
            int statOpOutputMatrixIndex = nextTargetMatrix;

            // The X-axis units feed the LDL text and the fit data table; the group table units are
            // used for back-fitted values and dilution titles.
            string concUnitsXAxis = PluginSettingsHelpers.GetAxis(quantitativeSettings, PlugInSettings.AxesAxisID.X).Units;
            string concUnitsBackFit = quantitativeSettings.GroupTable.ConcentrationUnits;

            // Multi dilution based ops, operate on the matrcisConc only - so comes before the GetMatrixInputForStatOps
            // - this is important because the standard ops (SD, CV, SEM) require a single replicate
            if (UsesMultiDilutionGroup)
            {
                // Dilution outputs come first because they may replace the stat-ops input and push
                // statOpOutputMatrixIndex forward by one or two.
                matrixInputForStatOps = ApplyMultiDilutionGroup(results, nextTargetMatrix, concUnitsBackFit, matrixConc, quantitativeSettings, matrixInputForStatOps, ref statOpOutputMatrixIndex, plateNum);
            }

            bool includeInterpretationDescription;
            bool includeInterpretationResult;

            GetIncludeInterpretationResultDescription(quantitativeSettings, out includeInterpretationResult, out includeInterpretationDescription);

            if (includeInterpretationResult)
            {
                // Interpretation takes one or two slots. It returns the last slot it used; the
                // warnings and the stat ops take the slots after it.
                statOpOutputMatrixIndex = ApplyInterpretation(quantitativeSettings, includeInterpretationDescription, results, statOpOutputMatrixIndex, plateNum) + 1;
            }

            bool includeWarningResult = GetIncludeWarningResult(quantitativeSettings);
            bool includePcv;
            bool includeSD;
            bool includeSEM;

            // Recomputed rather than passed in; it must equal the pre-fit value, or the statistics
            // would use slots that were not counted.
            var areAllGroupsSinglet = AreAllGroupsSinglet(plateNum);

            GetIncludeStatOps(quantitativeSettings, areAllGroupsSinglet, out includePcv, out includeSD, out includeSEM);

            Matrix warnings;
            // The warnings slot is written only when it was counted, and the index then moves past
            // it.
            if (includeWarningResult)
            {
                // The warnings matrix takes the next slot after the interpretation (or dilution)
                // outputs.
                // The warnings slot is reserved in the count.
                warnings = results[statOpOutputMatrixIndex];

                ApplyWarningResult(quantitativeSettings,results, warnings, plateNum);
                statOpOutputMatrixIndex++;
            }

            bool useLogTransform = quantitativeSettings.GroupTable.IncludeRawPCVSpecified ? quantitativeSettings.GroupTable.IncludeRawPCV : false;
            // Statistics use the slots from statOpOutputMatrixIndex onward, e.g. 5, 6 and 7 for
            // PCV, SD and SEM in the eight-slot example.
            PopulateMatricesWithStatOperations(useLogTransform, includePcv, includeSD, includeSEM, results, matrixInputForStatOps, statOpOutputMatrixIndex, plateNum);

            // Concentration ops need additional work per plate because they may apply to diluted results and need re-scaling by the dilution factor.
            SampleType[] typeByMatrixRow = GetSampleGroups(plateNum).Select(groupInfo => groupInfo.Item1).ToArray();
            // The first array covers every group on the plate; the second covers only the report
            // types, in the same order, so the two differ when a type filter is set.
            SampleType[] typeByIncludedRow = GetSampleGroups(plateNum, GetTypesToIncludeInReport(quantitativeSettings)).Select(groupInfo => groupInfo.Item1).ToArray();


            // If the data here is multi plate - all the global data is in place and we can use the 'PreFit' concept to do the processing
            // dilution re-scaling and re-aggregation operations need to occur according to the sample layouts of each plate
            bool hasGroupTable = !IsTypeOnlyTypeUsed(2, plateNum); // there are no group tables for type only data

            // Fetched again for the report params; null means no type filter.
            List<int> typesToIncludeInReport = GetTypesToIncludeInReport(quantitativeSettings);

            // The footnote flag lets CreateTableReportContent pass footnote text and height only
            // when a footnote exists.
            bool hasFootNote = (quantitativeSettings.GroupTable.Footnote != null);

            // The LDL is computed only when an LDL block exists, and CalculateLdl may then turn
            // the flag off.
            bool showLdlResult = quantitativeSettings.LDL != null;
            string ldlText = "";
            if (showLdlResult)
            {
                showLdlResult = CalculateLdl(quantitativeSettings, showLdlResult, matrixRaw, mantaFitResultForPlate, concUnitsXAxis, matrixConc, ref ldlText, plateNum);
            }

            // All values the report builders need are captured here; PlateNumCurveSource stays -1
            // until a caller sets it.
            return new CreateReportForPlateParams(mantaFitResultForPlate,
                                                  chartSettings,
                                                  GetChartWidthExcelColumns(quantitativeSettings),
                                                  showLdlResult,
                                                  ldlText,
                                                  results,
                                                  concUnitsXAxis,
                                                  concUnitsBackFit,
                                                  quantitativeSettings,
                                                  validationReportResults,
                                                  validationResults,
                                                  hasGroupTable,
                                                  typesToIncludeInReport,
                                                  hasFootNote,
                                                  rowsOutsideStandardRange,
                                                  rowsOutsideCurveRange,
                                                  typeByMatrixRow,
                                                  typeByIncludedRow,
                                                  blankCorrectionApplied,
                                                  plateNum,
                                                  IncludeMatrixSheet(quantitativeSettings),
                                                  targetSheetName);
        }

        /// <summary>
        /// Build a target chrt for an analysis control
        /// Note: need the axes labels and the title BEFORE this is called
        /// </summary>
        /// <param name="mantaFitResult"></param>
        /// <param name="chartSettings"></param>
        protected void BuildFitChartAnalysisControl(MantaFitResult mantaFitResult, FitChartSettings chartSettings, int layoutWidth, int plateNum)
        {
            // Index 0 is used for the file path whatever the plate.
            string fileName = GetAnalysisControlFilePath(0); // filenames don't need IDs

            // Points other than the standards are passed as an extra chart series.
            var nonStandardPoints = BuildNonStandardPointsSeriesForAnalysisControl(mantaFitResult, chartSettings);

            // The document root holds the fit chart, with no sheet name and a width of 8 columns,
            // followed by the flag information for this plate.
            var xmlDoc = new XDocument
                                (new XElement[]{
                                    new XElement("AnalysisControl",
                                        CreateFitChart(mantaFitResult, chartSettings, "", 8, nonStandardPoints,true),
                                        CreateFlagInfo(mantaFitResult,layoutWidth, plateNum))
                                    }
                                );

            // The flag is set only after the write call returns, so an exception from the write
            // leaves it false.
            WriteXmlToFile(fileName, xmlDoc);
            AnalysisControlChartProduced = true;
        }

        /// <summary>
        /// The id is ignored; the answer is whether any control chart was written by this instance.
        /// </summary>
        public override bool WasAnalysisControlProduced(int id)
        {
            return AnalysisControlChartProduced;
        }

        /// <summary>
        /// Populate the output using the settings to control what happens to new sheets / only the first sheet etc.
        /// </summary>
        /// <param name="quantitativeSettings"></param>
        /// <param name="inputMatrix"></param>
        /// <param name="outputMatrix"></param>
        /// <param name="mantaFit"></param>
        protected void PopulateOutputMatrixWithMantaFit(PlugInSettings.Quantitative quantitativeSettings, Matrix inputMatrix, Matrix outputMatrix, MantaFit mantaFit, int plateNumOutput)
        {
            // should the final output only be performed in the zeroth plates
            int dilutionFactorTransformNum = GetDilutionFactorTransformNum();
            // The conversion factor defaults to 1.0 when not specified in the group table.
            var conversionFactor = GetResultConversionFactor(quantitativeSettings);

            // The per-replicate setting decides whether the output is filled per replicate or per
            // group.
            PopulateOutputMatrixWithMantaFit(quantitativeSettings.Fit.CalculateConcentrationForEachReplicate, inputMatrix, outputMatrix, dilutionFactorTransformNum, conversionFactor, mantaFit, plateNumOutput);
        }

        /// <summary>
        /// Multi-plate form: fits across several plates and input matrices at once, with the same
        /// fit settings and percent recovery format as the single-plate form.
        /// </summary>
        protected bool MantaFit(PlugInSettings.Quantitative quantitativeSettings, int layoutWidth, List<int> plateNums, int standardType, List<Matrix> matricesInput, Matrix matrixConc, bool skipOutputGeneartion, out MantaFitResult mantaFitResult)
        {
            var fitSettings = GetFitSettings(quantitativeSettings);
            var numberFormattingPercentageRecovery = GetNumberFormattingForCurveDataTablePercentageRecovery(quantitativeSettings);
            return MantaFit(matricesInput, matrixConc, standardType, layoutWidth, fitSettings, skipOutputGeneartion, out mantaFitResult, plateNums, numberFormattingPercentageRecovery);
        }

        /// <summary>
        /// Single-plate form used by Calculate. matrixConcInput is passed in both input positions
        /// of the inner call.
        /// </summary>
        protected bool MantaFit(PlugInSettings.Quantitative quantitativeSettings, int layoutWidth, int plateNum, int standardType, Matrix matrixNormalised, Matrix matrixConcInput, Matrix matrixConc, bool skipOutputGeneartion, out MantaFitResult mantaFitResult)
        {
            var fitSettings = GetFitSettings(quantitativeSettings);
            var numberFormattingPercentageRecovery = GetNumberFormattingForCurveDataTablePercentageRecovery(quantitativeSettings);

            return MantaFit(matrixConcInput, matrixConcInput, matrixConc, standardType, layoutWidth, fitSettings, out mantaFitResult, plateNum, numberFormattingPercentageRecovery, skipOutputGeneartion);
        }

        /// <summary>
        /// Gathers every fit option into one QuantitativeFitSettings, including the two transform
        /// numbers that link the fit to standard concentrations and dilution factors.
        /// </summary>
        private QuantitativeFitSettings GetFitSettings(PlugInSettings.Quantitative quantitativeSettings)
        {

            GetFitWeightMethods(quantitativeSettings, out string fitMethodToDisplay, out string weightMethodToDisplay);

            // Get the transform numbers
            int transNum1 = GetConcentrationValuesTransformNum();
            int transNum2 = GetDilutionFactorTransformNum();

            bool rejectYValuesOutsideCalibrators = GetRejectYValuesOutsideCalibrators(quantitativeSettings);

            double conversionFactor = GetResultConversionFactor(quantitativeSettings);

            PlugInSettings.AxesAxis axis = PluginSettingsHelpers.GetAxis(quantitativeSettings, PlugInSettings.AxesAxisID.X);
            // Only the X axis type is passed on as a log-scale flag here.
            bool axisLogScaled = axis.Type == PlugInSettings.AxesAxisType.Log;

            GetLogData(quantitativeSettings, out bool logData, out bool logDataY);

            // The per-replicate setting is also passed as
            // replicateConcentrationsLinkToTheirGroups, so it affects the fit as well as the
            // matrix layout.
            var fitToAverage = GetFitToAverage(quantitativeSettings);

            bool replicateConcentrationsLinkToTheirGroups = quantitativeSettings.Fit.CalculateConcentrationForEachReplicate;

            MantaFit.ParameterOptimisationInitialEstimateMethod estimateMethod = GetEstimateMethod(quantitativeSettings);

            bool extrapolationEnabled = GetExtrapolationEnabled(quantitativeSettings);

            double logSmoothness = GetLogSmoothness(quantitativeSettings);

            return new QuantitativeFitSettings(fitMethodToDisplay,
                                               weightMethodToDisplay,
                                               transNum1,
                                               transNum2,
                                               rejectYValuesOutsideCalibrators,
                                               conversionFactor,
                                               axisLogScaled,
                                               logData,
                                               logDataY,
                                               fitToAverage,
                                               replicateConcentrationsLinkToTheirGroups,
                                               estimateMethod,
                                               extrapolationEnabled,
                                               logSmoothness);
        }

        /// <summary>
        /// Method1 is chosen only when ParameterEstimates is specified and equals Method1; every
        /// other case uses Default.
        /// </summary>
        protected static MantaFit.ParameterOptimisationInitialEstimateMethod GetEstimateMethod(PlugInSettings.Quantitative quantitativeSettings)
        {
            MantaFit.ParameterOptimisationInitialEstimateMethod estimateMethod = AssayPlugIns.Analysis.MantaFit.ParameterOptimisationInitialEstimateMethod.Default;
            if (quantitativeSettings.Fit.ParameterEstimatesSpecified)
            {
                if (quantitativeSettings.Fit.ParameterEstimates == PlugInSettings.QuantitativeFitParameterEstimates.Method1)
                {
                    estimateMethod = AssayPlugIns.Analysis.MantaFit.ParameterOptimisationInitialEstimateMethod.Method1;
                }
            }

            return estimateMethod;
        }

        protected static bool GetFitToAverage(PlugInSettings.Quantitative quantitativeSettings)
        {
            // fit settings to average is always true for cubic spline!
            return (quantitativeSettings.Fit.Method == PlugInSettings.FitMethod.CubicSpline) ? true : quantitativeSettings.Fit.FitToAverage;
        }

        /// <summary>
        /// Both log flags default to false when unspecified.
        /// </summary>
        protected static void GetLogData(PlugInSettings.Quantitative quantitativeSettings, out bool logDataX, out bool logDataY)
        {
            logDataX = quantitativeSettings.Fit.LogDataXSpecified ? quantitativeSettings.Fit.LogDataX : false;
            logDataY = quantitativeSettings.Fit.LogDataYSpecified ? quantitativeSettings.Fit.LogDataY : false;
        }
        /// <summary>
        /// Rejection of Y values outside the calibrators defaults to off.
        /// </summary>
        protected static bool GetRejectYValuesOutsideCalibrators(PlugInSettings.Quantitative quantitativeSettings)
        {
            return quantitativeSettings.Fit.RejectYValuesOutsideCalibratorsSpecified ? quantitativeSettings.Fit.RejectYValuesOutsideCalibrators : false;
        }

        /// <summary>
        /// An unspecified conversion factor gives 1.0, which leaves values unchanged if the factor
        /// is applied as a multiplier.
        /// </summary>
        protected static double GetResultConversionFactor(PlugInSettings.Quantitative quantitativeSettings)
        {
            return quantitativeSettings.GroupTable.ConcentrationConversionFactorSpecified ? quantitativeSettings.GroupTable.ConcentrationConversionFactor : 1.0d;
        }

        /// <summary>
        /// The weighting text is empty when unspecified, which CreateChartSettings relies on to
        /// leave out the weighting suffix.
        /// </summary>
        protected static void GetFitWeightMethods(PlugInSettings.Quantitative quantitativeSettings, out string fitMethod, out string weightMethod)
        {
            fitMethod = PluginSettingsHelpers.ToDisplayString(quantitativeSettings.Fit.Method);

            if (quantitativeSettings.Fit.WeightingSpecified)
            {
                weightMethod = PluginSettingsHelpers.ToDisplayString(quantitativeSettings.Fit.Weighting);
            }
            else
            {
                weightMethod = "";
            }
        }

        /// <summary>
        /// Extrapolation defaults to enabled when unspecified.
        /// </summary>
        private bool GetExtrapolationEnabled(PlugInSettings.Quantitative quantitativeSettings)
        {
            if (quantitativeSettings.Fit.ExtrapolationEnabledSpecified)
            {
                return quantitativeSettings.Fit.ExtrapolationEnabled;
            }
            return true; // It's more important that it returns values than not
        }

        /// <summary>
        /// An unspecified smoothness gives 0.0.
        /// </summary>
        private double GetLogSmoothness(PlugInSettings.Quantitative quantitativeSettings)
        {
            if (quantitativeSettings.Fit.LogSmoothnessSpecified)
            {
                return quantitativeSettings.Fit.LogSmoothness;
            }

            return 0.0;
        }
    }
}
