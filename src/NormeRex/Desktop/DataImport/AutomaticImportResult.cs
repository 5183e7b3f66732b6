using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.IO;

namespace NormeRex.Desktop.DataImport
{
    /// <summary>
    /// Read-only summary of one automatic import: source file, import target, import result and
    /// optional certification metadata. Method and Measurements are not stored but read from Result
    /// on each access, so they always match it.
    /// </summary>
    public class AutomaticImportResult : IImportSummary
    {
        private readonly IFile sourceFile;
        private readonly IImportTarget target;
        private readonly IImportResult result;
        private readonly MetaDataData[] certificationMeta;

        /// <summary>
        /// None of the arguments are checked for null; certificationMeta defaults to null when
        /// omitted.
        /// </summary>
        public AutomaticImportResult(
            IFile sourceFile,
            IImportTarget target,
            IImportResult result,
            MetaDataData[] certificationMeta = null)
        {
            this.sourceFile = sourceFile;
            this.target = target;
            this.result = result;
            this.certificationMeta = certificationMeta;
        }

        public ImportMethod Method => Result.ImportedMethod;

        public SupportedMeasurements Measurements => Result.Measurements;

        public IFile SourceFile => sourceFile;

        public IImportTarget Target => target;

        public IImportResult Result => result;

        public MetaDataData[] CertificationMeta => certificationMeta;
    }
}
