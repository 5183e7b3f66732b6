/*
 * Lets a wizard user choose where results or export files are written: either the default location
 * from TargetPathManager or a custom folder and file name edited through FilePathMacroSelection.
 * InitForPackageName or InitForExport must run first. That call sets the export mode in the base
 * class, loads the current path from the results naming config or from the export configuration,
 * and marks the destination as default when both folder and file name equal the default.
 * ValidateOnSubmit then returns the default path, the trimmed custom path (optionally after
 * test-creating a file there), or null after showing an error box. IsDefaultDestination and
 * IsCustomDestination are two views of the same flag.
 */
using System;
using System.Diagnostics;
using NormeRex.Data.Xml;
using NormeRex.Macro.Desktop;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Packages;
using NormeRex.Desktop.Dialogs;

namespace NormeRex.Desktop.Wizard.Steps
{
    public class TemplatedDestinationViewModel : TemplatedPathSelectionViewModel
    {
        #region Constructors

        public TemplatedDestinationViewModel(IDependencyContainer container)
            : base(container)
        {
            _provider = Container.Resolve<IResultsNamingProvider>();
            _settingsProvider = Container.Resolve<IAssayData>();
            _fileOperations = Container.Resolve<IProtectedFileOperations>();
            _messageBoxManager = Container.Resolve<IMessageBoxManager>();
            _targetPathManager = Container.Resolve<TargetPathManager>();

            // Starting values only: Init later sets IsDefaultDestination from the loaded path.
            IsDefaultDestination = true;
            IsTestSettings = true;
            FilePathMacroSelection = new FilePathMacroSelectionViewModel(Container);
        }

        #endregion Constructors
        #region Private Properties

        private IResultsNamingProvider ResultsNamingProvider
        {
            get { return _provider; }
        }

        private IAssayData AssayData
        {
            get
            {
                return _settingsProvider;
            }
        }


        private TargetPathManager TargetPathManager
        {
            get { return _targetPathManager; }
        }

        private IProtectedFileOperations FileOperations
        {
            get { return _fileOperations; }
        }

        private IMessageBoxManager MessageBoxManager
        {
            get { return _messageBoxManager; }
        }

        #endregion Private Properties

        #region Public Properties

        public FilePathMacroSelectionViewModel FilePathMacroSelection { get; set; }

        private ResultsExport Configuration { get; set; }

        public bool IsAppendNumberToFileName
        {
            get { return _isAppendNumberToFileName; }
            set
            {
                _isAppendNumberToFileName = value;
                RaisePropertyChanged("IsAppendNumberToFileName");
            }
        }

        /// <summary>
        /// Reads and writes the inverse of the default flag, so both properties always agree.
        /// </summary>
        public bool IsCustomDestination
        {
            get { return !_isDefaultDestination; }
            set
            {
                IsDefaultDestination = !value;
                RaisePropertyChanged("IsCustomDestination");
                RaisePropertyChanged("Filename");
                RaisePropertyChanged("Folder");
            }
        }

        public bool IsDefaultDestination
        {
            get { return _isDefaultDestination; }
            set
            {
                _isDefaultDestination = value;
                RaisePropertyChanged("IsDefaultDestination");
                RaisePropertyChanged("IsCustomDestination");
                RaisePropertyChanged("Filename");
                RaisePropertyChanged("Folder");
            }
        }

        /// <summary>
        /// Depends on IsOpenedAsExport, which is only set once Init has run.
        /// </summary>
        public string Description
        {
            get { return IsOpenedAsExport ? "Please specify the export destination:" : "Please specify the destination for results files:"; }
        }

        public bool IsTestSettings
        {
            get
            {
                return _isTestSettings;
            }
            set
            {
                _isTestSettings = value;
                RaisePropertyChanged("IsTestSettings");
            }
        }

