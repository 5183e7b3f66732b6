/*
 * Computes quantitative concentrations across several plates, where each plate's layout names
 * which plate's calibrators to fit a curve from, or a pool of every plate's calibrators of one
 * type. Calculate first precalculates every plate and brings the multi-plate layout up to one
 * entry per plate. It then collects the distinct (source plate, calibrator type) pairs and fits
 * one curve per pair. Each plate then looks up its pair's fit to fill its concentration matrix,
 * chart points and post-fit report data. Those parameters feed a shared curves sheet followed by
 * one sheet per plate, and not-enough-data errors become error advice with a null result.
 */
using AssayPlugIns.Analysis;
using AssayRun;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using PlugInSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using AssayRunDetailsAssayUserDataLayout = NormeRex.Data.Xml.AssayRunDetailsAssayUserDataLayout;
using AssayRunDetailsAssayUserDataLayoutType = NormeRex.Data.Xml.AssayRunDetailsAssayUserDataLayoutType;
using UserLayoutTypeLayoutPositions = NormeRex.Data.Xml.UserLayoutTypeLayoutPositions;


namespace AssayPlugIns
{
    /// <summary>
    /// Holds one curve fit outcome keyed by calibrator type and source plate;
    /// plateNumWithStandardOn is the zero-based plate holding the calibrators, or -1 when the
    /// calibrators of every plate using the pooled curve for that type were fitted together.
    /// </summary>
    class MultiFitResult
    {
        internal readonly int standardType;
        internal readonly int plateNumWithStandardOn;
        internal readonly bool fitSuccess;
        internal readonly MantaFitResult mantaFitResult;

        public MultiFitResult(int standardType, int plateNumWithStandardOn, bool fitSuccess, MantaFitResult mantaFitResult)
        {
            this.standardType = standardType;
            this.plateNumWithStandardOn = plateNumWithStandardOn;
            this.fitSuccess = fitSuccess;
            this.mantaFitResult = mantaFitResult;
        }
    }

