/*
 * Turns an uploaded multiplex array export into a per-analyte report. Import accepts a file only
 * if it contains the quoted F532 Median - B532 header. Calculate builds a BlockArrayLayout from
 * the settings and the run's sample names, imports the file into XML with that layout, and runs
 * each analyte through raw-matrix filling, a 5PL fit and an SD step. Results collect in one list
 * that each CalculateAnalyte call appends to. CreateReportXDocument then renders each analyte's
 * chart, fit summary and tables under a single Report element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using QuavaRia;
using AssayRun;
using AssayPlugIns.Analysis;
using AssayPlugIns.Utility;
using AssayPlugIns.Utility.LinqExtensions;
using AssayPlugIns.Plugins.Multiplex;

namespace AssayPlugIns
{
    class Multiplex : AssayPlugIns.Analysis.MantaFitPlugInBase, NormeRex.PlugIns.Interfaces.IAnalysisPlugIn, NormeRex.PlugIns.Interfaces.IAnalysisAdvice
    {
        /// <summary>
        /// Both constants keep their literal double quotes, so the file must contain the header
        /// wrapped in quotes for Import to accept it and for the XML import to find the column.
        /// </summary>
        const string ColumnNameToImport = "\"F532 Median - B532\"";
        const string RowStartText = "\"Block\"";

        /// <summary>
        /// Returns null after adding an advice failure when the import throws its own exception
        /// type. Layout mismatches, and analytes missing from the protein list, are not caught here
        /// and propagate to the caller.
        /// </summary>
        protected override XDocument Calculate()
        {
            PlugInSettings.Multiplex settings = Settings as PlugInSettings.Multiplex;

            string[] sampleLayout = GetSampleNamesByPosition(0).ToArray();
            BlockArrayLayout blockArrayLayout = BlockArrayLayout.CreateFromMultiplexSettings(settings, sampleLayout);
            
            XDocument xDocMultiplex;
            string tempXmlFilename;

            try
            {
                xDocMultiplex = RaybiotechImport.Import(AssayRunDetailsUploadedFilePath, RowStartText, ColumnNameToImport, blockArrayLayout);
                tempXmlFilename = AssayPlugIns.Utility.FileHelpers.CreateTempFilenameWithExtension("xml");
                xDocMultiplex.Save(tempXmlFilename);
            }
            catch (RaybiotechImport.RaybiotechImportException e)
            {
                this.AddAdvice(NormeRex.PlugIns.TipType.AdviceFailure, e.Message, "");
                return null;
            }

            List<MultiplexAnalyisResultsForAnalyte> allAnalyteResults = new List<MultiplexAnalyisResultsForAnalyte>();
            // Each analyte's raw data must arrive as exactly this many replicate lists;
            // PopulateRawDataEndpointMatrixForAnalyte throws if the count differs.
            int numSpotReplicates = 4;
            // Passed to each analyte as sampleOrderToPopulateGroupTable when its raw values are
            // read from the imported XML.
            string[] R0Replicates = this.GetSampleNames(0, null, 5).ToArray();

            foreach (string analyteName in blockArrayLayout.AnalytesInArrayLayout)
            {
                // Each call appends to allAnalyteResults, so report order follows
                // AnalytesInArrayLayout.
                CalculateAnalyte(allAnalyteResults, xDocMultiplex, R0Replicates, blockArrayLayout, analyteName, "ng/ml", numSpotReplicates);
            }

            MultiplexAnalysisResults results = new MultiplexAnalysisResults(allAnalyteResults, "ng/ml");            
            return CreateReportXDocument(results, 0);
        }
        
        /// <summary>
        /// Only the presence of the quoted header anywhere in the file is checked. The html out
        /// value is a single paragraph whether or not the check passed.
        /// </summary>
        public override bool Import(string uploadedFileName, string uniqueUploadedFilePath, out string html)
        {   
            bool success = AssayPlugIns.Utility.ImportHelpers.DoesFileContainsString(uniqueUploadedFilePath, ColumnNameToImport);

            string message;
            if (!success)
            {
                message = String.Format("The uploaded file does not contain data in the expected format.  <br/>Please upload a tab-spaced file containing a data column titled: {0}"
                    , ColumnNameToImport);
            }
            else
            {
                message = String.Format("File containing {0} data successfully uploaded.", ColumnNameToImport);
            }

            html = String.Format("<p>{0}</p>", message);
            return success;
        }



        /// <summary>
        /// Adds exactly one result per call to the caller-owned list, which is read only after
        /// every analyte has been processed.
        /// </summary>
        void CalculateAnalyte(List<MultiplexAnalyisResultsForAnalyte> allAnalyteResults, XDocument xDocMultiplex, string[] sampleOrderToPopulateGroupTable, BlockArrayLayout blockArrayLayout
            , string analyteName, string concUnits, int numSpotReplicates)
        {            
            // Eight standards, each a third of the previous one; a top concentration of 100 gives
            // 100, 33.3, 11.1, 3.70, 1.23, 0.412, 0.137, 0.0457. Throws ApplicationException when
            // the analyte has no protein entry.
            double[] concs = blockArrayLayout.GetConcSeries(analyteName, 3, 8);

            List<List<double>> rawForCytokineOrderdForGroupTable = MultiplexDataAccess.GetRawForCytokineOrderedForGroupTable(xDocMultiplex, analyteName, sampleOrderToPopulateGroupTable, numSpotReplicates);
            
            MultiplexAnalyisResultsForAnalyte result = AnalyteAnalysis(numSpotReplicates, concUnits, analyteName, rawForCytokineOrderdForGroupTable, concs);

            allAnalyteResults.Add(result);
        }

        /// <summary>
        /// Builds a three-matrix ReportResults: index 0 holds raw signal, index 1 the
        /// concentrations written by the fit, and index 2 the per-group SD of those concentrations.
        /// </summary>
        private MultiplexAnalyisResultsForAnalyte AnalyteAnalysis(int numSpotReplicates, string concUnits, string analyteName, List<List<double>> rawForAnalyte, double[] concs)
        {
            ReportResults reportResults = new ReportResults(3, false, LayoutWidth, LayoutHeight) { ReplicateOrienatation = ReportResults.Orientation.Vertical, IncludePositions = false, HeaderRowHeight = 45};
            
            // Raw values show no decimals. This matrix is handed to the fit, so it is filled
            // before the MantaFit call.
            Matrix rawOutputMatrix = reportResults[0];
            rawOutputMatrix.NumberFormattingOptions = NumberFormattingOptions.DecimalPlaces(0);
            rawOutputMatrix.Title = "Raw";
            rawOutputMatrix.IncludeAverage = true;
            rawOutputMatrix.IncludeReplicates = true;
            rawOutputMatrix.AutoFit = true;
            this.PopulateRawDataEndpointMatrixForAnalyte(rawOutputMatrix, rawForAnalyte, numSpotReplicates);

            Matrix concOutputMatrix = reportResults[1];
            concOutputMatrix.NumberFormattingOptions = NumberFormattingOptions.SigFigs(3);
            concOutputMatrix.Title = String.Format("Conc.\n({0})", concUnits);
            concOutputMatrix.IncludeAverage = true;
            concOutputMatrix.AutoFit = true;
            concOutputMatrix.IncludeReplicates = true;

            MantaFitResult mantaFitResult;
            // fitDone gates the SD step. mantaFitResult is an out value, so it is always assigned;
            // it goes into the result either way, and the report checks its success flag
            // separately.
            bool fitDone = this.MantaFit("5PL", null, rawOutputMatrix, rawOutputMatrix, concOutputMatrix, 2, reportResults.LayoutWidth, concs, -1, 1, true, false, false, true, true, true, false, false, AssayPlugIns.Analysis.MantaFit.ParameterOptimisationInitialEstimateMethod.Default, true, 0, out mantaFitResult, 0, NumberFormattingOptions.SigFigs(4));
            AssayPlugIns.Analysis.FitChartSettings chartSettings = new Analysis.FitChartSettings(analyteName, "5PL", "Concentration", true, "Measurement", true, double.NaN, double.NaN, double.NaN, double.NaN, false, false);
            
            Matrix sdOutputMatrix = reportResults[2];
            this.SetupMatrixForGroupStatOperation(sdOutputMatrix, "SD");
            Matrix measurementMatrix = concOutputMatrix;
            // When the fit fails, the SD matrix keeps only the setup from
            // SetupMatrixForGroupStatOperation.
            if (fitDone)
            {
                this.PopulateMatrixWithSampleStandardDeviation(measurementMatrix, sdOutputMatrix, 0);
            }

            return new MultiplexAnalyisResultsForAnalyte(analyteName, mantaFitResult, chartSettings, reportResults);
        }

        /// <summary>
        /// Transposes replicate-major input into one ResultEndpointGroup per group. With 4
        /// replicate lists of 8 values, output gains 8 groups of 4 endpoints, and group i takes
        /// element i from each list in replicate order.
        /// </summary>
        private void PopulateRawDataEndpointMatrixForAnalyte(Matrix output, List<List<double>> rawForAnalyte, int numSpotReplicates)
        {
            NumberFormattingOptions nfo = output.NumberFormattingOptions; 

            // Checked first, so an empty outer list throws here rather than at the length check.
            if (rawForAnalyte.Count != numSpotReplicates)
            {
                throw new InvalidProgramException();
            }

            // The distinct lengths must collapse to one value, meaning all replicate lists have
            // the same length. If every list is empty, that length is 0 and no groups are added.
            var q = rawForAnalyte.Select(x => x.Count()).Distinct();
            if (q.Count() != 1)
            {
                throw new InvalidProgramException("Replicate lists have different number of groups");
            }
            for (int group = q.First(), i = 0; i < group; i++)
            {
                List<ResultEndpoint> rep_list = new List<ResultEndpoint>();
                for (int j = 0; j < numSpotReplicates; j++)
                {
                    rep_list.Add(new ResultEndpoint(rawForAnalyte[j][i], nfo));
                }
                output.Add(new ResultEndpointGroup(rep_list, null, 0, true, nfo));
            }
        }

        XDocument CreateReportXDocument(MultiplexAnalysisResults multiplexAnalysisResults, int plateNum)
        {
            XNamespace ns = "http://www.normerex.com/ReportExcelRender";

            // Each analyte yields a sequence of elements; LINQ to XML flattens the nested
            // sequences into direct children of Report, in analyte order.
            XDocument xDoc = new XDocument(
                new XElement("Report",
                    multiplexAnalysisResults.allAnalyteResults.Select(result => CreateElementsForAnalyte(result, multiplexAnalysisResults.concUnits, plateNum))
                )
            );

            return xDoc;
        }

        /// <summary>
        /// Iterator run when the Report element enumerates its content. It yields the fit chart,
        /// then either an error text or the fit parameters table depending on fit success, then the
        /// fit data table elements, then the results group table elements.
        /// </summary>
        IEnumerable<XElement> CreateElementsForAnalyte(MultiplexAnalyisResultsForAnalyte result, string concUnits, int plateNum)
        {
            XNamespace ns = "http://www.normerex.com/ReportExcelRender";

            string analyteName = result.analyteName;

            yield return AssayPlugIns.ReportElements.FitChart.CreateFitChart(ns, result.mantaFitResult, result.chartSettings, NumPlates, "Standard", "Red", analyteName, 8);

            if (!result.mantaFitResult.success)
            {
                string message = String.Format("Could not fit chart: {0}", result.mantaFitResult.errorMessage);
                yield return AssayPlugIns.ReportElements.ReportElementHelpers.NewTextElement("Error", message, 0, false, 20, analyteName);
            }
            else
            {
                yield return AssayPlugIns.ReportElements.FitParametersTable.CreateFitParametersTable(ns, result.mantaFitResult.mantaFit, analyteName);
            }

            foreach (var element in CreateFitDataTable(result.reportResults, result.mantaFitResult, concUnits, "", "Raw", "Raw", false, "", 0, false, false, false, false, false, false, true, true, false, false, "", true, false, NumberFormattingOptions.SigFigs(4), analyteName, false))
            {
                yield return element;
            }

            List<int> replicatesToExclude = new List<int>() { 5 };
            foreach (var element in CreateResultsGroupTable(result.reportResults, plateNum, NumberFormattingOptions.SigFigs(4), analyteName, "", replicatesToExclude, null, 0, null, false))
            {
                yield return element;
            }
        }
    }
}
