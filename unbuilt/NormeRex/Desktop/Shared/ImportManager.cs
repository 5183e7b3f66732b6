/*
 * Decides how external data files get into the application. Imports run through a
 * provider-supplied list of import methods and are gated by enhanced-security rules first.
 * Initialize must be called first to load the provider's methods; every import entry point then
 * funnels into ImportFromSource. ImportFromSource validates the source against file, licence,
 * permission and approved-folder rules, auditing blocks, then tries a requested method or walks
 * the non-fallback methods by priority. Each attempt runs in a freshly created AppDomain that is
 * unloaded afterwards. Separate helpers open files through a plain or secure dialog and pull
 * single-cell metadata values from files.
 */
using Microsoft.Win32;
using NormeRex.Common;
using NormeRex.Common.Logger;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Data.Persistence.ImportCells;
using NormeRex.Desktop.Licensing;
using NormeRex.Desktop.Security;
using NormeRex.ImportMethods;
using NormeRex.ReportXmlConversion.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using DesktopLogger = NormeRex.Common.Logger;

namespace NormeRex.Desktop.Shared
{
    public static class ImportManager
    {
        /// <summary>
        /// Provider passed into every isolated import domain; it stays null until Initialize
        /// receives a non-null provider.
        /// </summary>
        private static IImportMethodProvider _instance;

        /// <summary>
        /// Methods registered by the current provider; when empty, every import returns the "No
        /// import methods were found." result.
        /// </summary>
        private static readonly List<ImportMethodRef> _methods = new List<ImportMethodRef>();

        /// <summary>
        /// Candidate order for automatic attempts: fallback methods are excluded, then higher
        /// Priority first, ties broken by ascending ImportMethod value. Fallback methods are
        /// therefore only reached when named explicitly.
        /// </summary>
        private static IEnumerable<ImportMethodRef> PriorityMethods
        {
            get { return _methods.Where(i => !i.IsFallback).OrderByDescending(i => i.Priority).ThenBy(i => i.Method); }
        }

        #region Initialize

        public static void Initialize(IImportMethodProvider provider)
        {
            // Clearing first means a second call replaces the method list rather than appending to
            // it, and a null provider leaves no methods at all.
            _methods.Clear();
            _instance = provider;
            if (_instance != null)
            {
                _methods.AddRange(_instance.GetImportMethods());
            }
        }

        #endregion

        // If an Approved Folder is specified, we should use it.
        public static string GetResolvedApprovedImportFolder()
        {
            // Returns null unless both enhanced security and the approved-folder registry flag are
            // on. When they are, the configured folder is returned as is, which may be empty.
            if (!EnhancedSecurity.Client.IsEnabled || !Security.Registry.UseApprovedImportFolder)
            {
                return null;
            }

            return Security.Registry.ApprovedImportFolder;
        }

