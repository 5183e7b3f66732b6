/*
 * Decides whether an import source may be imported, and returns the first failing ValidationResult
 * or a success. Each check produces its results lazily, and GetFailedOrNeutral stops at the first
 * failure. So the order of checks decides which message the user sees, and which later checks,
 * file reads and audit entries never run. When Settings.HasSecurityFeature is off, only the file
 * checks run: a non-empty list with one extension, existence, readability and size. When it is on,
 * the approved-folder and operation permissions come first, then the file checks, then the
 * no-modification and certificate rules that apply only to measurements.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Validation;

namespace NormeRex.Desktop.DataImport
{
    /// <summary>
    /// Allows comprehensive validation for <see cref="ImportSource"/> instances and Desktop security settings.
    /// </summary>
    public class ImportValidation : IImportValidation
    {
        /// <summary>
        /// Every dependency is required: a null argument throws ArgumentNullException, so the other
        /// members use them without null checks.
        /// </summary>
        public ImportValidation(
            IProtectedFileOperations fileOperations,
            PlugIns.Interfaces.ICertificateValidator certificateValidator,
            IAuthorizedOperations authorization,
            IImportValidationSettings settings,
            ILog log)
        {
            FileOperations = fileOperations ?? throw new ArgumentNullException(nameof(fileOperations));
            CertificateValidator = certificateValidator ?? throw new ArgumentNullException(nameof(certificateValidator));
            Authorization = authorization ?? throw new ArgumentNullException(nameof(authorization));
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));
            Log = log ?? throw new ArgumentNullException(nameof(log));
        }

        private IProtectedFileOperations FileOperations { get; }

        private PlugIns.Interfaces.ICertificateValidator CertificateValidator { get; }

        private IAuthorizedOperations Authorization { get; }

        /// <summary>
        /// Supplies the security switch, the approved folder path, the modification window in
        /// seconds and the size limit in MB. These are read on every call, not cached.
        /// </summary>
        private IImportValidationSettings Settings { get; }

        private ILog Log { get; }

        /// <summary>
        /// Validates provided security settings. Returns a successful result if everything is OK.
        /// </summary>
        public ValidationResult ValidateImportSource(ImportSource source, DataType dataType, bool addToAuditTrail = false)
        {
            // Returns the first failed result from the chosen sequence, or a success when none
            // fails; the sequence is only enumerated up to that first failure.
            return GetFailedOrNeutral(ValidateImportSourceInternal(source, dataType, addToAuditTrail));
        }

        private ValidationResult GetFailedOrNeutral(IEnumerable<ValidationResult> results)
        {
            // FirstOrDefault pulls results one at a time, so a lazy sequence stops running once a
            // failure appears. An empty sequence gives a success.
            return results.FirstOrDefault(result => !result.IsSuccess) ?? ValidationResult.Success();
        }

        private IEnumerable<ValidationResult> ValidateImportSourceInternal(ImportSource source, DataType dataType, bool addToAuditTrail = false)
        {
            // Without the security feature only the file checks apply. Exceptions from them reach
            // the caller on this path, because the try/catch sits only in ValidateImportFiles.
            if (!Settings.HasSecurityFeature)
            {
                return ValidateImportFilesInternal(source);
            }

            return ValidateImportInternalWithSecurity(source, dataType, addToAuditTrail);
        }

        private IEnumerable<ValidationResult> ValidateImportInternalWithSecurity(ImportSource source, DataType dataType, bool addToAuditTrail = false)
        {
            // Permissions run first, so a user who may not import gets that message before any
            // file is opened.
            yield return ValidateImportPermissions(source, dataType, addToAuditTrail);
            yield return ValidateImportFiles(source);
            yield return ValidateNoModification(source, dataType, addToAuditTrail);
            yield return ValidateCertificate(source, dataType, addToAuditTrail);
        }

        public ValidationResult ValidateImportFiles(ImportSource source)
        {
            try
            {
                // Any exception thrown by the file checks is logged and then turned into an
                // Operational failure that carries the exception message.
                return GetFailedOrNeutral(ValidateImportFilesInternal(source));
            }
            catch (Exception ex)
            {
                Log.Error("An error occurred while validating files list.", ex);
                return ValidationResult.Failed("An error occurred while validating files list. " +
                                               ex.Message, ErrorType.Operational);
            }
        }

        private IEnumerable<ValidationResult> ValidateImportFilesInternal(ImportSource source)
        {
            // ValidateFilesList reports at most one message. After a failure here,
            // GetFailedOrNeutral stops enumerating, so the existence, access and size checks never
            // run.
            ValidateFilesList(source, out var validationMessage);
            if (!string.IsNullOrEmpty(validationMessage))
            {
                yield return ValidationResult.Failed(validationMessage, ErrorType.Operational);
            }

            // TryGetNonExistentFile returns false when it finds a file that fails Exists, and
            // names that file in nonExistentFile. True means every file exists.
            if (!TryGetNonExistentFile(source, out var nonExistentFile))
            {
                yield return ValidationResult.Failed($"File does not exist at {nonExistentFile}. Please provide a valid path.", ErrorType.Operational);
            }

            // Empty files also fail here, because IsReadable needs to read at least one byte.
            if (!TryGetInaccessibleFile(source, out var inaccessibleFile))
            {
                yield return ValidationResult.Failed($"The file {inaccessibleFile} is in use or inaccessible so cannot be imported. " +
                                                     "If the file is open in another program then please close the file before attempting to import again.", ErrorType.Operational);
            }

            // The message quotes only the configured limit. This failure is typed
            // ErrorType.Product, unlike the other file checks.
            if (!TryGetTooLargeFile(source, out var tooLargeFite))
            {
                yield return ValidationResult.Failed($"The file to import exceeds the import file size limit of {Settings.ImportFileSizeLimitMB} MB." +
                                                     Environment.NewLine + Environment.NewLine + "Please contact <a href=\"mailto:support@helpdesk.example?subject=NormeRex Desktop Support Query\">support@helpdesk.example</a> for advice regarding working with files of this size.", ErrorType.Product);
            }
        }

        /// <summary>
        /// Validates the files list of a source with several files.
        /// </summary>
        private static void ValidateFilesList(ImportSource source, out string validationMessage)
        {
            // Null means the list passed. A single-file source skips the list checks altogether.
            validationMessage = null;

            if (source.IsSingle)
            {
                return;
            }

            // Materialised once, so the emptiness check and the extension check use the same
            // enumeration.
            var files = source.EnumerateFiles().ToArray();
            if (!files.Any())
            {
                validationMessage = "Files list is empty, please provide valid paths to files.";
            }

            // For an empty list the distinct count is 0, so the empty-list message is kept;
            // otherwise this message replaces it. Example: a.csv, b.csv and c.txt give .csv and
            // .txt, a count of 2, so the list fails. Extensions compare case-sensitively, so .CSV
            // and .csv count as different formats.
            if (files.Select(x => Path.GetExtension(x.Name)).Distinct().Count() > 1)
            {
                validationMessage = "All files must be of the same format.";
            }
        }

        /// <summary>
        /// Checks the security switch itself because it is public and can be called apart from
        /// ValidateImportSource.
        /// </summary>
        public ValidationResult ValidateImportPermissions(ImportSource source, DataType dataType, bool addToAuditTrail)
        {
            if (!Settings.HasSecurityFeature)
            {
                return ValidationResult.Success();
            }

            // Folder placement is checked before the operation permission, so a file outside the
            // approved folder fails even for a user allowed to import that data type.
            var approvedFolderResult = ValidateFileOrDirectoryInApprovedFolder(source.EnumerateFiles(), addToAuditTrail);

            if (!approvedFolderResult.IsSuccess)
            {
                return approvedFolderResult;
            }

            // Measurements need ImportMeasurement; every other DataType falls through to
            // ImportNonMeasurement.
            if (dataType == DataType.Measurements)
            {
                if (Authorization.CanPerformOperation(Operations.ImportMeasurement, addToAuditTrail))
                {
                    return ValidationResult.Success();
                }

                return ValidationResult.Failed("Measurements import is not allowed.", ErrorType.Operational);
            }

            if (Authorization.CanPerformOperation(Operations.ImportNonMeasurement, addToAuditTrail))
            {
                return ValidationResult.Success();
            }

            return ValidationResult.Failed("Non-measurements import is not allowed.", ErrorType.Operational);
        }

        public ValidationResult ValidateNoModification(ImportSource source, DataType dataType, bool addToAuditTrail)
        {
            if (!Settings.HasSecurityFeature)
            {
                return ValidationResult.Success();
            }

            if (dataType != DataType.Measurements)
            {
                return ValidationResult.Success();
            }

            // Here a granted operation means the no-modification rule applies to this user;
            // without it the rule is skipped. The query passes false, so it does not audit. The
            // audit entry is written explicitly below, only once the rule is known to apply.
            if (!Authorization.CanPerformOperation(Operations.ImportMeasurementRequiresNoModification, false))
            {
                return ValidationResult.Success();
            }

            // The window allows a file to be written shortly after it is created. Example: with 5
            // seconds, a file created at 10:00:00 and last written at 10:00:03 differs by 3 s and
            // passes; one last written at 10:00:08 fails.
            var ignoredModificationTime = TimeSpan.FromSeconds(Settings.IgnoredFileModificationDuration);

            if (addToAuditTrail)
            {
                Authorization.AddAuditTrailEntryOperation(Operations.ImportMeasurementRequiresNoModification);
            }

            foreach (var file in source.EnumerateFiles())
            {
                // Both timestamps are read through FileOperations.Execute. A negative difference,
                // meaning the last write is before creation, also fails. The loop returns at the
                // first modified file.
                if (FileOperations.Execute(f =>
                {
                    var difference = f.GetLastWriteTime().Subtract(f.GetCreationTime());
                    return difference < TimeSpan.Zero || difference > ignoredModificationTime;
                }, file))
                {
                    return ValidationResult.Failed($"{file.Name} was modified after creation and cannot be imported.", ErrorType.Operational);
                }
            }

            return ValidationResult.Success();
        }

        public ValidationResult ValidateCertificate(ImportSource source, DataType dataType, bool addToAuditTrail)
        {
            if (!Settings.HasSecurityFeature)
            {
                return ValidationResult.Success();
            }

            if (dataType != DataType.Measurements)
            {
                return ValidationResult.Success();
            }

            // As with the no-modification rule, a granted operation switches the certificate
            // requirement on, and the query is made without auditing.
            if (!Authorization.CanPerformOperation(Operations.ImportMeasurementRequiresCertification, false))
            {
                return ValidationResult.Success();
            }

            if (addToAuditTrail)
            {
                Authorization.AddAuditTrailEntryOperation(Operations.ImportMeasurementRequiresCertification);
            }

            return ValidateSourceCertificates(source);
        }

        private ValidationResult ValidateSourceCertificates(ImportSource source)
        {
            // Only paths are passed to the validator. An empty result from it means every file
            // passed.
            var invalidFiles = CertificateValidator.ValidateFiles(source.EnumerateFiles().Select(f => f.Path));

            if (!invalidFiles.Any())
            {
                return ValidationResult.Success();
            }

            // Invalid entries are joined one per line, each one after the first indented by four
            // spaces.
            return ValidationResult.Failed(string.Join(Environment.NewLine + "    ", invalidFiles), ErrorType.Operational);
        }

        /// <summary>
        /// Decides how freely this user may choose import locations. errorMessage is set only when
        /// Forbidden is returned.
        /// </summary>
        public ImportPermissionLevel GetImportSecurityUserLevel(bool addToAuditTrail, out RichTextMessage errorMessage)
        {
            errorMessage = null;

            if (!Settings.HasSecurityFeature)
            {
                return ImportPermissionLevel.Unrestricted;
            }

            // Import from any folder is checked first and without auditing, so a refusal here
            // leaves no audit entry; only a grant is recorded.
            if (Authorization.CanPerformOperation(Operations.ImportFromAnyFolder, false))
            {
                if (addToAuditTrail)
                {
                    Authorization.AddAuditTrailEntryOperation(Operations.ImportFromAnyFolder);
                }

                return ImportPermissionLevel.Unrestricted;
            }

            // Unlike the any-folder query above, this query passes addToAuditTrail through.
            if (!Authorization.CanPerformOperation(Operations.ImportFromApprovedFolder, addToAuditTrail))
            {
                errorMessage = "Import is blocked because the User does not have permission to import. Please contact the administrator.";
                if (addToAuditTrail)
                {
                    Authorization.AddAuditTrailEntryOperation("ApprovedFolderValidate",
                        "Import is blocked because the User does not have permission to import from approved folder");
                }
                return ImportPermissionLevel.Forbidden;
            }

            // ApprovedOnly is never returned when the approved folder path is empty.
            // ValidateFileOrDirectoryInApprovedFolderPath relies on this when it calls
            // Path.GetFullPath on that setting.
            if (string.IsNullOrEmpty(Settings.ApprovedFolderPath))
            {
                errorMessage = "Import is blocked because the Approved Folder for import has not been specified. Please contact the administrator.";
                if (addToAuditTrail)
                {
                    Authorization.AddAuditTrailEntryOperation("ApprovedFolderValidate",
                        "Import is blocked because the Approved Folder for import has not been specified.");
                }
                return ImportPermissionLevel.Forbidden;
            }

            return ImportPermissionLevel.ApprovedOnly;
        }

        private ValidationResult ValidateFileOrDirectoryInApprovedFolder(IEnumerable<IFile> fileSystemEntries, bool addToAuditTrail)
        {
            // Forbidden, or any other level, reaches the default branch and fails with the message
            // set by GetImportSecurityUserLevel.
            var permissionLevel = GetImportSecurityUserLevel(addToAuditTrail, out var errorMessage);

            switch (permissionLevel)
            {
                case ImportPermissionLevel.Unrestricted:
                    return ValidationResult.Success();
                case ImportPermissionLevel.ApprovedOnly:
                    break;
                default:
                    return ValidationResult.Failed(errorMessage, ErrorType.Operational);
            }

            // Materialised so that the path check and the file count below use the same list.
            var fileSystemEntriesList = fileSystemEntries.ToList();

            // All stops at the first file outside the approved folder, so per-file audit entries
            // are written only up to and including that file.
            if (!fileSystemEntriesList.All(file => ValidateFileOrDirectoryInApprovedFolderPath(file.Path, addToAuditTrail)))
            {
                var isAuthorized = Authorization.CanPerformOperation(Operations.ImportFromAnyFolder, true);

                // Two or more files get the plural wording.
                var filesArePlural = fileSystemEntriesList.Count >= 2 ? "one or several files are" : "file is";

                return ValidationResult.Failed($"Import is blocked because {(filesArePlural)} not in Approved Folder.", ErrorType.Operational);
            }

            return ValidationResult.Success();
        }

        private bool ValidateFileOrDirectoryInApprovedFolderPath(string path, bool addToAuditTrail)
        {
            // The trailing separator stops a sibling folder from matching by prefix. Example: with
            // approved folder C:\Data, the check prefix is C:\Data\, which is not a prefix of
            // C:\Data2\x.csv.
            var approvedFolderPath = EnsurePathHasTrailingSeparator(Path.GetFullPath(Settings.ApprovedFolderPath));

            // Both paths are made absolute, so relative paths resolve against the current
            // directory, and they are compared without regard to case. A null path gives null and
            // is treated as passing.
            var result = path == null ? (bool?)null : Path.GetFullPath(path).StartsWith(approvedFolderPath, StringComparison.OrdinalIgnoreCase);
            if (result == null)
            {
                return true;
            }

            if (result.Value)
            {
                if (addToAuditTrail)
                {
                    var state = $"Validation succeeded for file: {path}";
                    Authorization.AddAuditTrailEntryOperation("ApprovedFolderValidate", state);
                }

                return true;
            }

            if (addToAuditTrail)
            {
                var stateError = $"Validation failed, file: {path} is not located in approved folder {approvedFolderPath}";
                Authorization.AddAuditTrailEntryOperation("ApprovedFolderValidate", stateError);
            }

            return false;
        }

        /// <summary>
        /// Trailing whitespace is trimmed first. A path already ending in either separator is
        /// returned unchanged. Otherwise the alternate separator is appended if the path uses it
        /// anywhere, else the primary one. Example on Windows: C:\Data becomes C:\Data\, and
        /// C:/Data becomes C:/Data/.
        /// </summary>
        private static string EnsurePathHasTrailingSeparator(string path)
        {
            var separator = Path.DirectorySeparatorChar.ToString();
            var altSeparator = Path.AltDirectorySeparatorChar.ToString();

            path = path.TrimEnd();
            if (path.EndsWith(separator) || path.EndsWith(altSeparator))
            {
                return path;
            }

            if (path.Contains(altSeparator))
            {
                return path + altSeparator;
            }

            return path + separator;
        }

        private bool TryGetNonExistentFile(ImportSource source, out IFile file)
        {
            return TryGetFile(source, f => f.Exists(), out file);
        }

        private bool TryGetInaccessibleFile(ImportSource source, out IFile file)
        {
            return TryGetFile(source, IsReadable, out file);
        }

        private bool TryGetTooLargeFile(ImportSource source, out IFile file)
        {
            return TryGetFile(source, IsUnderMaximumSize, out file);
        }

        /// <summary>
        /// Returns true when every file meets criteriaFunc, run through FileOperations.Execute. The
        /// first file that is null, has an empty path or fails the criterion is put in file, and
        /// false is returned. An empty source returns true.
        /// </summary>
        private bool TryGetFile(ImportSource source, Func<IFile, bool> criteriaFunc, out IFile file)
        {
            file = null;

            foreach (var f in source.EnumerateFiles())
            {
                if (f != null && !string.IsNullOrEmpty(f.Path) && FileOperations.Execute(criteriaFunc, f))
                {
                    continue;
                }

                file = f;
                return false;
            }

            return true;
        }

        internal static bool IsReadable(IFile file)
        {
            try
            {
                using (var stream = file.OpenRead())
                {
                    // Reading one byte proves the file can be read. An empty file returns -1 from
                    // ReadByte and so counts as unreadable. Any exception while opening or reading
                    // also gives false.
                    return stream.Length > -1 && stream.ReadByte() > -1;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private double GetFileSizeInMB(IFile file)
        {
            // The byte count is divided by 1024 twice: 5,242,880 bytes give 5.0.
            return file.GetLength() / 1024.0 / 1024.0;
        }

        private bool IsUnderMaximumSize(IFile file)
        {
            try
            {
                // A limit of 0 turns off the size check.
                if (Settings.ImportFileSizeLimitMB == 0)
                {
                    // unlimited
                    return true;
                }
                // The comparison is strictly less than: with a 5 MB limit, a file of exactly 5.0
                // MB is too large. An exception while reading the length also counts as too large.
                return GetFileSizeInMB(file) < Settings.ImportFileSizeLimitMB;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
