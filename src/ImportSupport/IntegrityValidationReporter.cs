/*
 * Turns each per-file integrity check outcome into an audit trail text and records it through the
 * authorized-operations service. ReportResults hands every file result to AddEntriesOperation,
 * which asks GetDescriptionFor for the text and then logs it. GetDescriptionFor picks one of four
 * format strings by result type. The security service given at construction is the only shared
 * state and must not be null.
 */
using System;
using NormeRex;
using NormeRex.Common;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.ImportMethod;

namespace ImportSupport
{
    /// <summary>
    /// Writes one audit trail entry per file integrity result.
    /// </summary>
    internal class IntegrityValidationReporter
    {
        /// <summary>
        /// In every format {0} is the file path; only the failure format also takes {1}, the error
        /// message.
        /// </summary>
        private const string SkippedDescriptionFormat = "Integrity Validation has skipped for {0}: Unsupported.";
        private const string FailureDescriptionFormat = "Integrity Validation has failed for {0}: {1}.";
        private const string SuccessDescriptionFormat = "Integrity Validation has completed successfully for {0}.";
        private const string SuccessIgnoredDescriptionFormat = "Integrity Validation has been ignored for {0}.";

        private readonly IAuthorizedOperations enhancedSecurity;

        public IntegrityValidationReporter(IAuthorizedOperations security)
        {
            // Rejecting null here lets each later audit call use the service without a check.
            this.enhancedSecurity = security ?? throw new ArgumentNullException(nameof(security));
        }

        private IAuthorizedOperations EnhancedSecurity => enhancedSecurity;

        public void ReportResults(IIntegrityValidationResult integrityValidationResult)
        {
            // A null result writes no entries.
            integrityValidationResult?.ForEach(AddEntriesOperation);
        }

        private void AddEntriesOperation(IFileIntegrityValidationResult fileValidationResult)
        {
            string description = GetDescriptionFor(fileValidationResult);            
            // Every file gets its own entry under the same operation, so only the description
            // tells the outcomes apart.
            EnhancedSecurity.AddAuditTrailEntryOperation(Operations.ValidateInternalImportIntegrity, description);
        }

        private string GetDescriptionFor(IFileIntegrityValidationResult fileValidationResult)
        {
            // Any result type not listed throws, so a new type needs its own case here.
            switch (fileValidationResult.Result)
            {
                case FileIntegrityValidationResultType.Unsupported:
                    return CreateSkippedDescription(fileValidationResult.FilePath);

                case FileIntegrityValidationResultType.Failed:
                // A missing checksum reuses the failure text, so with path a.csv and message "no
                // checksum" the entry reads "Integrity Validation has failed for a.csv: no
                // checksum."
                case FileIntegrityValidationResultType.CheckSumMissing:
                    return CreateFailureDescription(fileValidationResult.FilePath, fileValidationResult.ErrorMessage);

                case FileIntegrityValidationResultType.Success:
                    return CreateSuccessDescription(fileValidationResult.FilePath);

                // Ignored files get their own audit text, so the trail tells them apart from
                // valid ones.
                case FileIntegrityValidationResultType.Ignored:
                    return CreateSuccessIgnoredDescription(fileValidationResult.FilePath);
                
                default:
                    // Throwing here stops the entries for the remaining files in the result.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private string CreateSkippedDescription(string fileName) => string.Format(SkippedDescriptionFormat, fileName);

        /// <summary>
        /// A null error is formatted as empty text, leaving the entry ending in ": ."
        /// </summary>
        private string CreateFailureDescription(string fileName, string error) => string.Format(FailureDescriptionFormat, fileName, error);

        private string CreateSuccessDescription(string fileName) => string.Format(SuccessDescriptionFormat, fileName);

        private string CreateSuccessIgnoredDescription(string fileName) => string.Format(SuccessIgnoredDescriptionFormat, fileName);
    }
}
