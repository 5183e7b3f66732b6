/*
 * Implements an analysis plug-in that shows an uploaded file's header line as HTML on import, and
 * builds a report in two Manta passes. The first pass writes a raw data file for the assay named
 * by table target 100, calculates the protocol and reads endpoint results from matrix 1,3. The
 * second pass rewrites the same temporary file for the target-101 assay and feeds those results in
 * as transform data for target 5 before building the report from the APR. Both passes share one
 * temporary data path, and each pass deletes it once it is done.
 */
using System.Linq;
using System.IO;
using Manta2Integration;
using QuavaRia;
using AssayPlugIns.Analysis;
using System.Web;

namespace AssayPlugIns{
    public class Lorlemex : AnalysisPlugInBase, NormeRex.PlugIns.Interfaces.IAnalysisPlugIn {

        bool NormeRex.PlugIns.Interfaces.IAnalysisPlugIn.Import(string uploadedFileName, string uniqueUploadedFilePath, out string html)
        {
            // A null first line means the upload was empty; the import still succeeds, just with
            // no header HTML.
            string firstLine = Utility.ImportHelpers.ReadFirstLineFromFile(uniqueUploadedFilePath);
            if (firstLine != null)
            {
                // The header is uploaded content placed into markup, so it is HTML-encoded before
                // being wrapped in the div.
                html = string.Format( "<div><b>File Header:</b>{0}</div>", HttpUtility.HtmlEncode(firstLine));
            }
            else
            {
                html = "";
            }
            return true;
        }

        bool NormeRex.PlugIns.Interfaces.IAnalysisPlugIn.BuildHtmlReport(string filePathReportOutput, string htmlHeaderAdditions)
        {
            string aprFilePath;
            // With no HTTP context the code is running outside the web host, so the APR is looked
            // for relative to the working directory instead of the configured APR folder.
            if (HttpContext.Current != null)
            {
                aprFilePath = Path.Combine(AssayRunDetails.System.AprFolder, "lorlemex103 laly.apr");
            }
            else
            {
                //Debug and test scenario, look for it in the TestApr folder of the current directory
                aprFilePath = Path.Combine(Directory.GetCurrentDirectory(), @"TestApr" + @"\lorlemex103 laly.apr");
            }

            if (!File.Exists(aprFilePath))
            {
                throw new FileNotFoundException(aprFilePath);
            }

            string inputDataSheet = AssayRunDetailsUploadedFilePath;

            string mergedDataFilePath = CreateTempFilePath(filePathReportOutput, "dataformanta.txt");

            // Only element 0 of each target's table data is used, so an empty array for either
            // target throws here.
            string[] assayIdNormalDataTable = GetTableDataForTarget(101);
            string assayIdNormalData = string.Format("Assay_{0}", assayIdNormalDataTable[0]);

            string[] assayIdOfCurveSlope = GetTableDataForTarget(100);
            string assayIdCurveSlope = string.Format("Assay_{0}", assayIdOfCurveSlope[0]);

            // This pass must run first: its results are needed for the transform data, and it
            // deletes the temporary file, which the next call recreates for the target-101 assay.
            string[] transfromData = DetermineNormalData(aprFilePath, inputDataSheet, assayIdCurveSlope, mergedDataFilePath); 

            LorlemexModel.CreateRawDataFileForMantaForAssay(inputDataSheet, assayIdNormalData, mergedDataFilePath);
            
            //After the data is created we can now run the normal APR against it.
            MantaAutomate mantaAutomate;
            MREPORTLib.ReportBuilder reportBuilder;
             
            PrepareForBuildReport(aprFilePath, mergedDataFilePath, filePathReportOutput, out mantaAutomate, out reportBuilder);

            // The first pass's result strings become the transform data for table target 5; the
            // targets and data arrays are parallel, one row per target.
            mantaAutomate.TransformTableDataTargets = new int[] { 5 };
            mantaAutomate.TransformTableData = new string[][] { transfromData };

            
            reportBuilder.ReportAdditionalHtml = mantaAutomate.ReportAdditionalHtml;
            reportBuilder.IncludeMatrixInPreviewMode = true;

            BuildReportFromMantaApr(filePathReportOutput,mantaAutomate, reportBuilder, true);

            //Clean up - zap the temp file. 
            FileHelpers.ZapFile(mergedDataFilePath);
 
            return true;
        }

        private string[] DetermineNormalData(string aprFilePath, string lorlemexSrcFilePath, string assayIdNormalData, string filePathRawDataForManta)
        {
            LorlemexModel.CreateRawDataFileForMantaForAssay(lorlemexSrcFilePath, assayIdNormalData, filePathRawDataForManta);

            MantaAutomate mantaAutomate;
            MREPORTLib.ReportBuilder reportBuilder;

            // An empty output path is passed because this pass only calculates results and builds
            // no report.
            PrepareForBuildReport(aprFilePath, filePathRawDataForManta, "", out mantaAutomate, out reportBuilder);
            mantaAutomate.SetupProtocolResultsAndCalculate();

            // Endpoint values from matrix 1,3 are turned into strings because the transform table
            // takes string rows.
            var resultsOfNormalData = mantaAutomate.GetResultsEndpointDataForMatrix(1,3);
            var transformData = resultsOfNormalData.Select(a => a.ToString()).ToArray();
            FileHelpers.ZapFile(filePathRawDataForManta);

            return transformData;
        }

 
    }
}