    class QuantitativeMulti : QuantitativeBase
    {
        /// <summary>
        /// Runs in three passes over the plates: fit each distinct curve, fill each plate's
        /// concentrations from its chosen fit, then build per-plate report parameters. Each pass
        /// depends on the list built by the one before it.
        /// </summary>
        protected override XDocument Calculate()
        {
            PlugInSettings.Quantitative quantitativeSettings = Settings as PlugInSettings.Quantitative;
            bool includeMatrixSheet = IncludeMatrixSheet(quantitativeSettings);

            List<PreCalcResults> preCalcAllPlates = PreCalcResultsForEachPlate(quantitativeSettings);

            // All returns true for an empty list as well, so having zero plates also ends the
            // plugin with null, just as plates whose precalc reported nothing do.
            bool allPlatesUsingSameFitter = preCalcAllPlates.All(x => x.AnyReport == false /*The precalc calculates the fit but doesn't produce the fit data on containers that aren't using standards*/);
            if (allPlatesUsingSameFitter)
                return null;      //Only do this plugin if the containers don't have standards on them - there are currently challenges with the matrix structures being different sizes.


            /*
            * Determine what we have to fit
            */

            AssayRunDetailsAssayUserDataLayout userDataLayout = GetMultipleUserDataLayout();

            var numContainers = NumPlates;
            var layoutSize = userDataLayout.UserLayout.MultiLayout.Length;
            // Layout entries are indexed by plate number in GetCurvesToFitInfo and GetFitToUse, so
            // the multi-layout must hold at least one entry per plate before they run.
            if (numContainers > layoutSize)
            {
                //There is a layout defined, but no layout for the additional containers
                LayoutDetails.ExtendMultiLayout(userDataLayout, numContainers);
            }

            List<Tuple<int, int>> containersWithAtLeastOneFit;
            try
            {
                containersWithAtLeastOneFit = GetCurvesToFitInfo(numContainers, userDataLayout);
            }
            catch (AnalysisPlugInBase.NotEnoughDataPointsException e)
            {
                // GetCurvesToFitInfo words its message in terms of containers; every occurrence is
                // reworded before it is shown, e.g. "container 4" becomes "plate 4".
                string advice = e.Message.Replace("container", "plate");
                AddAdvice(TipType.Error, advice);
                return null;
            }

            BuildAnalysisControl = true;

            // This one output matrix is handed to every MantaFit call in the loop below.
            Matrix matrixOutputMantaFits = new Matrix(LayoutWidth) {NumberFormattingOptions = GetNumberFormattingForConc(quantitativeSettings)};
            List<MultiFitResult> multiFitResults = new List<MultiFitResult>();

            var standardsUsedAcrossPlates = false;
            List<int> calibratorsUsed = new List<int>();
            foreach (var indexAndFit in containersWithAtLeastOneFit)
            {
                var plateNum = indexAndFit.Item1;
                var standardType = indexAndFit.Item2;

                // Every fit uses the first plate's layout width; the list is never empty here
                // because the early return above fires for zero plates.
                var layoutWidth = preCalcAllPlates[0].Results.LayoutWidth;
                var fitSuccess = false;
                MantaFitResult fit = null;

                try
                {
                    // A plate number of -1 comes from a layout UseCurveContainer of 0 and means
                    // one curve fitted to the calibrators of every plate that selects the pooled
                    // curve for this type.
                    if (plateNum == -1)
                    {
                        standardsUsedAcrossPlates = true;
                        calibratorsUsed.Add(standardType);

                        var matrixInputForFit = new List<Matrix>();
                        var plateIndicesWhichHaveStandards = new List<int>();

                        for (int currentPlate = 0; currentPlate < numContainers; currentPlate++)
                        {
                            UserLayoutTypeLayoutPositions userLayoutForPlate = userDataLayout.UserLayout.MultiLayout[currentPlate];

                            //Using a plate layout which uses standards from another plate.
                            //For each plate that has standards on it, add it to the matrixInputForFit
                            if (userLayoutForPlate.UseCurveContainer == 0 && userLayoutForPlate.UseCurveType == standardType)
                            {
                                // Plates that select the pooled curve but hold no groups of this
                                // calibrator type are skipped. An index and its matrix are added
                                // together, so position i in both lists refers to the same plate.
                                if (GetNumGroupsOfType(standardType, currentPlate) > 0)
                                {
                                    plateIndicesWhichHaveStandards.Add(currentPlate);
                                    matrixInputForFit.Add(preCalcAllPlates[currentPlate].MatrixConcInput);
                                }
                            }
                        }

                        if (plateIndicesWhichHaveStandards.Count == 0)
                        {
                            // Only NotEnoughDataPointsException is caught below, so this exception
                            // leaves Calculate.
                            throw new InvalidProgramException("No plates with standards but average of standard selected.");
                        }

                        // The pooled overload takes parallel lists of plate indices and
                        // concentration matrices.
                        fitSuccess = MantaFit(quantitativeSettings, layoutWidth, plateIndicesWhichHaveStandards, standardType, matrixInputForFit, matrixOutputMantaFits, true, out fit);
                    }
                    else
                    {
                        var matrixConcInput = preCalcAllPlates[plateNum].MatrixConcInput;
                        var matrixInput = preCalcAllPlates[plateNum].MatrixNormalised;

                        // A single-source fit uses the source plate's normalised matrix together
                        // with that plate's concentration input.
                        fitSuccess = MantaFit(quantitativeSettings, layoutWidth, plateNum, standardType, matrixInput, matrixConcInput, matrixOutputMantaFits, true, out fit);
                    }
                }
                catch (AnalysisPlugInBase.NotEnoughDataPointsException)
                {
                    // Plate numbers are shown one-based, e.g. plateNum 2 gives "plate 3"; -1 is
                    // reported as "all plates".
                    var plateGroup = plateNum == -1 ? "all plates" : $"plate {plateNum + 1}";
                    var advice = $"There were not enough calibrator data points provided on {plateGroup}.  Please check your raw data and layout and try again.";
                    AddAdvice(TipType.Error, advice);
                    return null;
                }

                // Failed fits are recorded too, so GetFitToUse still finds an entry for each
                // plate; plates whose entry has fitSuccess false are skipped in both loops below.
                multiFitResults.Add(new MultiFitResult(standardType, plateNum, fitSuccess, fit));
            }


            var dilutionFactorTransformNumerator = GetDilutionFactorTransformNum();
            List<Tuple<int, List<MantaFitResult.PointOnCurve>>> pointsOnCurveAllPlates = new List<Tuple<int, List<MantaFitResult.PointOnCurve>>>();

            for (int plateNum = 0; plateNum < NumPlates; plateNum++)
            {
                PreCalcResults preCalcPlate = preCalcAllPlates[plateNum];

                Matrix matrixInput = preCalcPlate.MatrixConcInput;
                // Results[NextTargetMatrix] is prepared and then filled from the fit. Precalc
                // stored the matrix at this same index as MatrixConc, which the report pass reads.
                Matrix matrixResult = preCalcPlate.Results[preCalcPlate.NextTargetMatrix];

                SetupMatrixForConc(quantitativeSettings, matrixResult, preCalcPlate.AreAllGroupsSinglet);

                // Each plate uses the fit from its own layout's source plate and type, not
                // necessarily its own calibrators.
                var multiFitResult = GetFitToUse(userDataLayout, plateNum, multiFitResults);

                if (multiFitResult.fitSuccess)
                {
                    PopulateOutputMatrixWithMantaFit(quantitativeSettings, matrixInput, matrixResult, multiFitResult.mantaFitResult.mantaFit, plateNum);
                    var pointsOnCurveForPlate = BuildCalculatedSeriesPoints(matrixInput, matrixResult, dilutionFactorTransformNumerator, plateNum, true).ToList();
                    // Points are kept with their plate number and later merged for the analysis
                    // control chart.
                    pointsOnCurveAllPlates.Add(new Tuple<int, List<MantaFitResult.PointOnCurve>>(plateNum, pointsOnCurveForPlate));
                }
            }

            FitChartSettings mantaFitChartSettings = CreateChartSettings(quantitativeSettings);
            List<CreateReportForPlateParams> reportForPlateParams = new List<CreateReportForPlateParams>();

            for (int plateNum = 0; plateNum < NumPlates; plateNum++)
            {
                var precalcForPlate = preCalcAllPlates[plateNum];
                // Every plate's results get the same flag and share the same calibratorsUsed list
                // instance.
                precalcForPlate.Results.CurveFitUsesStandardsAcrossContainers = standardsUsedAcrossPlates;
                precalcForPlate.Results.StandardTypesUsedAcrossPlates = calibratorsUsed;

                // CalculateConcentrationForEachReplicate decides whether MatrixConc or MatrixRaw
                // feeds the concentration statistics.
                var matrixUsedForConcStatOps = GetMatrixInputForStatOps(quantitativeSettings.Fit.CalculateConcentrationForEachReplicate, precalcForPlate.MatrixConc, precalcForPlate.MatrixRaw);
                var multiFitResult = GetFitToUse(userDataLayout, plateNum, multiFitResults);

                if (multiFitResult.fitSuccess)
                {
                    List<int> rowsOutsideCurveFitRange;
                    int curveSourcePlateNum;
                    // For a pooled curve, the range check uses the fit itself and rows are mapped
                    // through this plate. Otherwise the range comes from the calibrator type on
                    // the source plate, and rows are mapped through that plate.
                    if (multiFitResult.plateNumWithStandardOn == -1)
                    {
                        rowsOutsideCurveFitRange = GetMatrixRowsOutsideStandardsRange(precalcForPlate.MatrixRaw, multiFitResult.mantaFitResult.mantaFit);
                        curveSourcePlateNum = plateNum;
                    }
                    else
                    {
                        rowsOutsideCurveFitRange = GetMatrixRowsOutsideStandardsRange(precalcForPlate.MatrixRaw, multiFitResult.standardType, multiFitResult.plateNumWithStandardOn);
                        curveSourcePlateNum = multiFitResult.plateNumWithStandardOn;
                    }

                    List<int> includedRows = QuantitativeBase.GetTypesToIncludeInReport(quantitativeSettings);
                    // only include replicates that are not calibrators when displaying calibrator curve fit points and fit data
                    int[] matrixRowtoIncludedRowLookUp = BuildIncludedRowToMatrixRowLookUp(includedRows, curveSourcePlateNum)?.ToArray();
                    // Matrix row numbers are turned into positions among the included rows, using
                    // the lookup built for the curve's source plate.
                    rowsOutsideCurveFitRange = ConvertMatrixRowsToIncludedRows(rowsOutsideCurveFitRange, matrixRowtoIncludedRowLookUp);

                    // only include replicates which have concentrations when displaying unknowns
                    List<int> unknownRowsWithoutConc = GetRowsOutsideCurveFitRange(precalcForPlate.MatrixConc);
                    unknownRowsWithoutConc = ConvertMatrixRowsToIncludedRows(unknownRowsWithoutConc, matrixRowtoIncludedRowLookUp);

                    var fit = multiFitResult.mantaFitResult;
                    var reportParams = CalculatePostFitData(
                        quantitativeSettings, plateNum, precalcForPlate.NextTargetMatrix, matrixUsedForConcStatOps, precalcForPlate.Results,
                        precalcForPlate.MatrixConc, precalcForPlate.MatrixRaw, fit, mantaFitChartSettings,
                        precalcForPlate.ValidationReportResults, precalcForPlate.ValidationResults,
                        rowsOutsideCurveFitRange, unknownRowsWithoutConc, precalcForPlate.BlankCorrectionApplied, GetTargetSheetNameForResultsTable(plateNum, includeMatrixSheet));

                    reportForPlateParams.Add(reportParams);
                }
            }

            // Now create the report
            List<IEnumerable<XElement>> reportsBySheet = new List<IEnumerable<XElement>>();

            // The curves sheet is added first, then one sheet per plate with includeChartContent
            // false.
            if (reportForPlateParams.Any())
            {
                AddReportContentCurvesOnSingleSheet(containersWithAtLeastOneFit, reportForPlateParams, reportsBySheet);
                AddReportContentForEachPlate(reportForPlateParams, reportsBySheet, false);
            }

            // The curves-sheet step always adds a non-null sequence, even an empty one, so this
            // count is zero only when no plate produced report parameters and the block above
            // added nothing.
            var totalReportContent = reportsBySheet.Count(x => x != null);
            if (totalReportContent == 0)
                return null;

            if (BuildAnalysisControl == true)  // either plate chart analysis control or multi chart analysis control used - can only use one per assay run
            {
                // Plate 0 is passed as the plate number for the chart's flag info.
                BuildMultiFitChartAnalysisControl(multiFitResults, pointsOnCurveAllPlates, mantaFitChartSettings, LayoutWidth, 0);
            }

            // The report root holds every sheet entry in the order added.
            return new XDocument(
                    new XElement("Report", reportsBySheet)
                );
        }

