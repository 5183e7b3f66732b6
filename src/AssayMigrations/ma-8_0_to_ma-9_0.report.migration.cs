/*
 * Migrates files ending in .report.xml through the shared XML text rewrite of XmlFileMigrator;
 * this class only supplies the extension.
 */
namespace AssayMigrations
{
#pragma warning disable
    internal class ReportFileMigrator : XmlFileMigrator
    {
        private readonly string supportedFileExtensions = ".report.xml";
        public ReportFileMigrator()
        {
        }

        protected override string SupportedFileExtensions
        {
            get
            {
                return supportedFileExtensions;
            }
        }
    }
#pragma warning restore
}
