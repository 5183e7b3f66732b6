using System;
using System.IO;
using System.Linq;
using System.Windows;
using FolderSelectionDialog;
using Microsoft.Win32;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop
{
    /// <summary>
    /// Implementation of the desktop IFileDialog interface that is secured.
    /// </summary>
    /// <seealso cref="NormeRex.PlugIns.Desktop.IFileDialog" />
    public class SecuredFileDialog : IFileDialog
    {
        /// <summary>
        /// Describes where a dialog should start and how it may be accessed. An invalid resolution
        /// has a null path and means the operation must be abandoned.
        /// </summary>
        private class FolderResolution
        {
            private FolderResolution(string path, bool isCustom, bool isImpersonated, bool isValid)
            {
                Path = path;
                IsCustom = isCustom;
                IsImpersonated = isImpersonated;
                IsValid = isValid;
            }

            public static FolderResolution CreateImpersonated(string path, bool isImpersonated)
            {
                return new FolderResolution(path, true, isImpersonated, true);
            }

            public static FolderResolution CreateCustom(string path)
            {
                return new FolderResolution(path, false, false, true);
            }

            public static FolderResolution FromPath(string path)
            {
                return CreateCustom(path);
            }

            public static FolderResolution CreateInvalid()
            {
                return new FolderResolution(null, false, false, false);
            }

            public string Path { get; }
            public bool IsCustom { get; }
            public bool IsImpersonated { get; }
            public bool IsValid { get; }
        }

        private class FileDialogRequest
        {
            private FileDialogRequest(
                FolderResolution resolvedRootFolder,
                bool canBrowse, 
                Window owner,  
                string filter, 
                bool multiSelect, 
                string title)
            {
                CanBrowse = canBrowse;
                Owner = owner;
                Filter = filter;
                MultiSelect = multiSelect;
                Title = title;
                ResolvedRootFolder = resolvedRootFolder;
            }

            public static FileDialogRequest Create(
                FolderResolution resolvedRootFolder,
                bool canSelectRootFolder,
                Window owner, 
                string filter, 
                bool multiSelect, 
                string title)
            {
                return new FileDialogRequest(resolvedRootFolder, canSelectRootFolder, owner, filter, multiSelect, title);
            }

            public FolderResolution ResolvedRootFolder { get; }

            public string RootFolder => ResolvedRootFolder.Path;

            public bool IsCustomFolder => ResolvedRootFolder.IsCustom;

            /// <summary>
            /// Browsing is refused for an approved-folder resolution with credentials, even if the
            /// user may import from any folder. Resolutions from CreateImpersonated have IsCustom
            /// true, so IsCustomFolder here means "came from the approved folder", not "came from
            /// the caller".
            /// </summary>
            public bool AllowsBrowsing => CanBrowse && (!IsCustomFolder || !ResolvedRootFolder.IsImpersonated);
            
            public bool CanBrowse { get; }
            public Window Owner { get; }
            public string Filter { get; }
            public bool MultiSelect { get; }
            public string Title { get; }
        }

        private readonly IDependencyContainer _container;


        /// <summary>
        /// Initializes a new instance of the <see cref="SecuredFileDialog"/> class.
        /// </summary>
        /// <param name="container">Container used to resolve dependencies.</param>
        public SecuredFileDialog(IDependencyContainer container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }


        /// <summary>
        /// Provides access to import validation services.
        /// </summary>
        private IImportValidation _importValidation => _container.Resolve<IImportValidation>();

        /// <summary>
        /// Provides access to assay data services.
        /// </summary>
        private IAssayData _assayData => _container.Resolve<IAssayData>();

        /// <summary>
        /// Provides access to local settings.
        /// </summary>
        private ILocalSettingsProvider _settings => _container.Resolve<ILocalSettingsProvider>();

        /// <summary>
        /// Provides access to the security services.
        /// </summary>
        private ISecurityManagerClient _securityManager => _container.Resolve<ISecurityManagerClient>();

        /// <summary>
        /// Provides access to the message box manager.
        /// </summary>
        private IMessageBoxManager _messageBoxManager => _container.Resolve<IMessageBoxManager>();

        /// <summary>
        /// Provides access to impersonation services.
        /// </summary>
        private IImpersonation _impersonation => _container.Resolve<IImpersonation>();

        /// <summary>
        /// Provides access to protected file operations.
        /// </summary>
        private IProtectedFileOperations _protectedFiles => _container.Resolve<IProtectedFileOperations>();

        /// <summary>
        /// Provides access to the file logger.
        /// </summary>
        private ILog _log => _container.Resolve<ILog>();

        /// <summary>
        /// Opens files within a specific folder using an open file dialog UI. The dialog is optionally secured by
        /// requiring authentication and specifying the approved import folder.
        /// </summary>
        /// <param name="rootFolder">The root folder that files may be browsed and opened from.</param>
        /// <param name="filePaths">[out] The full path names of the selected files.</param>
        /// <param name="owner">Window that owns the dialog.</param>
        /// <param name="filter">The file filter to use to use when asking the user to locate a file to open.</param>
        /// <param name="title">The title to use for the file dialog. If not specified, a default title will
        ///                     be used.</param>
        /// <returns>
        /// True if the user has selected one or more files to open. Otherwise false.
        /// </returns>
        public bool TryOpenFile(string rootFolder, out string[] filePaths, Window owner = null, string filter = null, string title = null)
        {
            // Caller-supplied folders never allow browsing and are not approved-folder
            // resolutions. The secure dialog is therefore used only when security is on and the
            // location is protected.
            var dialogParameters = 
                FileDialogRequest.Create(FolderResolution.CreateCustom(rootFolder), false, owner, filter, true, title);
            return TryOpenFiles(dialogParameters, out filePaths);
        }

        /// <summary>
        /// Presents the user with an open file dialog allow them to locate and select a measurement updates data file
        /// for use importing information into an assay protocol template.
        /// </summary>
        /// <param name="filePath">[out] The path of the selected file.</param>
        /// <param name="owner">Window that owns the dialog.</param>
        /// <param name="filter">The file filter to use to use when asking the user to locate a file to open.</param>
        /// <param name="title">The title to use for the file dialog. If not specified, a default title will
        ///                     be used.</param>
        /// <returns>
        /// True if the user has selected a measurements file within a valid folder. Otherwise false.
        /// </returns>
        public bool TryOpenMeasurementsFile(out string filePath, Window owner = null, string filter = null, string title = null)
        {
            filePath = null;
            // Only the first path is used. Its directory becomes the saved starting folder for the
            // next measurements import, and it is saved only after a successful, non-empty
            // selection.
            var success = TryOpenFiles(out var filePaths, false, owner, filter, title);
            if (success && (filePaths?.Any() ?? false))
            {
                if (!string.IsNullOrEmpty(filePaths[0]))
                {
                    filePath = filePaths[0];
                    _settings.LastSelectedMeasurementsBrowseFolder = System.IO.Path.GetDirectoryName(filePath);
                }
            }

            return success;
        }

        /// <summary>
        /// Presents the user with a dialog allowing them to locate and select a measurement updates data file
        /// for use importing information into an assay protocol template.
        /// </summary>
        /// <param name="filePaths">[out] Paths of the selected file(s).</param>
        /// <param name="owner">Window that owns the dialog.</param>
        /// <param name="filter">The file filter to use to use when asking the user to locate a file to open.</param>
        /// <param name="title">The title to use for the file dialog. If not specified, a default title will
        ///                     be used.</param>
        /// <returns>
        /// True if the user has selected a measurements file within a valid folder. Otherwise false.
        /// </returns>
        public bool TryOpenMeasurementsFile(out string[] filePaths, Window owner = null, string filter = null, string title = null)
        {
            var success = TryOpenFiles(out filePaths, true, owner, filter, title);
            if (success && (filePaths?.Any() ?? false))
            {
                _settings.LastSelectedMeasurementsBrowseFolder = System.IO.Path.GetDirectoryName(filePaths[0]);
            }

            return success;
        }

        private bool TryOpenFiles(out string[] filePaths, bool multiSelect, Window owner = null, string filter = null, string title = null)
        {
            filePaths = null;
            // The permission level is checked before any folder is resolved or shown. A NotAllowed
            // level shows the message produced by the validation service.
            if (!ValidateIsEditMeasurementsUpdates())
            {
                return false;
            }

            var resolvedFolder = TryResolveMeasurementsImportFolder();
            if (!resolvedFolder.IsValid)
            {
                return false;
            }
            
            // Browsing outside the root is allowed only for users with the import-from-any-folder
            // permission. Restricted users stay within the resolved folder.
            var dialogParameters = FileDialogRequest.Create(
                resolvedFolder, _securityManager.CanPerformOperation(Operations.ImportFromAnyFolder, false, false), 
                owner, filter, multiSelect, title);

            return TryOpenFiles(dialogParameters, out filePaths);
        }

        private bool ValidateIsEditMeasurementsUpdates()
        {
            if (_importValidation.GetImportSecurityUserLevel(false, out RichTextMessage message) == ImportPermissionLevel.Forbidden)
            {
                _messageBoxManager.Show(
                    (string)message, 
                    "Forbidden Operation", 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Hand);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any exception during folder resolution is logged and reported to the user. It becomes an
        /// invalid resolution, so the caller returns false instead of throwing.
        /// </summary>
        private FolderResolution TryResolveMeasurementsImportFolder()
        {
            try
            {
                return TryResolveMeasurementsImportFolderInternal();
            }
            catch (Exception e)
            {
                _log.Error("Failed to resolve the import folder for the current configuration.", e);
                _messageBoxManager.Show(
                    "The import folder configuration is invalid. See logs for detailed information.", 
                    "Import Error", 
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);

                return FolderResolution.CreateInvalid();
            }
        }

        private FolderResolution TryResolveMeasurementsImportFolderInternal()
        {
            var rootFolder = _settings.LastSelectedMeasurementsBrowseFolder; 

            // if security is disabled use the last browse folder or the default measurements folder

            if (!_securityManager.IsEnabled)
            {
                var defaultFolder = GetExistingFolderOrNull(rootFolder) ?? 
                                    GetExistingFolderOrNull(_assayData.MeasurementsFolderPath);

                return FolderResolution.FromPath(defaultFolder);
            }

            // the last browse folder is not restored when using explicit user authentication

            rootFolder = _securityManager.ExplicitAuthentication ? 
                null : 
                rootFolder;

            // The approved folder is checked for readability under its own credentials. Trailing
            // separators are trimmed so that a value such as "D:\Approved\" still prefix-matches a
            // saved folder "D:\Approved\Run1".
            var approvedRootFolder = !_securityManager.IsEnabled || string.IsNullOrEmpty(_securityManager.ApprovedImportFolder) ? 
                null :
                _impersonation.Impersonate(
                    _securityManager.ApprovedFolderImpersonation, 
                    GetExistingFolderOrNull, 
                    _securityManager.ApprovedImportFolder)?.TrimEnd(
                        Path.DirectorySeparatorChar, 
                        Path.AltDirectorySeparatorChar);

            // The saved folder counts as inside the approved folder only when an approved folder
            // resolved to a readable path. A case-insensitive prefix test is used, as Windows
            // paths are case-insensitive.
            var rootFolderIsApproved = 
                !string.IsNullOrEmpty(approvedRootFolder) && 
                   (rootFolder?.StartsWith(approvedRootFolder, StringComparison.OrdinalIgnoreCase) ?? false);

            // a last browse folder within the approved folder is checked using the approved folder impersonation credentials

            var impersonatedRootFolder = rootFolderIsApproved ? 
                _impersonation.Impersonate(_securityManager.ApprovedFolderImpersonation, GetExistingFolderOrNull, rootFolder) : 
                GetExistingFolderOrNull(rootFolder);

            // if the user has permission to import from any folder use the last browse folder, the approved measurements
            // folder or a default measurements folder path; if the user may neither import from any folder nor from an
            // approved folder the operation is forbidden

            if (!_securityManager.CanPerformOperation(Operations.ImportFromAnyFolder, false, false) && 
                !_securityManager.CanPerformOperation(Operations.ImportFromApprovedFolder, false, false))
            {
                return FolderResolution.CreateInvalid();
            }

            if (_securityManager.CanPerformOperation(Operations.ImportFromAnyFolder, false, false))
            {
                // if an approved folder with impersonation credentials is configured, let the user choose between
                // the approved folder and the last browse folder

                if (!string.IsNullOrEmpty(approvedRootFolder))
                {
                    // The choice window appears only when the approved folder has credentials.
                    // Without credentials, the approved folder falls through to the default chain
                    // below as an ordinary folder.
                    if (!_securityManager.ApprovedFolderImpersonation.IsEmpty)
                    {
                        var approvedOptionsWindow = _container.Resolve<MeasurementsFolderSelectionDialog>();
                        approvedOptionsWindow.SelectedPathRun.Text = approvedRootFolder;

                        // Closing or cancelling the choice window abandons the import.
                        if (!(approvedOptionsWindow.ShowDialog() ?? false))
                        {
                            return FolderResolution.CreateInvalid();
                        }

                        if (!(approvedOptionsWindow.FolderRadioButton.IsChecked ?? false))
                        {
                            // Choosing the non-approved option never reuses a saved folder that
                            // lies inside the approved folder, since that folder was readable only
                            // under the approved credentials. It falls back to the measurements
                            // folder instead.
                            var rootFolderPath = 
                                (!rootFolderIsApproved ? impersonatedRootFolder : null) ?? 
                                    GetExistingFolderOrNull(_assayData.MeasurementsFolderPath);

                            return FolderResolution.FromPath(rootFolderPath);
                        }

                        return FolderResolution.CreateImpersonated(approvedRootFolder, true);
                    }
                }

                // Fallback order: readable saved folder, then readable approved folder, then
                // readable measurements folder. The result may be null, and the dialog then opens
                // without an initial directory.
                var defaultFolder = 
                    impersonatedRootFolder ?? 
                    GetExistingFolderOrNull(approvedRootFolder) ?? 
                    GetExistingFolderOrNull(_assayData.MeasurementsFolderPath);
                
                return FolderResolution.FromPath(defaultFolder);
            }

            // if we can only import from the approved folder force usage of the approved folder

            if (_securityManager.CanPerformOperation(Operations.ImportFromApprovedFolder, false, false))
            {
                // Users restricted to the approved folder always get it. The configured value is
                // used untrimmed and unchecked here; readability is tested later, and credentials
                // apply only when they are configured.
                return FolderResolution.CreateImpersonated(
                    _securityManager.ApprovedImportFolder, 
                    !_securityManager.ApprovedFolderImpersonation.IsEmpty);
            }

            return FolderResolution.CreateInvalid();
        }

        private string GetExistingFolderOrNull(string folder)
        {
            if (!ValidateIsReadable(folder))
            {
                return null;
            }

            return folder;
        }

        /// <summary>
        /// Opens a single file within a specific folder using an open file dialog UI. The dialog is optionally secured
        /// by requiring authentication and specifying the approved import folder.
        /// </summary>
        /// <param name="rootFolder">The root folder that the file may be browsed and opened from.</param>
        /// <param name="filePath">[out] The full path name of the selected file.</param>
        /// <param name="owner">Window that owns the dialog.</param>
        /// <param name="filter">The file filter to use to use when asking the user to locate a file to open.</param>
        /// <param name="title">The title to use for the file dialog. If not specified, a default title will
        ///                     be used.</param>
        /// <returns>
        /// True if the user has selected a file to open. Otherwise false.
        /// </returns>
        public bool TryOpenFile(string rootFolder, out string filePath, Window owner = null, string filter = null, string title = null)
        {
            filePath = null;
            var dialogParameters = 
                FileDialogRequest.Create(FolderResolution.CreateCustom(rootFolder), false, owner, filter, false, title);
            // A true result guarantees at least one path. The standard dialog returns FileNames on
            // success, and the secure path returns true only for a non-empty array.
            if (!TryOpenFiles(dialogParameters, out var filePaths))
            {
                return false;
            }

            filePath = filePaths[0];
            return true;
        }

        private bool TryOpenFiles(FileDialogRequest parameters, out string[] filePaths)
        {
            var useSecureDialog = RequiresSecureDialog(parameters);
            var rootFolderIsReadable = IsRootFolderReadable(parameters, useSecureDialog);

            return useSecureDialog ?
                TryOpenFilesVisual(parameters, rootFolderIsReadable, out filePaths) :
                TryOpenFilesLegacy(parameters, rootFolderIsReadable, out filePaths);
        }

        /// <summary>
        /// Approved-folder resolutions on the secure path are checked through protected file
        /// operations, because the user's own account may not be able to read them. Every other
        /// folder is checked directly.
        /// </summary>
        private bool IsRootFolderReadable(FileDialogRequest parameters, bool useSecureDialog)
        {
            if (!useSecureDialog || !parameters.IsCustomFolder)
            {
                return ValidateIsReadable(parameters.RootFolder);
            }

            return ValidateIsReadableFolder(parameters.RootFolder);
        }

        private bool RequiresSecureDialog(FileDialogRequest parameters)
        {
            if (_securityManager.IsEnabled)
            {
                if (!parameters.AllowsBrowsing) 
                { 
                    // IsCustomFolder forces the secure dialog for approved-folder resolutions even
                    // when the location is not protected. Caller-supplied folders (IsCustom false)
                    // get it only when the security manager reports them as protected.
                    return _securityManager.IsLocationProtected(parameters.RootFolder) || parameters.IsCustomFolder;
                }
            }

            return false;
        }

        private bool ValidateIsReadableFolder(string rootFolder)
        {
            try
            {
                // Any failure while running under the protected context, including credential
                // errors, is treated as an unreadable folder instead of being propagated.
                return _protectedFiles.Execute(ValidateIsReadable, rootFolder);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A folder counts as readable only if it exists and its file list can be enumerated.
        /// Enumerating the first entry makes Windows check access rights, which Directory.Exists
        /// alone does not. A null or empty path fails the Directory.Exists test.
        /// </summary>
        private bool ValidateIsReadable(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return false;
            }

            try
            {
                var filePath = Directory.EnumerateFiles(folder).FirstOrDefault();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool TryOpenFilesLegacy(
            FileDialogRequest parameters, 
            bool rootFolderIsReadable, 
            out string[] filePaths)
        {
            filePaths = null;

            var fileDialog = new OpenFileDialog
            {
                Multiselect = parameters.MultiSelect,
                CheckFileExists = true,
                CheckPathExists = true,
            };

            // An unreadable root is simply not set as the initial directory, so the standard
            // dialog still opens at its own default location.
            if (rootFolderIsReadable)
            {
                fileDialog.InitialDirectory = parameters.RootFolder;
            }

            if (!string.IsNullOrEmpty(parameters.Filter))
            {
                fileDialog.Filter = parameters.Filter;
            }

            if (!string.IsNullOrEmpty(parameters.Title))
            {
                fileDialog.Title = parameters.Title;
            }

            var success = fileDialog.ShowDialog(parameters.Owner) ?? false;
            if (success)
            {
                filePaths = fileDialog.FileNames;
            }

            return success;
        }

        private bool TryOpenFilesVisual(
            FileDialogRequest parameters, 
            bool rootFolderIsReadable, 
            out string[] filePaths)
        {
            filePaths = null;
            if (rootFolderIsReadable)
            {
                // A cancelled secure dialog yields an empty array rather than null, so the result
                // check below treats both as no selection.
                filePaths = _protectedFiles.Execute(rf => _securityManager.SecureFileDialog.TryOpenFiles(
                    rf,
                    parameters.Owner,
                    parameters.Filter,
                    parameters.Title,
                    parameters.MultiSelect,
                    out var selectedPaths) ? selectedPaths : Array.Empty<string>(), parameters.RootFolder);

                return filePaths != null && filePaths.Length != 0;
            }

            // The secure path never falls back to the standard dialog for an unreadable root. The
            // user is told to contact the administrator instead.
            _messageBoxManager.Show(
                "The directory '" + parameters.RootFolder + "' does not exist or is inaccessible. Please contact the system administrator.",
                "Import Error",
                MessageBoxButton.OK,
                MessageBoxImage.Hand);
            return false;
        }

        /// <summary>
        /// Presents the user with a file saving dialog and returns the absolute path of the file for writing if the
        /// user permits. If security is enabled and the root folder is a protected location, the secured file dialog
        /// of the security manager is used; otherwise a standard save file dialog is displayed.
        /// </summary>
        /// <param name="rootFolder">The root folder path to use as a lower boundary for browsing or file saving.</param>
        /// <param name="filePath">[out] The full path to the file to be written if the user has permission.</param>
        /// <param name="owner">Window that owns the dialog.</param>
        /// <param name="filter">The file filter to use to use when asking the user to locate a file to save.</param>
        /// <param name="title">The title to use for the file dialog. If not specified, a default title will
        ///                     be used.</param>
        /// <param name="fileName">Default file name to use if prompted for a file name. </param>
        /// <returns>
        /// True if the user has selected a file path for saving and has permission for the operation. Otherwise false.
        /// </returns>
        public bool TrySaveFile(
            string rootFolder,
            out string filePath, 
            Window owner = null, 
            string filter = null, 
            string title = null, 
            string fileName = null)
        {
            // The && is evaluated before the conditional operator. The secure dialog is therefore
            // used only when security is on and the folder is protected, and the default file name
            // is not passed to it.
            return _securityManager.IsEnabled && 
                   _securityManager.IsLocationProtected(rootFolder) ? 
                TrySaveFile(rootFolder, out filePath, owner, filter, title) : 
                TrySaveFileLegacy(rootFolder, out filePath, owner, filter, title, fileName);
        }

        private bool TrySaveFile(string rootFolder, out string filePath, Window owner, string filter, string title)
        {
            // The secure save dialog runs under protected file operations for the root folder. A
            // cancelled dialog gives null, which results in false.
            filePath = _protectedFiles.Execute(rf => _securityManager.SecureFileDialog.TrySaveFile(
                rf, owner, filter, title, out var selectedPath) ? selectedPath : null, rootFolder);

            return !string.IsNullOrEmpty(filePath);
        }


        private static bool TrySaveFileLegacy(
            string rootFolder, 
            out string filePath, 
            Window owner, 
            string filter, 
            string title, 
            string fileName)
        {
            filePath = null;
            var fileDialog = new SaveFileDialog
            {
                InitialDirectory = rootFolder,
                CheckPathExists = true,             
            };

            if (!string.IsNullOrEmpty(filter))
            {
                fileDialog.Filter = filter;
            }

            if (!string.IsNullOrEmpty(title))
            {
                fileDialog.Title = title;
            }

            if (!string.IsNullOrEmpty(fileName))
            {
                fileDialog.FileName = fileName;
            }

            var success = fileDialog.ShowDialog(owner) ?? false;
            if (success)
            {
                filePath = fileDialog.FileName;
            }

            return success;
        }
    }
}
