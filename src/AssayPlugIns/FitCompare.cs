/*
 * Runs each combination of 4PL and 5PL fits with no, 1/x or 1/y weighting on the same data and
 * reports every one. Calculate lays out a raw table, an optional blank-corrected table and a
 * concentration table. It fits each option in turn through SingleFit. AddFitResults then turns
 * each outcome into a chart, a parameters table and a data table. All the fits use group 0 and a
 * logarithmic concentration axis.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using NormeRex.PlugIns.Interfaces;
using AssayRun;
using AssayPlugIns.Analysis;
using AssayPlugIns.ReportElements;
using AssayPlugIns.Utility;

namespace AssayPlugIns
{
    class FitCompare : MantaFitPlugInBase, IAnalysisPlugIn, IAnalysisAdvice
    {

        protected override XDocument Calculate()
        { 
            double blankCorrectIfNonZeroThreshold;
            var applyingBlankCorrection = IsBlankCorrectionApplicable(3, 1, out blankCorrectIfNonZeroThreshold, 0);
            var allSinglet = AreAllGroupsSinglet(0);
            // With blank correction the tables are raw, blank-corrected and concentration (indices
            // 0, 1, 2); without it they are raw and concentration (0, 1).
            var resultTablesCount = applyingBlankCorrection ? 3 : 2;
            var orientation = ReportResults.Orientation.Horizontal;

            if (allSinglet)
            {
                orientation = ReportResults.Orientation.Vertical;
            }

            var results = new ReportResults(resultTablesCount, allSinglet, LayoutWidth, LayoutHeight) { ReplicateOrienatation = orientation };
            results.HeaderRowHeight = 30;

            var rawResultTable = results[0];
            rawResultTable.NumberFormattingOptions = NumberFormattingOptions.SigFigs(3);
            rawResultTable.Title = "Raw";
            rawResultTable.IncludeAverage = false;
            rawResultTable.AutoFit = true;

            PopulateRawDataEndpointMatrix(rawResultTable, 0);

            // Fits read from the blank-corrected table when correction applies; otherwise they
            // read from the raw table itself.
            var matrixWithBlankCorrection = applyingBlankCorrection
                                          ? ApplyBlankCorrection(results[1], blankCorrectIfNonZeroThreshold, 0)
                                          : rawResultTable;
            var concTable = results[applyingBlankCorrection ? 2 : 1];
            concTable.NumberFormattingOptions = NumberFormattingOptions.SigFigs(4);
            concTable.Title = ConcentrationTextForGroupTable;
            concTable.AutoFit = true;


            // An empty weighting string keeps the weighting suffix off the chart title in
            // SingleFit.
            var fitOptions = new List<Tuple<String, String>>
            {
                Tuple.Create("4PL", ""), Tuple.Create("4PL", "1/x"), Tuple.Create("4PL", "1/y"), 
                Tuple.Create("5PL", ""), Tuple.Create("5PL", "1/x"), Tuple.Create("5PL", "1/y")   
            };


            // Each entry pairs a fit result with its chart settings and success flag; a null
            // result marks a fit that produced nothing to chart.
            var fitResults = new List<Tuple<MantaFitResult, FitChartSettings, bool>>();
            foreach (var fitOption in fitOptions)
            {
                var r = SingleFit(matrixWithBlankCorrection, concTable, fitOption, results.LayoutWidth);
                fitResults.Add(r);
            }

            // AddFitResults is an iterator, so the fit elements are built only as the Report
            // element enumerates them, in fitOptions order.
            return new XDocument(new XElement("Report", AddFitResults(results, fitResults, true, true, true, false)));
        }


        private IEnumerable<XElement> AddFitResults(ReportResults results,
                           List<Tuple<MantaFitResult, FitChartSettings, bool>> fitResults,
                           bool includeStandardError,
                           bool includeBackFit,
                           bool includeRecovery,
                           bool blankCorrectionApplied,
                           String concUnitsXAxis = null,
                           String concUnitsBackFit = null,
                           String rawText = null)
        {
            var textIndex = 1;
            foreach (var fitResult in fitResults)
            {
                var fit = fitResult.Item1;
                var chartSettings = fitResult.Item2;
                var fitSucceeded = fitResult.Item3;

                // With no result at all, only a message is emitted and no chart.
                if (fit == null)
                {
                    yield return ReportElementHelpers.NewTextElement("Text" + textIndex, "The curve fit could not be performed.", 0, "");
                    continue;
                }

                // A failed fit still gets its chart, followed by the failure message in place of
                // the parameters and data tables.
                if (!fitSucceeded)
                {
                    yield return CreateFitChart(fit, chartSettings, "", 8, null, false);
                    yield return ReportElementHelpers.NewTextElement("Text1" + textIndex, "The curve fit could not be performed.", 0, "");
                    continue;
                }

                // A successful fit yields three elements in this order: the chart, the parameters
                // table, then the data table, which receives the caller's standard error, back-fit
                // and recovery switches.
                yield return CreateFitChart(fit, chartSettings, "", 8, null, false);
                yield return CreateFitParametersTable(fit.mantaFit, "", "FitParametersTable", null);
                yield return CreateFitDataTableFloat(results, fit, concUnitsXAxis, concUnitsBackFit, rawText,
                                                     rawText,
                                                     blankCorrectionApplied,
                                                     0, false, false, false, false,
                                                     includeStandardError, includeBackFit, false,
                                                     false, "", 
                                                     includeRecovery, false,
                                                     NumberFormattingOptions.SigFigs(4),
                                                     "FitDataTable");
            }
        }
        private Tuple<MantaFitResult, FitChartSettings, bool> SingleFit(Matrix matrixConcInput, Matrix matrixConc, Tuple<String, String> options, int layoutWidth)
        {

            var method = options.Item1;
            var weighting = options.Item2;
            var standardErrorForY = true;
            
            var isCubicSpline = false;
            // Only the exact name "Cubic Spline" sets the spline flag, and none of the options in
            // Calculate use it.
            if (method == "Cubic Spline")
                isCubicSpline = true;

            var isXAxisLog = true;
            const bool allowRepeatedXValues = false;
            const bool displayBackFitValues = true;

            MantaFitResult r;
            var fitSucceeded = MantaFit(matrixConcInput, matrixConcInput, matrixConc, 2, layoutWidth,
                             method, weighting, 1, -1, 1.0, isXAxisLog, false, false, false, isCubicSpline, standardErrorForY,
                             AssayPlugIns.Analysis.MantaFit.ParameterOptimisationInitialEstimateMethod.Default, true, 0.0, true, out r, 0, NumberFormattingOptions.SigFigs(4));

            // The success flag and r are checked separately: a null r means there is nothing to
            // report, while a non-null r with a false flag is still charted.
            if (r == null)
                return Tuple.Create<MantaFitResult, FitChartSettings, bool>(null, null, false);

            const bool chartLegendVisisble = false;
            var fitName = method;
            // For example, 5PL with 1/y gives the chart title "5PL (1/y weighting)", while an
            // unweighted fit shows just the method name.
            if (!String.IsNullOrEmpty(weighting))
                fitName += String.Format(" ({0} weighting)", weighting);
            var chartSettings = new FitChartSettings("", fitName, "Concentration", isXAxisLog, "Measurement",
                chartLegendVisisble, double.NaN, double.NaN, double.NaN, double.NaN, allowRepeatedXValues, displayBackFitValues);

            return Tuple.Create(r, chartSettings, fitSucceeded);
        }

        /// <summary>
        /// Writes the fit chart to the analysis control file.
        /// </summary>
        private void BuildFitChartAnalysisControl(MantaFitResult mantaFitResult, FitChartSettings chartSettings)
        {
            // Unlike the report charts, this call passes true as the last CreateFitChart argument,
            // and the whole document is written to the path for index 0.
            var fp = GetAnalysisControlFilePath(0);
            var doc = new XDocument(CreateFitChart(mantaFitResult, chartSettings, "", 8, null, true));
            WriteXmlToFile(fp, doc);
        }
    }

}