        public static bool TryOpenProtectedFile(
            Window owner,
            bool multiselect,
            out string[] filePaths,
            string filter = null)
        {
            // The approved folder only governs the dialog when the user holds
            // ImportFromApprovedFolder without ImportFromAnyFolder. In every other case it is
            // cleared below and the normal dialog is used.
            var approvedImportFolder = GetResolvedApprovedImportFolder();

            // If user can both, import from Approved Folder and import from Any, Any takes precendence.
            if (!string.IsNullOrEmpty(approvedImportFolder) &&
                (EnhancedSecurity.CanPerformOperation(Operations.ImportFromAnyFolder, false) ||
                 !EnhancedSecurity.CanPerformOperation(Operations.ImportFromApprovedFolder, false)))
            {
                approvedImportFolder = null;
            }

            var initialDirectory = !string.IsNullOrEmpty(approvedImportFolder)
                ? approvedImportFolder
                : LocalSettingsProvider.LastSelectedMeasurementsBrowseFolder;
            // Callers get an empty array, not null, when the dialog is cancelled.
            filePaths = new string[] { };

            if (!string.IsNullOrEmpty(approvedImportFolder))
            {
                // Restricted browsing goes through the security client's dialog, which decides the
                // result and the chosen paths itself; the remembered browse folder is not updated
                // on this path.
                return EnhancedSecurity.Client.SecureFileDialog.TryOpenFiles(initialDirectory, owner, filter, null, multiselect, out filePaths);
            }

            var dialog = new OpenFileDialog()
            {
                InitialDirectory = initialDirectory,
                Multiselect = multiselect,
                CheckFileExists = true,
                CheckPathExists = true,
            };

            if (!string.IsNullOrEmpty(filter))
            {
                dialog.Filter = filter;
            }

            // ShowDialog returns a nullable bool; only an explicit true counts as a selection, and
            // null is reported as false below.
            var dialogResult = dialog.ShowDialog(owner);
            if (dialogResult == true)
            {
                filePaths = dialog.FileNames;
                // Remembers the folder of the first selected file so the next unrestricted dialog
                // starts there.
                LocalSettingsProvider.LastSelectedMeasurementsBrowseFolder = Path.GetDirectoryName(filePaths.First());
            }

            return dialogResult ?? false;
        }

        /// <summary>
        /// Raw text content is imported by writing it to a temporary .txt file, importing that file
        /// like any other, and deleting it afterwards.
        /// </summary>
        public static ImportResult<double> Import(string content, ImportContext context)
        {
            var tempFilePath = GenerateTemporaryFile(content);
            if (string.IsNullOrEmpty(tempFilePath))
            {
                return new ImportResult<double>("Import failed. Failed to generate temp file for import content.",
                    ImportMethod.Default);
            }

            var result = ImportFromFile(tempFilePath, context);

            // Deletion happens only after ImportFromFile returns a result; the existence check
            // avoids an error if the file is already gone.
            if (File.Exists(tempFilePath))
            {
                File.Delete(tempFilePath);
            }

            return result;
        }

        public static ImportResult<double> ImportFromFile(
            string fullPath,
            ImportContext context,
            ImportMethod? method = null,
            bool tryAllOnError = false)
        {
            return ImportFromSource(new ImportSource(fullPath), context, method, tryAllOnError);
        }

        public static ImportResult<double> ImportFromFiles(
            IEnumerable<string> files,
            ImportContext context,
            ImportMethod? method = null)
        {
            // Multi-file imports never retry other methods after a named method fails, because
            // tryAllOnError is fixed to false.
            return ImportFromSource(new ImportSource(files), context, method, false);
        }

