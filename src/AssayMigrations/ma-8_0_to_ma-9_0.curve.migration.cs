/*
 * Migrates files ending in .curve.xml through the shared XML text rewrite of XmlFileMigrator; this
 * class only supplies the extension.
 */
namespace AssayMigrations
{
#pragma warning disable
    internal class CurveFileMigrator : XmlFileMigrator
    {
        private readonly string supportedFileExtensions = ".curve.xml";
        public CurveFileMigrator()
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