        /// <summary>
        /// Writes the analysis control chart only when exactly one fit was made, that is one
        /// distinct source plate and calibrator pair. With zero or several fits it sets
        /// AnalysisControlChartProduced false and writes nothing. The file path always uses plate
        /// 0, while plateNum only reaches the flag info.
        /// </summary>
        protected void BuildMultiFitChartAnalysisControl(List<MultiFitResult> multiFitResult, List<Tuple<int, List<MantaFitResult.PointOnCurve>>> pointsOnCurveAllPlates, FitChartSettings chartSettings, int layoutWidth, int plateNum)
        {
            string analysisControlFile = GetAnalysisControlFilePath(0);

            //build analysis control chart
            MantaFitResult fit;

            if (multiFitResult.Count != 1)
            {
                AnalysisControlChartProduced = false;
                return;
            }

            fit = multiFitResult[0].mantaFitResult;

            List<MantaFitResult.PointOnCurve> matrixPointsOnCurve = new List<MantaFitResult.PointOnCurve>();
            foreach (var pointsOnCurveForPlate in pointsOnCurveAllPlates)
            {
                // Points from every plate with a successful fit are merged, in plate order, into
                // one list for the non-standard series.
                matrixPointsOnCurve = matrixPointsOnCurve.Concat(pointsOnCurveForPlate.Item2).ToList();
            }

            IEnumerable<XElement> mantaFitSeries = BuildNonStandardPointsSeriesForAnalysisControl(fit, chartSettings, matrixPointsOnCurve);

            XDocument analysisControlDoc = new XDocument(
                new XElement("AnalysisControl",
                    CreateFitChart(fit, chartSettings, "", 8, mantaFitSeries, true),
                    CreateFlagInfo(fit, layoutWidth, plateNum)
                )
            );
            WriteXmlToFile(analysisControlFile, analysisControlDoc);

            // The flag is set only after the file has been written.
            AnalysisControlChartProduced = true;
        }

