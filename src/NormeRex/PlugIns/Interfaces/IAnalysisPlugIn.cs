namespace NormeRex.PlugIns.Interfaces
{
    /// <summary>
    /// Analysis contract: load run details and stored XML, then build reports or import an uploaded
    /// file; each bool reports success.
    /// </summary>
    public interface IAnalysisPlugIn
    {
        // Load the details of an assay run from the given file
        void LoadRunDetails(string assayRunDetailsFilePath);

        // Send the XML which the Analysis will store
        void StoreAssayXml(string assayXml);

        // Generates HTML report (.htm) and saves it to the output file path
        // Return the Result (i.e. if it completed successfully)
        bool BuildHtmlReport(string filePathOutput, string htmlHeaderAdditions);

        // Generates XML report (.xml) and saves it to the output file path
        // Return the Result (i.e. if it completed successfully)
        bool BuildXmlReport(string filePathOutput);

        // Return the Result of the Visual Analysis
        // Uploaded File Name - this is required
        // Unique Uploaded File Path - the server needs to make sure uploaded files are always named uniquely
        // HTML (output)
        bool Import(string uploadedFileName, string uniqueUploadedFilePath, out string html);

        /// <summary>
        /// Reports by id whether the analysis produced a control.
        /// </summary>
        bool WasAnalysisControlProduced(int id);
    }
}
