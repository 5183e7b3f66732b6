/*
 * Holds the result of picking an import: either a target with its error-handling flag, or an error
 * message. Only the two factory methods build it, so those fields always match IsValid.
 */
using NormeRex.Desktop.DataImport;

namespace ImportWizard
{
    internal class ImportOutcome
    {
        private ImportOutcome(IImportTarget importTarget, bool tryAllImportsOnError, string errorMessage, bool isValid)
        {
            Target = importTarget;
            TryAllImportsOnError = tryAllImportsOnError;
            ErrorMessage = errorMessage;
            IsValid = isValid;
        }

        public IImportTarget Target { get; }
        public bool TryAllImportsOnError { get; }
        public string ErrorMessage { get; }
        public bool IsValid { get; }

        public static ImportOutcome CreateSuccess(IImportTarget importTarget, bool tryAllImportsOnError) 
            => new ImportOutcome(importTarget, tryAllImportsOnError, null, true);

        /// <summary>
        /// A failure always has a null Target and a false TryAllImportsOnError, so callers test
        /// IsValid before reading Target.
        /// </summary>
        public static ImportOutcome CreateFailure(string errorMessage)
            => new ImportOutcome(null, false, errorMessage, false);
    }
}