        /// <summary>
        /// Builds the shared curves sheet. For each fitted pair it picks one plate's report
        /// parameters to draw that curve, preferring the source plate's own; pairs with no
        /// parameters of their calibrator type are skipped.
        /// </summary>
        private void AddReportContentCurvesOnSingleSheet(List<Tuple<int, int>> fittedCurves, List<CreateReportForPlateParams> reportForPlateParams, List<IEnumerable<XElement>> reportsBySheet)
        {
            var usedCalibrators = new List<CreateReportForPlateParams>();

            foreach (var fittedCurve in fittedCurves)
            {
                CreateReportForPlateParams calibratorUsed;

                int plateNum = fittedCurve.Item1;
                int standardType = fittedCurve.Item2;

                if (plateNum == -1)
                {
                    // A pooled curve is drawn from the first plate's parameters with that
                    // calibrator type.
                    calibratorUsed = reportForPlateParams.FirstOrDefault(x => x.MantaFitResult.calibratorType == standardType);
                    if (calibratorUsed == null)
                        continue;
                }
                else
                {
                    //See whether some other container with standards is using a fit from this container - if so use the other container's
                    //layout size
                    calibratorUsed = reportForPlateParams.FirstOrDefault(x => x.PlateNum == plateNum && x.MantaFitResult.calibratorType == standardType);

                    if (calibratorUsed == null)
                    {
                        //If no other container is using this container's calibrators, make sure that all of the 
                        //CreateReportForPlateParams are using the same layout size - it doesn't really matter
                        //which one is used to create the table.

                        calibratorUsed = reportForPlateParams.FirstOrDefault(x => x.MantaFitResult.calibratorType == standardType);
                        if (calibratorUsed == null)
                            continue;
                        // The borrowed parameters are changed in place and are the same instance
                        // later passed to AddReportContentForEachPlate, so this method must run
                        // first for that plate's sheet to see the change.
                        calibratorUsed.PlateNumCurveSource = plateNum;
                    }
                    
                }

                usedCalibrators.Add(calibratorUsed);
            }

            string sheetTitle = "";
            // With a single plate's parameters the title stays empty; otherwise it is "Curve" for
            // one used calibrator and "Curves" for more. For example, two plates sharing one curve
            // give "Curve".
            if (reportForPlateParams.Count > 1)
            {
                sheetTitle = usedCalibrators.Count == 1 ? "Curve" : "Curves";
            }

            IEnumerable<XElement> reportContent = Enumerable.Empty<XElement>();
            foreach (var params_ in usedCalibrators)
            {
                // Concat is lazy, so the chart content is only produced when the report is
                // enumerated.
                reportContent = reportContent.Concat(CreateChartReportContent(params_, sheetTitle));
            }

            // Always adds exactly one entry, even when every pair was skipped.
            reportsBySheet.Add(reportContent);
        }

