/*
 * Reports .analysiscontrol.xml as the file extension this XmlFileMigrator subclass supports; every
 * other behaviour is inherited from the base class.
 */
namespace AssayMigrations
{
    internal class AnalysisControlFileMigrator : XmlFileMigrator
    {
        #region Constants and Fields

        private readonly string supportedExtension = ".analysiscontrol.xml";

        #endregion

        #region Protected Properties

        protected override string SupportedFileExtensions => this.supportedExtension;
        #endregion
    }
}