        public static ImportResult<double> ImportFromSource(
            ImportSource source,
            ImportContext context,
            ImportMethod? method,
            bool tryAllOnError)
        {
            // This default result is returned unchanged in two cases: when no methods are
            // registered, and when a named method is absent from the list while tryAllOnError is
            // false.
            var result = new ImportResult<double>("No import methods were found.", ImportMethod.Default);

            if (_methods.Count == 0)
            {
                return result;
            }

            bool throwError;
            // A null context is treated as a measurement import, so it faces the stricter
            // measurement rules. The true argument makes the checks write audit-trail entries.
            var securityViolation = ValidateImportSource(source, context == null || context.DataType == DataType.Measurement, true);

            if (!string.IsNullOrEmpty(securityViolation))
            {
                EnhancedSecurity.AddAuditTrailEntryOperation("BlockDataImport",
                    $"Import blocked. Reason: {securityViolation}");
                // A security violation stops the import before any method runs and is returned as
                // a distinct result type.
                return new SecurityBlockedImportResult<double>(securityViolation);
            }

            // If a method has been specified, try not to call the other import methods.
            if (method.HasValue)
            {
                // The first registered entry with a matching ImportMethod is used; duplicates
                // after it are ignored.
                var requiredMethod = _methods
                    .FirstOrDefault(ca => ca.Method == method.Value);

                if (requiredMethod != null)
                {
                    result = ImportWithMethod(requiredMethod, source, context, out throwError);

                    // On failure the method's own result is kept. With tryAllOnError false it is
                    // what the caller receives.
                    if (result.Success)
                    {
                        return result;
                    }
                }
            }

            // if neither the exact method could import (or no method was specified at all),
            // iterate through the methods to find one that works
            if (!method.HasValue || tryAllOnError)
            {
                // Example: methods with priorities 5, 3 and a fallback are tried as 5 then 3. A
                // success from 5 stops at once. A MeasurementsIncompatibleException from 5 also
                // stops, returning that result. A generic exception from 5 moves on to 3.
                foreach (var m in PriorityMethods)
                {
                    result = ImportWithMethod(m, source, context, out throwError);
                    // throwError is false when the method raised one of the recognised import
                    // exceptions. That answer is treated as final instead of trying further
                    // methods. If all methods fail generically, the last method's result is
                    // returned.
                    if (result.Success || !throwError)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        #region MIS

        /// <summary>
        /// Normalises a folder to end in exactly one kind of separator so prefix matching cannot
        /// hit sibling folders. Example: "C:\Data " becomes "C:\Data\" and "C:/Data" becomes
        /// "C:/Data/". A path already ending in either separator is only right-trimmed.
        /// </summary>
        private static string ResolvePath(string path)
        {
            var separator = Path.DirectorySeparatorChar.ToString();
            path = path.TrimEnd();
            if (path.EndsWith(separator) || path.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                return path;
            }

            return path.Contains(Path.AltDirectorySeparatorChar.ToString())
                ? path + Path.AltDirectorySeparatorChar
                : path + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Invalid or unsupported paths give null instead of an exception, so callers can fall back
        /// or reject the file.
        /// </summary>
        private static string GetFullPathOrNull(string path)
        {
            try
            {
                return Path.GetFullPath(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static bool IsPathInApprovedFolder(string path, bool addToAuditTrail)
        {
            // The registry folder must be non-empty here; ValidateApprovedFolderImportPermissions
            // checks that before calling this.
            var configuredFolder = ResolvePath(Security.Registry.ApprovedImportFolder);
            var fullConfiguredFolder = GetFullPathOrNull(configuredFolder);
            // Falls back to the raw configured text when it cannot be made absolute. The
            // re-appended separator keeps "C:\Approved" from matching "C:\ApprovedOld\file.csv".
            var approvedFolder = fullConfiguredFolder != null ? ResolvePath(fullConfiguredFolder) : configuredFolder;
            var fullPath = GetFullPathOrNull(path);
            // Comparison is a case-insensitive prefix test on the absolute file path. A file path
            // that cannot be resolved always fails.
            if (fullPath != null && fullPath.StartsWith(approvedFolder, StringComparison.OrdinalIgnoreCase))
            {
                if (addToAuditTrail)
                {
                    EnhancedSecurity.AddAuditTrailEntryOperation("ApprovedFolderValidate",
                        $"Validation succeeded for file: {path}");
                }

                return true;
            }

            if (addToAuditTrail)
            {
                EnhancedSecurity.AddAuditTrailEntryOperation("ApprovedFolderValidate",
                    $"Validation failed, file: {path} is not located in approved folder {approvedFolder}");
            }

            return false;
        }

        /// <summary>
        /// Returns null or an empty string when the source is acceptable; otherwise it returns the
        /// message describing why the import is blocked. Structural file checks run before any
        /// security rules.
        /// </summary>
        public static string ValidateImportSource(ImportSource source, bool isMeasurementsImport, bool addToAuditTrail = false)
        {
            var validateAsFileResult = ValidateIsFileImportSource(source);
            if (!string.IsNullOrEmpty(validateAsFileResult))
            {
                return validateAsFileResult;
            }

            return ValidateFiles(source, isMeasurementsImport, addToAuditTrail);
        }

        private static string ValidateIsFileImportSource(ImportSource source)
        {
            try
            {
                // A single source must name an existing file. A multi-file source must be
                // non-empty and all one extension.
                if (source.IsSingle)
                {
                    return string.IsNullOrEmpty(source.FilePath)
                        ? "Please provide a valid path to a folder."
                        : File.Exists(source.FilePath)
                            ? string.Empty
                            : "This path does not exist. Please provide a valid path.";
                }

                var filePaths = source.EnumerateFiles().ToArray();
                if (!filePaths.Any())
                {
                    return "Files list is empty, please provide valid paths to files.";
                }

                var extension = Path.GetExtension(filePaths.FirstOrDefault());
                // Extension comparison is ordinal and case-sensitive, so "a.CSV" and "b.csv" count
                // as different formats.
                if (filePaths.Any(x => !Path.GetExtension(x).Equals(extension)))
                {
                    return "All files must be of the same format.";
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                DesktopLogger.Write.Error("An error occurred while validating files list.", ex);
                return "An error occurred while validating files list." + ex.Message;
            }
        }

        private static string ValidateFiles(ImportSource source, bool isMeasurementsImport, bool addToAuditTrail)
        {
            // With enhanced security off, or without the licence feature checked next, all
            // permission rules are skipped and the import is allowed.
            if (!EnhancedSecurity.Client.IsEnabled)
            {
                return null;
            }

            if (!MADLicense.Instance.CurrentLicenseHasFeature(128))
            {
                // If not licensed for MIS import, we cannot check import permissions. Allow import to proceed.
                return null;
            }

            string error;
            // Approved-folder rules apply to measurement and non-measurement imports alike and are
            // checked before the data-type permissions.
            if (!ValidateApprovedFolderImportPermissions(source.EnumerateFiles(), addToAuditTrail, out error))
            {
                return error;
            }

            if (isMeasurementsImport)
            {
                if (!EnhancedSecurity.CanPerformOperation(Operations.ImportMeasurement, addToAuditTrail))
                {
                    return "Measurements import is not allowed.";
                }

                // Rejects measurement files whose last write time is earlier than their creation
                // time, or later by more than the configured number of seconds. Example: with 5
                // seconds, a file last written 3 s after creation passes, one written 10 s after
                // is blocked.
                if (EnhancedSecurity.CanPerformOperation(Operations.ImportMeasurementRequiresNoModification, false))
                {
                    if (addToAuditTrail)
                    {
                        EnhancedSecurity.AddAuditTrailEntryOperation(Operations.ImportMeasurementRequiresNoModification);
                    }


                    var ignoredFileModificationDuration =
                        TimeSpan.FromSeconds(LocalSettingsProvider.IgnoredFileModificationDuration);
                    foreach (var fileInfo in source.EnumerateFiles().Select(f => new FileInfo(f)))
                    {
                        var creationDuration = fileInfo.LastWriteTimeUtc.Subtract(fileInfo.CreationTimeUtc);
                        if (creationDuration < TimeSpan.Zero || creationDuration > ignoredFileModificationDuration)
                        {
                            return string.Format("{0} was modified after creation and cannot be imported.", fileInfo.Name);
                        }
                    }
                }

                // When certification is required, its outcome is returned directly and ends
                // validation; the final null is not reached.
                if (EnhancedSecurity.CanPerformOperation(Operations.ImportMeasurementRequiresCertification, false))
                {
                    if (addToAuditTrail)
                    {
                        EnhancedSecurity.AddAuditTrailEntryOperation(Operations.ImportMeasurementRequiresCertification);
                    }

                    return DataCertification.ValidateFiles(source.EnumerateFiles());
                }
            }
            else if (!EnhancedSecurity.CanPerformOperation(Operations.ImportNonMeasurement, addToAuditTrail))
            {
                return "Non-measurements import is not allowed.";
            }

            return null;
        }

        /// <summary>
        /// Passes when security is off or the user may import from any folder. Otherwise it needs
        /// the approved-folder permission, a configured folder, and every file inside it. Each
        /// failure sets a user-facing message in error.
        /// </summary>
        private static bool ValidateApprovedFolderImportPermissions(
            IEnumerable<string> filePaths,
            bool addToAuditTrail,
            out string error)
        {
            // error starts as empty rather than null, so a passing check leaves an empty string.
            error = string.Empty;

            if (!EnhancedSecurity.Client.IsEnabled)
            {
                return true;
            }

            if (EnhancedSecurity.CanPerformOperation(Operations.ImportFromAnyFolder, false))
            {
                if (addToAuditTrail)
                {
                    EnhancedSecurity.AddAuditTrailEntryOperation(Operations.ImportFromAnyFolder);
                }

                return true;
            }

            if (!EnhancedSecurity.CanPerformOperation(Operations.ImportFromApprovedFolder, addToAuditTrail))
            {
                error = "Import is blocked because the User does not have permission to import. Please contact the administrator.";
                if (addToAuditTrail)
                {
                    EnhancedSecurity.AddAuditTrailEntryOperation("ApprovedFolderValidate", "Import is blocked because the User does not have permission to import from approved folder");
                }

                return false;
            }

            if (!Security.Registry.UseApprovedImportFolder || string.IsNullOrEmpty(Security.Registry.ApprovedImportFolder))
            {
                error = "Import is blocked because the Approved Folder for import has not been specified. Please contact the administrator.";
                if (addToAuditTrail)
                {
                    EnhancedSecurity.AddAuditTrailEntryOperation("ApprovedFolderValidate",
                        "Import is blocked because the Approved Folder for import has not been specified.");
                }

                return false;
            }

            var files = filePaths.ToList();
            // All uses short-circuit, so auditing stops at the first file outside the folder. The
            // plural wording depends only on how many files were supplied.
            if (!files.All(f => IsPathInApprovedFolder(f, addToAuditTrail)))
            {
                EnhancedSecurity.CanPerformOperation(Operations.ImportFromAnyFolder, true);
                error = $"Import is blocked because {(files.Count >= 2 ? "one or several files are" : "file is")} not in Approved Folder";
                return false;
            }

            return true;
        }

        #endregion

        #region MetaData

        /// <summary>
        /// Single-file metadata import uses no plate prefix; the multi-file overload below numbers
        /// each file as a plate.
        /// </summary>
        public static IEnumerable<MetaData> ImportMetaDataFromFile(string fullPath, ImportMeta[] meta, ImportParseSettings parseSettings)
        {
            return ImportMetaDataFromFiles(new[] { fullPath }, meta, parseSettings, false);
        }

        public static IEnumerable<MetaData> ImportMetaDataFromFiles(IEnumerable<string> files, ImportMeta[] meta, ImportParseSettings parseSettings)
        {
            return ImportMetaDataFromFiles(files, meta, parseSettings, true);
        }

        /// <summary>
        /// Lazy iterator: conversion, reading and clean-up run only as the caller enumerates.
        /// Converted files are deleted only if enumeration reaches the end.
        /// </summary>
        private static IEnumerable<MetaData> ImportMetaDataFromFiles(
            IEnumerable<string> files,
            ImportMeta[] meta,
            ImportParseSettings parseSettings,
            bool isPlateImport)
        {
            var paths = files.ToList();
            if (parseSettings != null)
            {
                // When parse settings are given, the list is replaced by converted files. The
                // clean-up loop below later deletes these, not the caller's originals.
                ParseCellsConverter.Convert(paths, parseSettings, out paths);
            }

            // Formatting an empty pattern yields an empty prefix, so single-file imports get
            // unprefixed names.
            var plateFormat = isPlateImport ? "Plate {0}" : "";
            var plateCount = 1;

            foreach (var path in paths)
            {
                var plateOffset = string.Format(plateFormat, plateCount);
                foreach (var metaImport in meta)
                {
                    var mergedName = plateOffset + metaImport.Name;
                    // Example: plate 2 with a meta named "Sample ID" gives merged name "Plate
                    // 2Sample ID" and metadata name "Plate2SampleID". The display name stays
                    // "Sample ID" and the prefix is passed separately.
                    var metadataName = Regex.Replace(mergedName, " ", "");
                    var importValue = ImportCellsFirstValueAsString(path, metaImport.Selection);
                    yield return MetaDataHelper.AppendNamePrefix(new MetaData(metaImport.Name, metadataName.Replace(" ", ""), importValue), plateOffset);
                }

                plateCount++;
            }

            if (parseSettings != null)
            {
                // Deletion failures are swallowed so one locked temp file does not interrupt the
                // rest or surface to the caller.
                foreach (var file in paths)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Created inside the temporary import domain and reached through a proxy, so the import
        /// method itself runs in that domain.
        /// </summary>
        internal class RemoteImporter : MarshalByRefObject
        {
            public ImportResult<double> DelegateImport(
                IImportMethodProvider provider,
                ImportMethodRef methodRef,
                ImportSource source,
                ImportContext context)
            {
                // The provider resolves the method reference to an instance inside the import
                // domain. Multi-file sources go to ImportMultipleFiles, single ones to Import.
                var methodInstance = provider.GetImportMethod(methodRef);
                if (!source.IsSingle)
                {
                    return methodInstance.ImportMultipleFiles(source.FilePaths, context);
                }
                return methodInstance.Import(source.FilePath, context);
            }
        }

        /// <summary>
        /// Returns only the first cell value of the selection, or null when it yields none.
        /// </summary>
        private static string ImportCellsFirstValueAsString(string path, string selection)
        {
            return ImportCellsHelper.ImportCellsAsString(path, selection).FirstOrDefault();
        }

        private static ImportResult<double> ImportWithMethod(
            ImportMethodRef method,
            ImportSource source,
            ImportContext context,
            out bool throwError)
        {
            // Starts as true so that a normal return, success or not, and any unrecognised
            // exception let the caller try the next method.
            throwError = true;
            AppDomain domain = null;
            // The caller's config is saved here and restored in finally, because the
            // method-specific config below overwrites the shared context object.
            var contextConfig = context != null ? context.Config : string.Empty;
            if (context != null)
            {
                context.Config = GetMethodContextConfig(contextConfig, method);
            }

            try
            {
                DesktopLogger.Write.Debug("Creating a separate domain for importing...");
                // Each attempt gets a new domain with the current evidence and setup, so whatever
                // the method loads is discarded when the domain is unloaded in finally.
                domain = AppDomain.CreateDomain(
                    "ImportDomain",
                    AppDomain.CurrentDomain.Evidence,
                    AppDomain.CurrentDomain.SetupInformation);

                var remoteImporter = typeof(RemoteImporter);

                var delegateImporter =
                    (RemoteImporter)domain.CreateInstanceAndUnwrap(remoteImporter.Assembly.FullName,
                        remoteImporter.FullName);

                var result = delegateImporter.DelegateImport(_instance, method, source, context);

                DesktopLogger.Write.Debug($"{method.TypeName} Import completed. Is success: {result.Success}. Error message: {result.ErrorMessage}");
                if (result.Success)
                {
                    // Only successful imports are audited, as measurement or non-measurement by
                    // the same rule as validation: a null context counts as measurement.
                    EnhancedSecurity.AddAuditTrailEntryOperation((context is null || (context is not null && context.DataType == DataType.Measurement)) ? Operations.ImportMeasurement : Operations.ImportNonMeasurement,
                        $"Imported {result.ImportedType} from {string.Join(";", source.EnumerateFiles())}");
                }

                return result;
            }
            catch (CustomImportMessageException exc)
            {
                // The recognised exceptions below each map to a specific result type and set
                // throwError to false, so the caller's loop stops and reports that answer.
                throwError = false;
                return new CustomImportMessageResult<double>(exc.Message);
            }
            catch (MeasurementsIncompatibleException exc)
            {
                throwError = false;
                return new MeasurementsIncompatibleResult<double>(exc.Message, method.Method, exc.ActualMeasurements,
                    exc.MethodName);
            }
            catch (DimensionsNotRecognizedException exc)
            {
                throwError = false;
                return new DimensionsRequiredImportResult<double>(exc.Message, method.Method);
            }
            catch (AmbiguousImportScriptException exc)
            {
                throwError = false;
                return new AmbiguousImportScriptImportResult<double>(exc.ImportScriptFilePaths, method.Method);
            }
            catch (RequiredComponentMissingException exc)
            {
                DesktopLogger.Write.Error("MIS import failed due to missing COM assemblies.", exc);
                throwError = false;
                return
                    new MisInvalidConfigurationImportResult<double>(
                        "NormeRex Desktop was installed with a WorkOut Side-By-Side installation, however, WorkOut has since been removed. Please re-install NormeRex Desktop to restore removed functionality and try again.");
            }
            catch (AccessViolationException exc)
            {
                DesktopLogger.Write.Error("MIS import failed due to COM assemblies version issue.", exc);
                throwError = false;
                return
                    new MisInvalidConfigurationImportResult<double>(
                        "An older version of WorkOut has been installed which has replaced a shared component (MImports) with an incompatible version. To resolve this, please re-install NormeRex Desktop to update this shared component and then try again.");
            }
            catch (Exception exc)
            {
                // Any other exception is logged and turned into a generic failed result, leaving
                // throwError true so the next method is tried.
                DesktopLogger.Write.Error("Import method " + method.Method + " failed to import data.", exc);
                return new ImportResult<double>(exc.Message, ImportMethod.Default);
            }
            finally
            {
                // Restoration runs before unloading so the caller always gets its original config
                // back, even after an exception.
                if (context != null)
                {
                    context.Config = contextConfig;
                }

                if (domain != null)
                {
                    AppDomain.Unload(domain);
                    DesktopLogger.Write.Debug("Import domain unloaded.");
                }
            }
        }

        /// <summary>
        /// For the MisUtility method, the incoming string is parsed and a new config is built from
        /// only its import script path. Every other method receives the string unchanged.
        /// </summary>
        private static string GetMethodContextConfig(string configString, ImportMethodRef method)
        {
            if (method.Method == ImportMethod.MisUtility)
            {
                var defaultConfig = new MISConfig(configString, false);
                var methodConfig = new MISConfig(defaultConfig.ImportScriptFilePath, false);
                return methodConfig.ToString();
            }

            return configString;
        }

        /// <summary>
        /// Returns an empty string on any write failure, which Import checks to return a failed
        /// result without attempting an import.
        /// </summary>
        private static string GenerateTemporaryFile(string content)
        {
            try
            {
                var tempFilePath =
                    FilePathHelper.Instance.GenerateTemporaryFilePath(".txt", "RawData");
                File.WriteAllText(tempFilePath, content);
                return tempFilePath;
            }
            catch (Exception exc)
            {
                DesktopLogger.Write.Error("Failed to generate temp file for import content.", exc);
                return string.Empty;
            }
        }

        #endregion

        /// <summary>
        /// True only when the measurements describe exactly one matrix and that matrix is of the
        /// plate type.
        /// </summary>
        public static bool GetIsMeasurementsCompatibleWithFallbackImport(SupportedMeasurements measurements)
        {
            return measurements.Matrices.Length == 1 &&
                   measurements.Matrices[0].Type == assayMatrixType.plate;
        }
    }
}