        /// <summary>
        /// Adds one sheet per parameter set in list order, which is plate order. A null result from
        /// CreateReportForPlate is added too and is ignored by the count in Calculate.
        /// </summary>
        private void AddReportContentForEachPlate(List<CreateReportForPlateParams> reportForPlateParams, List<IEnumerable<XElement>> reportsBySheet, bool includeChartContent)
        {
            foreach (var reportForPlate in reportForPlateParams)
            {
                var chartReportContent = CreateReportForPlate(reportForPlate, includeChartContent, true);
                reportsBySheet.Add(chartReportContent);
            }
        }

        /// <summary>
        /// Returns the run's own layout object after adjusting it in place. The CSV conversion can
        /// run for the type checks and again when the layout is still not marked multiple.
        /// </summary>
        private AssayRunDetailsAssayUserDataLayout GetMultipleUserDataLayout()
        {
            var userLayout = AssayRunDetails.Assay.UserData.Layout;

            var isLayoutTypeLeftToRightVertical = userLayout.Type == AssayRunDetailsAssayUserDataLayoutType.Item3;
            var isLayoutTypeUnknown = userLayout.Type == AssayRunDetailsAssayUserDataLayoutType.Unknown;

            if (isLayoutTypeLeftToRightVertical || isLayoutTypeUnknown)
            {
                //Instrument could be either 20 or 30.  Try and convert from the CSV layout
                LayoutDetails.SetupMultiUserLayoutFromCsvLayout(userLayout);
            }

            //We know that it's supposed to be a multi-layout, but it's not recognised as one.  Manually override
            if (userLayout.IsMultiple == false)
            {
                //Try to convert from csv file if possible
                LayoutDetails.SetupMultiUserLayoutFromCsvLayout(userLayout);
            }

            // If no conversion produced a multi-layout, the single layout is converted into one so
            // MultiLayout is never left null.
            if (userLayout.UserLayout.MultiLayout == null)
            {
                LayoutDetails.ConvertSingleLayoutLightToMultiLayout(userLayout);
            }

            return userLayout;
        }

