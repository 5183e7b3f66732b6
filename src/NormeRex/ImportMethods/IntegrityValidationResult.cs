/*
 * Wraps the per-file integrity results as a read-only indexed list and reduces them to one
 * summary. GetIVSummary walks the files in order and maps each result type to a summary type
 * through GetSummaryType. It returns a summary for the first file that is not a success, with a
 * message naming that file's path and error. The allowFailures flag decides whether a missing
 * checksum or a failure counts as a warning or an error. GetIVSummary stores that flag in a field
 * that GetSummaryType reads, so each classification follows the most recent call.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using App.Import;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods
{
    [Serializable]
    public class IntegrityValidationResult : IIntegrityValidationResult
    {
        bool _allowFailures;
        public IntegrityValidationResult(IEnumerable<IFileIntegrityValidationResult> results)
        {
            // A null sequence becomes an empty array, and ToArray takes a snapshot, so later
            // changes to the source do not reach this result.
            FileIntegrityValidationResults = results?.ToArray() ?? Array.Empty<IFileIntegrityValidationResult>();
        }

        IReadOnlyList<IFileIntegrityValidationResult> FileIntegrityValidationResults { get; }

        public int Count => FileIntegrityValidationResults.Count;

        public IFileIntegrityValidationResult this[int index] => FileIntegrityValidationResults[index];

        public IEnumerator<IFileIntegrityValidationResult> GetEnumerator()
            => FileIntegrityValidationResults.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public IIntegrityValidationSummary GetIVSummary(bool allowFailures = false)
        {
            // This must be set before the loop, because GetSummaryType reads the field instead of
            // taking the flag as a parameter.
            _allowFailures = allowFailures;
            if (FileIntegrityValidationResults == null || !FileIntegrityValidationResults.Any())
            {
                return IntegritySummary.CreateEmpty();
            }

            // Only the first non-success file is reported; e.g. with files [Success, Failed,
            // CheckSumMissing] and allowFailures false, the summary is an Error naming the second
            // file.
            foreach (var failure in FileIntegrityValidationResults)
            {
                var summaryType = GetSummaryType(failure);

                if (summaryType != IntegrityValidationSummaryType.Success)
                {
                    return CreateIntegritySummary(failure, summaryType);
                }
            }

            return IntegritySummary.CreateEmpty();
        }

        IntegrityValidationSummaryType GetSummaryType(IFileIntegrityValidationResult result)
        {
            // Unsupported counts as success, and any result type not listed here throws.
            return result.Result switch
            {
                FileIntegrityValidationResultType.Unsupported => IntegrityValidationSummaryType.Success,
                FileIntegrityValidationResultType.Success => IntegrityValidationSummaryType.Success,
                FileIntegrityValidationResultType.CheckSumMissing => _allowFailures ? IntegrityValidationSummaryType.Warning : IntegrityValidationSummaryType.Error,
                FileIntegrityValidationResultType.Failed => _allowFailures ? IntegrityValidationSummaryType.Warning : IntegrityValidationSummaryType.Error,
                _ => throw new ArgumentOutOfRangeException()
            };

        }

        IIntegrityValidationSummary CreateIntegritySummary(IFileIntegrityValidationResult failedFile, IntegrityValidationSummaryType summaryType)
        {
            return summaryType switch
                   {
                       IntegrityValidationSummaryType.Success => IntegritySummary.CreateEmpty(),
                       IntegrityValidationSummaryType.Error => IntegritySummary.CreateFailure(CreateRichError(failedFile)),
                       IntegrityValidationSummaryType.Warning => IntegritySummary.CreateWarning(CreateRichError(failedFile)),
                       _ => throw new ArgumentOutOfRangeException(nameof(summaryType), summaryType, "Unknown Type")
                   };
        }

        RichTextMessage CreateRichError(IFileIntegrityValidationResult fileFailure)
        {
            RichTextMessage message = string.Concat(
                      "Integrity Validation has failed for ",
                      fileFailure.FilePath,
                      ": ",
                      fileFailure.ErrorMessage,
                      ".");

            return message;
        }
    }
}
