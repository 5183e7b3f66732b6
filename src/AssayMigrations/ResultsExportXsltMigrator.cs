/*
 * Refreshes the XSLT copy that sits beside a results export file with the matching file from the
 * assay data's XSLT folder. Migrate reads the export model and stops unless three things hold: its
 * XSLT options point at the XSLT folder, the local copy already exists, and a preconfigured XSLT
 * name is set. It then overwrites the local copy when the folder holds a file of that name.
 */
using System;
using System.IO;

using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Migration;
using NormeRex.PlugIns.Configuration;

using NormeRex.Desktop.Reporting;

namespace AssayMigrations
{
    internal class ResultsExportXsltMigrator : FileMigratorBase
    {
        private readonly IAssayData assayData;
        private readonly Version lowestVersion;
        private readonly string fileExtension = ".resultsexport.xml";
        private readonly Version highestVersion = new Version(9, 0);

        public ResultsExportXsltMigrator(IAssayData assayData)
        {
            if (assayData == null)
                throw new ArgumentNullException("assayData");

            this.assayData = assayData;
        }

        private IAssayData AssayData
        {
            get { return assayData; }
        }

        protected override string SupportedFileExtensions
        {
            get { return fileExtension; }
        }

        protected override Version LowestVersion
        {
            get { return lowestVersion; }
        }
        protected override Version HighestVersion
        {
            get { return highestVersion; }
        }

        public override void Migrate(string filePath)
        {
            var resultsExport = ModelSerializer.DeserializeFile<ResultsExport>(filePath);

            var xsltOptions = resultsExport.XsltOptions;
            // A missing options block, or any other XSLT location, leaves the file untouched.
            if (xsltOptions == null || xsltOptions.XsltLocation != ResultsExportXsltOptionsXsltLocation.XsltFolder)
                return;

            string resultsExportXsltFile = GetNewXsltFilePath(filePath);
            // Only an existing local copy is refreshed; none is created here.
            if (!File.Exists(resultsExportXsltFile))
                return;

            if (string.IsNullOrEmpty(resultsExport.XsltOptions.PreconfiguredOptionXSLTFileName))
                return;

            CopyNewXsltFileIfRequired(resultsExportXsltFile, resultsExport.XsltOptions.PreconfiguredOptionXSLTFileName);
        }

        private string GetNewXsltFilePath(string exportFile)
        {
            // The local copy lives in the export file's own directory, under the name
            // ReportingHelper derives from the export path.
            string xsltName = ReportingHelper.GetXsltName(exportFile);
            return Path.Combine(Path.GetDirectoryName(exportFile), xsltName);
        }

        private void CopyNewXsltFileIfRequired(string resultsExportXsltFile, string xsltFileName)
        {
            string updatedXsltFile = Path.Combine(AssayData.XsltFolderPath, xsltFileName);
            if (!File.Exists(updatedXsltFile))
                return;

            // Overwrite is enabled because the target is known to exist from the check in Migrate.
            File.Copy(updatedXsltFile, resultsExportXsltFile, true);
        }
    }
}