        /// <summary>
        /// Builds a mapping of containers to standards types that need to be fit
        /// So, if container 1 should use curves on container 0, there will be a tuple (0, standardType)
        /// If all containers are using curves on container 0, there will also be (-1, standardType)
        /// </summary>
        private static List<Tuple<int, int>> GetCurvesToFitInfo(int numPlatesWithData, AssayRunDetailsAssayUserDataLayout userDataLayout)
        {
            List<Tuple<int, int>> containerStandardsInfo = new List<Tuple<int, int>>();

            for (int currentPlate = 0; currentPlate < numPlatesWithData; currentPlate++)
            {
                UserLayoutTypeLayoutPositions userLayoutForPlate = userDataLayout.UserLayout.MultiLayout[currentPlate];

                // UseCurveContainer is one-based, with 0 selecting the pooled curve. Any value
                // above the plate count names a plate without data: with 3 plates a value of 4
                // throws, 3 maps to index 2 and 0 maps to -1. This check runs before the specified
                // flags are tested.
                if (userLayoutForPlate.UseCurveContainer > numPlatesWithData)
                {
                    throw new AssayPlugIns.Analysis.AnalysisPlugInBase.NotEnoughDataPointsException($"The layout for container {currentPlate + 1} is configured to use calibrators on container {userLayoutForPlate.UseCurveContainer}, however no data has been provided for container {userLayoutForPlate.UseCurveContainer}.");
                }

                if (!userLayoutForPlate.UseCurveContainerSpecified)
                    throw new InvalidProgramException();
                int plateToUseStandardsFrom = userLayoutForPlate.UseCurveContainer - 1;

                if (!userLayoutForPlate.UseCurveTypeSpecified)
                    throw new InvalidProgramException();
                int standardType = userLayoutForPlate.UseCurveType;

                var entry = new Tuple<int, int>(plateToUseStandardsFrom, standardType);
                // Tuple equality compares both items, so plates sharing a source and type yield
                // one entry. Entries keep first-seen order, which also sets the order of fits and
                // of the curves sheet.
                if (!containerStandardsInfo.Contains(entry))
                    containerStandardsInfo.Add(entry);
            }

            return containerStandardsInfo;
        }

