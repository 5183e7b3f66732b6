/*
 * Acts as an analysis plug-in that produces only XML reports. Callers first store the assay XML
 * and a run-details file path; BuildXmlReport then passes both to PlateQcReportBuilder and
 * serializes its report to the output path, so a skipped setter leaves null in the builder. HTML
 * reporting and import throw NotSupportedException.
 */
using System.Windows.Forms;
using App.LayoutRendering;
using NormeRex.Data;
using NormeRex.PlugIns.Interfaces;

namespace NormeRex.AnalysisPlugins.PlateQC
{
    public class LiquidHandling : IAnalysisPlugIn
    {
        private string assayXml;
        private string assayRunDetailsFilePath;

        public LiquidHandling()
        {
        }

        private string AssayXml
        {
            get => assayXml;
            set => assayXml = value;
        }

        private string AssayRunDetailsFilePath
        {
            get => assayRunDetailsFilePath;
            set => assayRunDetailsFilePath = value;
        }

        public void LoadRunDetails(string assayRunDetailsFilePath) => AssayRunDetailsFilePath = assayRunDetailsFilePath;

        public void StoreAssayXml(string assayXml) => AssayXml = assayXml;

        /// <summary>
        /// The output path goes both to CreateReport and to the serializer, and the returned bool
        /// comes from SerializeToFile.
        /// </summary>
        public bool BuildXmlReport(string filePathOutput)
        {
            PlateQcReportBuilder reportBuilder = new PlateQcReportBuilder(AssayXml, AssayRunDetailsFilePath);
            return ModelSerializer.SerializeToFile<NormeRex.Data.Xml.Report>(reportBuilder.CreateReport(filePathOutput), filePathOutput);
        }

        public bool BuildHtmlReport(string filePathOutput, string htmlHeaderAdditions)
        {
            throw new System.NotSupportedException();
        }

        public bool Import(string uploadedFileName, string uniqueUploadedFilePath, out string html)
        {
            throw new System.NotSupportedException();
        }

        public bool WasAnalysisControlProduced(int id) => false;
    }
}
