using NormeRex.Data.Xml;

namespace NormeRex.Desktop.DataImport
{
    /// <summary>
    /// Outcome of preparing an import: either valid, with a target and import configuration, or an
    /// error carrying only a message. The constructor is private, so the two factories are the only
    /// way to build one. Valid always leaves ErrorMessage null. Error always leaves ImportTarget
    /// and ImportConfig null and TryAllOnError false. IsValid tells which set of properties is
    /// populated.
    /// </summary>
    public class ImportSetout
    {
        private readonly IImportTarget importTarget;
        private readonly Import importConfig;
        /// <summary>
        /// Can only become true through Valid; the Error factory relies on the constructor default
        /// of false.
        /// </summary>
        private readonly bool tryAllOnError;
        private readonly string errorMessage;
        private readonly bool isValid;
        
        private ImportSetout(
            IImportTarget importTarget, 
            Import importConfig,
            string errorMessage,
            bool isValid, 
            bool tryAllOnError = false)
        {
            this.importTarget = importTarget;
            this.importConfig = importConfig;
            this.errorMessage = errorMessage;
            this.isValid = isValid;
            this.tryAllOnError = tryAllOnError;
        }

        public IImportTarget ImportTarget => importTarget;

        public Import ImportConfig => importConfig;

        public bool TryAllOnError => tryAllOnError;

        public string ErrorMessage => errorMessage;

        public bool IsValid => isValid;

        public static ImportSetout Valid(IImportTarget importTarget, Import importConfig, bool tryAllOnError = false) 
            => new ImportSetout(importTarget, importConfig, null, true, tryAllOnError);

        public static ImportSetout Error(string errorMessage) => new ImportSetout(null, null, errorMessage, false);
    }
}