        public string TestDescription
        {
            get { return IsOpenedAsExport ? "Test settings when Next is clicked" : "Test settings when OK is clicked"; }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Non-export mode with no configuration and denyExportAnyFolder false, so any folder is
        /// allowed.
        /// </summary>
        public void InitForPackageName()
        {
            Init(false, null, false);
        }

        public void InitForExport(ResultsExport contextConfiguration, bool denyExportAnyFolder)
        {
            Init(true, contextConfiguration, denyExportAnyFolder);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Export mode reads Configuration.Destination, so contextConfiguration must be non-null
        /// when isExport is true.
        /// </summary>
        private void Init(bool isExport, ResultsExport contextConfiguration = null, bool denyExportAnyFolder = false)
        {
            base.Init(isExport);

            Configuration = contextConfiguration;
            var filePath = isExport
                ? Configuration.Destination
                : ResultsNamingProvider.GetOrCreateResultsNamingConfig(true);

            var defaultFilePath = GetDefaultFilePath(isExport);

            // Exact string equality on both parts: a path that differs from the default only in
            // letter case counts as custom.
            IsDefaultDestination = defaultFilePath.Folder == filePath.Folder && defaultFilePath.FileName == filePath.FileName;
            // The first argument is the inverse of the deny flag, so denyExportAnyFolder true
            // passes false.
            FilePathMacroSelection.Init(!denyExportAnyFolder, filePath.Folder, filePath.FileName, isExport);
        }

        private FilePath GetDefaultFilePath(bool isExport)
        {
            return isExport ? TargetPathManager.GetDefaultReportsFilePathMacro() : TargetPathManager.GetDefaultResultsFilePathMacro();
        }

        public void OpenDefaultDestinationFolder()
        {
            // The folder path is handed to the shell through Process.Start, which opens it.
            Process.Start(IsOpenedAsExport
                ? new ProcessStartInfo(AssayData.ReportsFolderPath)
                : new ProcessStartInfo(AssayData.ResultsFolderPath));
        }

        /// <summary>
        /// Returns null whenever validation or the test fails, after the user has been shown the
        /// reason.
        /// </summary>
        public FilePath ValidateOnSubmit()
        {
            if (IsCustomDestination)
            {
                if (FilePathMacroSelection.HasErrors)
                {
                    var diag = MessageBoxManager.Show("Please fix error described below and try again:\r\n\r\n" + FilePathMacroSelection.Error,
                        "Export Wizard",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Hand);
                    return null;
                }
            }
            // The default path is returned without running the creation test, even when
            // IsTestSettings is on.
            if (!IsCustomDestination)
                return IsOpenedAsExport
                    ? TargetPathManager.GetDefaultReportsFilePathMacro()
                    : TargetPathManager.GetDefaultResultsFilePathMacro();

            var filePath = ConstructedFilePathMacro();

            if (IsTestSettings)
            {
                string error;
                if (!Test(filePath, out error))
                {
                    var diag = MessageBoxManager.Show("Failed to test destination settings. Please fix error described below and try again:\r\n\r\n   " + error,
                        "Export Wizard",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Hand);
                    return null;
                }
            }

            return filePath;
        }

        /// <summary>
        /// Any exception from building the path or checking file creation is logged and reported
        /// through errorMessage with a false result.
        /// </summary>
        private bool Test(FilePath filePath, out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                string testFilepath = BuildFilePath(filePath);
                // CheckFileCreation is run through the protected file operations wrapper on the
                // unique path built for the chosen output type.
                FileOperations.Execute(TargetPathManager.CheckFileCreation, testFilepath);
                return true;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                Log.Error("Failed to test destination settings.", e);
            }
            return false;
        }

        /// <summary>
        /// Non-export mode always uses the results extension. In export mode, a target type not
        /// listed here gets an empty extension.
        /// </summary>
        private string GetExtensionByOutputType()
        {
            if (!IsOpenedAsExport)
                return ".assay-results";

            switch (Configuration.TargetType)
            {
                case ResultsExportTargetType.PDF:
                    return ".pdf";
                case ResultsExportTargetType.XlsWorkbook:
                    return ".xls";
                case ResultsExportTargetType.XlsxWorkbook:
                    return ".xlsx";
                case ResultsExportTargetType.XML:
                    return ".xml";
                default:
                    return string.Empty;
            }
        }

        private string BuildFilePath(FilePath filePath)
        {
            // The last argument is the inverse of IsAppendNumberToFileName, so the two settings
            // pull in opposite directions.
            return TargetPathManager.GetUniqueFilePath(filePath, GetExtensionByOutputType(), GetFolderMacros(),
                !IsAppendNumberToFileName);
        }

        private FilePath ConstructedFilePathMacro()
        {
            // Leading and trailing whitespace is dropped from both parts. The selection's Folder
            // and Filename must be non-null here.
            return new FilePath()
            {
                Folder = FilePathMacroSelection.Folder.Trim(),
                FileName = FilePathMacroSelection.Filename.Trim(),
            };
        }

        #endregion Private Methods

        #region Private Fields

        private readonly IResultsNamingProvider _provider;
        private readonly IAssayData _settingsProvider;
        private readonly IProtectedFileOperations _fileOperations;
        private readonly IMessageBoxManager _messageBoxManager;
        private readonly TargetPathManager _targetPathManager;

        private bool _isDefaultDestination;
        private bool _isAppendNumberToFileName;
        private bool _isTestSettings;
        #endregion Private Fields
    }
}
