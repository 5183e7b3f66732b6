/*
 * Checks, resolves and initializes the folder that holds assay data, and lets the user move it to
 * a new path. Initialize first resolves the target path: the security manager's root comes first,
 * then the user's stored path, which defaults to a NormeRex folder under the personal documents
 * folder. It accepts that path when it matches the configured root and has subfolders, and
 * otherwise initializes data there. SetDataRoot initializes a new path, stores it and writes an
 * audit entry. Both run inside HandleMigrationErrors, which logs any exception, turns it into a
 * DataMigrationReport and shows a message box when the report has errors.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Configuration
{
    public class AssayDataConfigurator : IAssayDataConfigurator
    {
        private readonly IAssayData assayData;
        /// <summary>
        /// Supplied as enhancedSecurity; it gives an overriding root folder and records audit trail
        /// entries.
        /// </summary>
        private readonly ISecurityManagerClient security;
        private readonly IProtectedFileOperations fileOperations;
        private readonly ILocalSettingsProvider localSettingsProvider;
        private readonly IMessageBoxManager messageBoxManager;
        private readonly ILog log;

        /// <summary>
        /// Appended to the user's personal documents folder to form the default data root.
        /// </summary>
        private const string UserDataRootFolderName = "NormeRex";

        /// <summary>
        /// Used as the caption of both message boxes this class shows.
        /// </summary>
        private const string CaptionText = "Data Configuration";

        /// <summary>
        /// Every dependency is required; a null argument throws ArgumentNullException naming that
        /// parameter.
        /// </summary>
        public AssayDataConfigurator(IAssayData assayData, ILocalSettingsProvider localSettingsProvider,
            IMessageBoxManager messageBoxManager, ISecurityManagerClient enhancedSecurity, 
            IProtectedFileOperations fileOperations, ILog log)
        {
            if (messageBoxManager == null)
            {
                throw new ArgumentNullException("messageBoxManager");
            }

            this.assayData = assayData ?? throw new ArgumentNullException("assayData");
            this.localSettingsProvider = localSettingsProvider ?? throw new ArgumentNullException("localSettingsProvider");
            this.messageBoxManager = messageBoxManager ?? throw new ArgumentNullException("messageBoxManager");
            security = enhancedSecurity ?? throw new ArgumentNullException("enhancedSecurity");
            this.fileOperations = fileOperations ?? throw new ArgumentNullException("fileOperations");
            this.log = log ?? throw new ArgumentNullException("log");
        }
        private IAssayData AssayData
        {
            get { return assayData; }
        }
        private ISecurityManagerClient Security
        {
            get { return security; }
        }
        private IProtectedFileOperations FileOperations
        {
            get { return fileOperations; }
        }

        private ILocalSettingsProvider LocalSettingsProvider
        {
            get { return localSettingsProvider; }
        }
        private IMessageBoxManager MessageBoxManager
        {
            get { return messageBoxManager; }
        }
        private ILog Log
        {
            get { return log; }
        }

        public DataMigrationReport Initialize(Window ownerWindow)
        {
            Func<DataMigrationReport> dataRootOperation = () =>
            {
                var resolvedPath = ResolveDataRootFolder();

                if (IsDataRootValid(resolvedPath, ownerWindow))
                {
                    return DataMigrationReport.Success();
                }

                // Cleared before initialization so that, if InitDataRoot throws, the root stays
                // unconfigured and the next Initialize will not accept it.
                AssayData.IsDataRootConfigured = false;

                // Reached when the root is unconfigured, differs from the resolved path, or is a
                // local path without subfolders, and also when the user presses Yes for a network
                // folder.
                return CreateDataRootPath(resolvedPath);
            };

            return HandleMigrationErrors(dataRootOperation, ownerWindow);
        }

        public DataMigrationReport SetDataRoot(string path, Window ownerWindow)
        {
            Func<DataMigrationReport> setDataRootPath = () =>
            {
                // Compared with the current DataRootFilePath, so choosing the root already in use
                // does no work and writes no audit entry.
                if (IsSamePath(path))
                {
                    return DataMigrationReport.Success();
                }

                // Runs first so that the stored user path and the audit entry are written only
                // when initialization does not throw.
                CreateDataRootPath(path);
                AssayData.UsersDataRootFilePath = path;

                Security.AddAuditTrailEntryOperation( Operations.Edit,
                    "Data Root Folder Path updated: " + path);

                return DataMigrationReport.Success();
            };

            return HandleMigrationErrors(setDataRootPath, ownerWindow);
        }

        /// <summary>
        /// Checks run in order and the first one that decides returns. Example: a configured,
        /// matching path that Paths.IsNetwork accepts but that has no subfolders leads to the
        /// prompt, while the same case on a non-network path returns false at once.
        /// </summary>
        private bool IsDataRootValid(string dataRootPath, Window ownerWindow)
        {
            if (!AssayData.IsDataRootConfigured)
            {
                return false;
            }

            if (!IsSamePath(dataRootPath))
            {
                return false;
            }

            if (DataFolderExists(dataRootPath))
            {
                return true;
            }

            if (!Paths.IsNetwork(dataRootPath))
            {
                return false;
            }

            var doesExist = PromptToReEstablishNetworkFolder(dataRootPath, ownerWindow);

            return doesExist;
        }

        private bool IsSamePath(string dataRootPath)
        {
            // Both sides pass through Paths.Normalize before an ordinal comparison that ignores
            // case, so paths that differ only in letter case count as the same.
            var currentPath = Paths.Normalize(AssayData.DataRootFilePath, true);
            dataRootPath = Paths.Normalize(dataRootPath, true);

            var result = string.Equals(currentPath, dataRootPath, StringComparison.OrdinalIgnoreCase);

            return result;
        }

        private bool PromptToReEstablishNetworkFolder(string dataRootPath, Window ownerWindow)
        {
            bool isValid;
            // Loops until the folder is found. No checks access again, Yes gives up and returns
            // false so the caller initializes a new folder there, and Cancel throws.
            do
            {
                var result = ShowMessageBox(dataRootPath, ownerWindow);
                if (result == MessageBoxResult.Cancel)
                {
                    // This plain Exception reaches HandleMigrationErrors and falls to the default
                    // case, so it is reported as a failure with the generic initialization prefix.
                    throw new Exception($"The Assay Data folder {dataRootPath} is not accessible.");
                }

                if (result == MessageBoxResult.Yes)
                {
                    return false;
                }

                isValid = DataFolderExists(dataRootPath);
            } 
            while (!isValid);

            return true;
        }

        private MessageBoxResult ShowMessageBox(string dataRootPath, Window ownerWindow)
        {
            // The button meanings in this text match how PromptToReEstablishNetworkFolder handles
            // each result.
            var result = MessageBoxManager.Show($"Your Assay Data folder {dataRootPath} does not exist or is not " +
                                                "accessible at the moment. Do you wish to create a new folder at " +
                                                "this location?\r\nPress Yes to initialize the folder with Precanned files.\r\n" +
                                                "Press No to check the folder access again.\r\n" +
                                                "Press Cancel to close the application.", 
                                                CaptionText, MessageBoxButton.YesNoCancel, 
                                                MessageBoxImage.Exclamation, 
                                                ownerWindow);

            return result;
        }

        private string ResolveDataRootFolder()
        {
            // An empty stored path is replaced with the default and saved back, so later reads see
            // the default.
            if (string.IsNullOrEmpty(AssayData.UsersDataRootFilePath)) 
            {
                AssayData.UsersDataRootFilePath = GetDefaultUserDataRoot();
            }

            // A non-null root from the security manager takes precedence, but the stored user path
            // is left unchanged.
            var userRoot = Security.GetResolvedRootFolder() ?? AssayData.UsersDataRootFilePath;

            return userRoot;
        }

        private static string GetDefaultUserDataRoot()
        {
            var result = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                UserDataRootFolderName);
            return result;
        }

        private bool DataFolderExists(string dataRootPath)
        {
            // Runs the check through the protected file operations. A directory that exists but
            // has no subdirectories counts as absent, so an empty folder makes Initialize treat
            // the root as invalid.
            var result = FileOperations.Execute(x =>
            {
                if (Directory.Exists(x))
                {
                    return Directory.EnumerateDirectories(x).Any();
                }
                    
                return false;
            }, dataRootPath);

            return result;
        }

        private DataMigrationReport HandleMigrationErrors(Func<DataMigrationReport> migrationOperation, Window ownerWindow)
        {
            try
            {
                // Exceptions from the operation are logged, mapped to a report and shown to the
                // user instead of propagating to the caller.
                migrationOperation();

                return DataMigrationReport.Success();
            }
            catch (Exception generalException)
            {
                var report = HandleMigrationError(generalException);
                DisplayMigrationReport(report, ownerWindow);

                return report;
            }
        }

        private DataMigrationReport CreateDataRootPath(string dataRootPath)
        {
            // Initialization runs before any state changes, so the path and the configured flag
            // are recorded only if InitDataRoot does not throw.
            FileOperations.Execute(rootPath => AssayData.InitDataRoot(rootPath), dataRootPath);

            AssayData.DataRootFilePath = dataRootPath;
            AssayData.IsDataRootConfigured = true;
            // Resets the last browse folder for measurements to empty whenever a root is
            // initialized.
            LocalSettingsProvider.LastSelectedMeasurementsBrowseFolder = "";

            return DataMigrationReport.Success();
        }

        private DataMigrationReport HandleMigrationError(Exception generalException)
        {
            // Every exception is logged before it is classified.
            Log.Error("HandleMigrationError:", generalException);

            DataMigrationReport report;

            // Warnings give a report with errors, and user-message exceptions keep their own
            // message. Reflection wrappers report the inner exception's message, or an empty
            // string when there is none. Anything else gets a generic prefix.
            switch (generalException)
            {
                case DataConfigurationWarningException _:
                    report = DataMigrationReport.WithErrors(generalException.Message);
                    break;

                case ApplicationUserMessageException _:
                    report = DataMigrationReport.Failure(generalException.Message);
                    break;

                case TargetInvocationException _:
                    var message = generalException.InnerException?.Message ?? "";
                    report = DataMigrationReport.Failure(message);
                    break;

                default:
                    report = DataMigrationReport.Failure("Assay data folder initialization has failed. " + generalException.Message);
                    break;
            }

            return report;
        }

        private void DisplayMigrationReport(DataMigrationReport report, Window ownerWindow)
        {
            // Nothing is shown for a report without errors.
            if (!report.HasErrors)
            {
                return;
            }

            // Fatal reports use the error icon and all others the warning icon.
            MessageBoxManager.Show("Data configuration completed with errors. " + report.ErrorMessage, CaptionText,
                MessageBoxButton.OK, report.IsFatal ? MessageBoxImage.Error : MessageBoxImage.Warning, ownerWindow);
        }
    }
}
