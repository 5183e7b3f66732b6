namespace NormeRex.PlugIns
{
    public interface IAnalysisPlugIn
    {
        /// <summary>
        /// Takes a file path rather than run details themselves; the add-in reads the file.
        /// </summary>
        void LoadRunDetails(string assayRunDetailsFilePath);
        /// <summary>
        /// Takes the assay XML as text, not as a parsed element.
        /// </summary>
        void StoreAssayXml(string assayXml);

        /// <summary>
        /// Generate html for the analysis, to incorporate in the vendor area webpage
        /// </summary>
        bool BuildHtmlReport(string filePathOutput, string htmlHeaderAdditions);


        /// <summary>
        /// Used by some modules to translate between assayPRoperties within uploaded well .xml files,
        /// and analysis xml objects required by the module, and the text for the new analysis xml output.
        /// Also does rearrangement of xml for printing
        /// </summary>
        bool BuildXmlReport(string filePathOutput);

        /// <summary>
        /// Import an uploaded file into the structures required by the analysis
        /// </summary>
        bool Import(string uploadedFileName, string uniqueUploadedFilePath, out string html);

        /// <summary>
        /// Determine if the run has passed its controls
        /// </summary>
        bool WasAnalysisControlProduced(int id);
    }
}