        /// <summary>
        /// Uses the same one-based-to-index conversion as GetCurvesToFitInfo, so every plate listed
        /// there has a match as long as each pair's fit was recorded; a missing match throws
        /// InvalidProgramException.
        /// </summary>
        private static MultiFitResult GetFitToUse(AssayRunDetailsAssayUserDataLayout userDataLayout, int currentPlate, List<MultiFitResult> MultiFitResults)
        {
            var userLayoutForPlate = userDataLayout.UserLayout.MultiLayout[currentPlate];

            var plateContainingStandarsToUse = userLayoutForPlate.UseCurveContainer - 1;
            var standardType = userLayoutForPlate.UseCurveType;

            var standardsForThisPlate = MultiFitResults.FirstOrDefault(x => x.plateNumWithStandardOn == plateContainingStandarsToUse && x.standardType == standardType);
            if (standardsForThisPlate == null)
                throw new InvalidProgramException();

            return standardsForThisPlate;
        }

        /// <summary>
        /// Results are added in plate order, so list index equals plate number, which Calculate
        /// relies on when indexing by plateNum.
        /// </summary>
        private List<PreCalcResults> PreCalcResultsForEachPlate(PlugInSettings.Quantitative quantitativeSettings)
        {
            List<PreCalcResults> preCalcAllPlates = new List<PreCalcResults>();

            for (int plateNum = 0; plateNum < NumPlates; plateNum++)
            {
                PreCalcResults precalc = Precalc(quantitativeSettings, plateNum);
                preCalcAllPlates.Add(precalc);
            }

            return preCalcAllPlates;
        }

        private PreCalcResults Precalc(PlugInSettings.Quantitative quantitativeSettings, int plateNum)
        {

            // Only outputs needed later are kept; the per-plate report parameters, report content
            // and two integer outputs are discarded.
            var anyReport = CalculatePreFitData(quantitativeSettings, plateNum, out CreateReportForPlateParams _, out IEnumerable<XElement> _, out bool areAllGroupsSinglet, out ReportResults results, out int _, out int _, out Matrix matrixRaw, out ReportResults validationReportResults, out ValidationResults validationResults, out int nextTargetMatrix, out Matrix matrixNormalised, out Matrix matrixConcInput, out bool blankCorrectionApplied);

            // MatrixConc is the results matrix at NextTargetMatrix, the same index that Calculate
            // later fills with concentrations.
            return new PreCalcResults(anyReport, results, matrixNormalised, matrixConcInput, validationReportResults, validationResults, nextTargetMatrix, matrixRaw, results[nextTargetMatrix], areAllGroupsSinglet, blankCorrectionApplied);
        }

        /// <summary>
        /// One plate's precalculation outputs, read-only outside the constructor except
        /// BlankCorrectionApplied, whose setter is not private.
        /// </summary>
        internal class PreCalcResults
        {
            internal PreCalcResults(bool anyReport, ReportResults results, Matrix matrixNormalised, Matrix matrixConcInput, ReportResults validationReportResults, ValidationResults validationResults, int nextTargetMatrix, Matrix matrixRaw, Matrix matrixConc, bool areAllGroupsSinglet, bool blankCorrectionApplied)
            {
                AnyReport = anyReport;
                Results = results;
                MatrixConcInput = matrixConcInput;
                MatrixNormalised = matrixNormalised;
                ValidationReportResults = validationReportResults;
                NextTargetMatrix = nextTargetMatrix;
                ValidationResults = validationResults;
                MatrixRaw = matrixRaw;
                MatrixConc = matrixConc;
                AreAllGroupsSinglet = areAllGroupsSinglet;
                BlankCorrectionApplied = blankCorrectionApplied;
            }

            internal ReportResults Results { get; private set; }
            internal Matrix MatrixConcInput { get; private set; }
            internal Matrix MatrixNormalised { get; private set; }
            internal Matrix MatrixRaw { get; private set; }
            internal Matrix MatrixConc { get; private set; }
            internal ReportResults ValidationReportResults { get; private set; }
            internal int NextTargetMatrix { get; private set; }
            internal ValidationResults ValidationResults { get; private set; }
            internal bool AreAllGroupsSinglet { get; private set; }
            internal bool AnyReport { get; private set; }
            internal bool BlankCorrectionApplied { get; set; }
        }
    }
}
