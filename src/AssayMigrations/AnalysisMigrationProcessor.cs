namespace AssayMigrations
{
    using System.Collections.Generic;
    using System.IO;

    using NormeRex.Migration;
    using NormeRex.PlugIns.Configuration;

    internal partial class AnalysisMigrationProcessor : MigrationProcessorBase
    {
        /// <summary>
        /// Created once per processor and reused for every folder it migrates.
        /// </summary>
        private readonly IFileMigrator[] migrators;

        public AnalysisMigrationProcessor(IAssayData assayData)
        {
            this.migrators = this.CreateMigrators(assayData);
        }

        protected override IFileMigrator[] Migrators => this.migrators;

        /// <summary>
        /// Enumerate the file paths in the folder.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <returns>The list of the file paths.</returns>
        protected override IEnumerable<string> EnumerateFilePaths(string folderPath)
        {
            // Only files directly in the folder are listed. Subfolders are not searched, so files
            // nested deeper are not migrated.
            return Directory.EnumerateFiles(folderPath);
        }

        /// <summary>
        /// Create collection of migrators.
        /// </summary>
        /// <param name="assayData">The assay data (for limited configuration stuff).</param>
        /// <returns>The collection of assay migrators.</returns>
        private IFileMigrator[] CreateMigrators(IAssayData assayData)
        {
            // The migrators are listed in this order. The assay data migrator is the only one that
            // receives the assay configuration.
            return new IFileMigrator[]
            {
                new ResultsExportXsltMigrator(assayData),
                new ReportFileMigrator(),
                new AnalysisControlFileMigrator(),
                new CurveFileMigrator(),
                new RawStandardErrorMigration(),
                new ImportFileMigrator(),
                new MatrixTransformMigration()
            };
        }
    }
}
