/*
 * Backs a settings screen that describes how a watched folder should start the analysis
 * application for each arriving file. It holds the folder, filter and processing options as
 * bindable properties that raise change notifications, and several setters update related options
 * in a chain. GetSettings maps the chosen use case, or the advanced options, to launch parameters.
 * It serializes them through the arguments operations and returns a configuration source together
 * with the analysis application path. The security client decides whether anonymous, auto-login
 * processing may be switched on.
 */
#nullable enable
namespace NormeRex.Desktop.Controls
{
    using NormeRex.Desktop.Security;
    using System;
    using System.Collections.Generic;
    using GalaSoft.MvvmLight;
    using NormeRex.CommandLine.Desktop;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Reporting;
    using ReportFormat = NormeRex.PlugIns.Reporting.ReportFormat;
    
    public class FolderPollIntegrationViewModel : ObservableObject
    {
        private readonly AnalysisArgumentsOperations argumentsOperations;
        private readonly INormeRexDesktopLocations normeRexDesktopLocations;
        private readonly ISecurityManagerClient security;
    
        private bool isShowViewSnippet;
    
        private string pollingFolder;
        private string fileFilter;
        private bool isIncludeSubFolders;
        private bool isOpenFPollManager;
    
        private FolderPollUseCase selectedFolderPollUseCase;
    
        // Advanced Settings
        private bool isShowAdvanced;
        private bool isIncludeCalc;
        private bool isIncludeExit;
        private bool isIncludePrint;
        private bool isIncludeExportReport;
        /// <summary>
        /// Maps each report format offered in the advanced export list to its display label.
        /// SelectedFileType starts at PDF, so the list has a valid choice before the user picks
        /// one.
        /// </summary>
        private readonly Dictionary<ReportFormat, string> exportReportFileTypes = new Dictionary<ReportFormat, string> { { ReportFormat.PDF, "PDF" }, { ReportFormat.XLSX, "XLSX" }, { ReportFormat.DOCX, "DOCX" }, { ReportFormat.XML, "XML" } };
        private ReportFormat selectedFileType = ReportFormat.PDF;
        private bool isLaunchExportedReport;
    
        // Configuration section
        private string configurationError;
        private bool isConfigurationFailed;
    
        // Initialization section
        private bool isInitializationFailed;
        private string initializationError;
    
        /// <summary>
        /// Maps each preset use case to the description shown to the user. Choosing Advanced does
        /// not select a preset; it reveals the individual options that AnalysisAdvanced reads.
        /// </summary>
        private readonly Dictionary<FolderPollUseCase, string> folderPollUseCases = new Dictionary<FolderPollUseCase, string> {
            { FolderPollUseCase.LaunchImport, "Launch protocol and import data ready for review."},
            { FolderPollUseCase.LaunchImportCalculate, "Launch protocol, import data and calculate results." },
            { FolderPollUseCase.LaunchImportPDF, "Launch protocol, import data, calculate results, create and open PDF then exit." },
            { FolderPollUseCase.LaunchImportXLSX, "Launch protocol, import data, calculate results, create and open XLSX then exit." },
            { FolderPollUseCase.LaunchImportDOCX, "Launch protocol, import data, calculate results, create and open DOCX then exit." },
            { FolderPollUseCase.LaunchImportPrint, "Launch protocol, import data, calculate results, print then exit." },
            { FolderPollUseCase.Advanced, "Advanced..." } };
    
        /// <summary>
        /// Remembers the use case that was selected before anonymous processing was switched on, so
        /// switching it off can restore that choice. If the flag is cleared before it was ever set,
        /// this still holds the enum's default value, and that value becomes the selection.
        /// </summary>
        private FolderPollUseCase modeWhenProcessWithAnonymousAndNotChecked;
        private bool isProcessWithAnonymous;
    
        /// <summary>
        /// Every dependency is required, and a null argument throws ArgumentNullException before
        /// any state is set.
        /// </summary>
        public FolderPollIntegrationViewModel(ISecurityManagerClient security, AnalysisArgumentsOperations argumentsOperations, INormeRexDesktopLocations normeRexDesktopLocations)
        {
            this.security = security ?? throw new ArgumentNullException(nameof(security));
            this.argumentsOperations = argumentsOperations ?? throw new ArgumentNullException(nameof(argumentsOperations));
            this.normeRexDesktopLocations = normeRexDesktopLocations ?? throw new ArgumentNullException(nameof(normeRexDesktopLocations));
        }
    
        private AnalysisArgumentsOperations ArgumentsOperations => this.argumentsOperations;
        private INormeRexDesktopLocations NormeRexDesktopLocations => this.normeRexDesktopLocations;
        private ISecurityManagerClient Security => this.security;
    
        public bool IsShowViewSnippet
        {
            get
            {
                return this.isShowViewSnippet;
            }
    
            set
            {
                this.isShowViewSnippet = value;
                this.RaisePropertyChanged(() => this.IsShowViewSnippet);
            }
        }
    
        public string PollingFolder
        {
            get
            {
                return this.pollingFolder;
            }
    
            set
            {
                this.pollingFolder = value;
                this.RaisePropertyChanged(() => this.PollingFolder);
            }
        }
    
        public string FileFilter
        {
            get
            {
                return this.fileFilter;
            }
    
            set
            {
                this.fileFilter = value;
                this.RaisePropertyChanged(() => this.FileFilter);
            }
        }
    
        public bool IsIncludeSubFolders
        {
            get
            {
                return this.isIncludeSubFolders;
            }
    
            set
            {
                this.isIncludeSubFolders = value;
                this.RaisePropertyChanged(() => this.IsIncludeSubFolders);
            }
        }
    
        public bool IsOpenFPollManager
        {
            get
            {
                return this.isOpenFPollManager;
            }
    
            set
            {
                this.isOpenFPollManager = value;
                this.RaisePropertyChanged(() => this.IsOpenFPollManager);
            }
        }
    
        public Dictionary<FolderPollUseCase, string> FolderPollUseCases => this.folderPollUseCases;
    
        public FolderPollUseCase SelectedFolderPollUseCase
        {
            get
            {
                return this.selectedFolderPollUseCase;
            }
    
            set
            {
                this.selectedFolderPollUseCase = value;
                // Keeps the advanced panel in step with the selection: Advanced shows it and any
                // other use case hides it. IsShowAdvanced is notified before
                // SelectedFolderPollUseCase.
                this.IsShowAdvanced = value == FolderPollUseCase.Advanced;
                this.RaisePropertyChanged(() => this.SelectedFolderPollUseCase);
            }
        }
    
        public bool IsShowAdvanced
        {
            get
            {
                return this.isShowAdvanced;
            }
    
            set
            {
                this.isShowAdvanced = value;
                this.RaisePropertyChanged(() => this.IsShowAdvanced);
            }
        }
    
        public bool IsIncludeCalc
        {
            get
            {
                return this.isIncludeCalc;
            }
    
            set
            {
                this.isIncludeCalc = value;
    
                // Export and print both need calculated results, so turning calculation off also
                // clears them. Those setters only touch IsIncludeCalc when set to true, so this
                // chain does not loop back here.
                if (!value)
                {
                    this.IsIncludeExportReport = false;
                    this.IsIncludePrint = false;
                }
    
                this.RaisePropertyChanged(() => this.IsIncludeCalc);
            }
        }
    
        public bool IsIncludeExit
        {
            get
            {
                return this.isIncludeExit;
            }
    
            set
            {
                this.isIncludeExit = value;
                this.RaisePropertyChanged(() => this.IsIncludeExit);
            }
        }
    
        public bool IsIncludePrint
        {
            get
            {
                return this.isIncludePrint;
            }
    
            set
            {
                this.isIncludePrint = value;
    
                // Printing implies calculation. Setting IsIncludeCalc to true does not clear
                // anything, so the two setters end after a single hop.
                if (value)
                {
                    this.IsIncludeCalc = true;
                }
    
                this.RaisePropertyChanged(() => this.IsIncludePrint);
            }
        }
    
        public bool IsIncludeExportReport
        {
            get
            {
                return this.isIncludeExportReport;
            }
    
            set
            {
                this.isIncludeExportReport = value;
    
                // Exporting a report implies calculation, in the same way as printing.
                if (value)
                {
                    this.IsIncludeCalc = true;
                }
    
                this.RaisePropertyChanged(() => this.IsIncludeExportReport);
            }
        }
    
        public Dictionary<ReportFormat, string> ExportReportFileTypes => this.exportReportFileTypes;
    
        public ReportFormat SelectedFileType
        {
            get
            {
                return this.selectedFileType;
            }
    
            set
            {
                this.selectedFileType = value;
                this.RaisePropertyChanged(() => this.SelectedFileType);
            }
        }
    
        public bool IsLaunchExportedReport
        {
            get
            {
                return this.isLaunchExportedReport;
            }
    
            set
            {
                this.isLaunchExportedReport = value;
                this.RaisePropertyChanged(() => this.IsLaunchExportedReport);
            }
        }
    
        public string ConfigurationError
        {
            get
            {
                return this.configurationError;
            }
    
            set
            {
                this.configurationError = value;
                this.RaisePropertyChanged(() => this.ConfigurationError);
            }
        }
    
        public bool IsConfigurationFailed
        {
            get
            {
                return this.isConfigurationFailed;
            }
    
            set
            {
                this.isConfigurationFailed = value;
                this.RaisePropertyChanged(() => this.IsConfigurationFailed);
                // The error text is re-notified as well, so a view that shows it depending on the
                // failure flag refreshes both together.
                this.RaisePropertyChanged(() => this.ConfigurationError);
            }
        }
    
        public bool IsInitializationFailed
        {
            get
            {
                return this.isInitializationFailed;
            }
    
            set
            {
                this.isInitializationFailed = value;
                this.RaisePropertyChanged(() => this.IsInitializationFailed);
                // Mirrors IsConfigurationFailed: flipping the flag also re-notifies the error
                // message.
                this.RaisePropertyChanged(() => this.InitializationError);
            }
        }
    
        public string InitializationError
        {
            get
            {
                return this.initializationError;
            }
    
            set
            {
                this.initializationError = value;
                this.RaisePropertyChanged(() => this.InitializationError);
            }
        }
    
        public bool IsProcessWithAnonymous
        {
            get
            {
                return this.isProcessWithAnonymous;
            }
    
            set
            {
                // Only enabling is checked against security. Disabling is always accepted, even
                // when anonymous processing is not allowed.
                if (value && !this.IsAnonymousAllowed)
                {
                    throw new InvalidOperationException("The operation is not allowed for the given configuration.");
                }
    
                this.isProcessWithAnonymous = value;
                // Exit and calculation follow the flag in both directions. Turning it off also
                // clears calculation, and through IsIncludeCalc that clears print and export.
                this.IsIncludeExit = value;
                this.IsIncludeCalc = value;
    
                if (value)
                {
                    // Saves the current mode before forcing Advanced, because auto-login can only
                    // be set through the advanced parameters. Forcing Advanced also shows the
                    // advanced panel.
                    this.modeWhenProcessWithAnonymousAndNotChecked = this.SelectedFolderPollUseCase;
                    this.SelectedFolderPollUseCase = FolderPollUseCase.Advanced;
                }
                else
                {
                    // Restoring the saved mode hides the advanced panel again, unless the saved
                    // mode was itself Advanced.
                    this.SelectedFolderPollUseCase = this.modeWhenProcessWithAnonymousAndNotChecked;
                }
    
                this.RaisePropertyChanged(() => this.IsProcessWithAnonymous);
                // NotificationBoxText is computed from this flag and has no setter of its own, so
                // it must be re-notified here.
                this.RaisePropertyChanged(() => this.NotificationBoxText);
            }
        }
    
        /// <summary>
        /// True only when security is enabled and it also permits anonymous use. When security is
        /// disabled, this and HasSecurityWithoutAnonymous are both false.
        /// </summary>
        public bool IsAnonymousAllowed => this.Security.IsEnabled && this.Security.IsAnonymousAllowed;
    
        public bool HasSecurityWithoutAnonymous => this.Security.IsEnabled && !this.Security.IsAnonymousAllowed;
    
        public string NotificationBoxText => this.IsProcessWithAnonymous ?
            "The operations will be performed using the autologin account." : "A user log in will be required to process each file.";
    
        /// <summary>
        /// Seeds the folder and filter from a sample file. For example, C:\data\run1.csv gives
        /// folder C:\data and filter *.csv, and a file with no extension gives just *. The backing
        /// fields are written directly, so no change notification is raised; a bound view will not
        /// refresh from this call alone.
        /// </summary>
        public void InitPollingTemplate(string filePath)
        {
            this.pollingFolder = System.IO.Path.GetDirectoryName(filePath);
            this.fileFilter = "*" + System.IO.Path.GetExtension(filePath);
        }
    
        /// <summary>
        /// Combines the watched folder, the launch parameters and their serialized form into one
        /// source. The parameters are built once and then serialized, so both parts describe the
        /// same settings.
        /// </summary>
        public FolderPollConfigurationSource GetSettings()
        {
            var folder = new WatchedFolder(this.PollingFolder, this.IsIncludeSubFolders, this.FileFilter);
            var parameters = CreateConfigurationParameters();
            var serialized = this.ArgumentsOperations.Serialize(parameters);
            return new FolderPollConfigurationSource(folder, parameters, this.NormeRexDesktopLocations.AnalysisAppPath, serialized);
        }
    
        private AnalysisLaunchParameters CreateConfigurationParameters()
        {
            // LaunchImport and any value not listed here fall through to the plain LaunchImport
            // parameters below.
            switch (this.SelectedFolderPollUseCase)
            {
                case FolderPollUseCase.Advanced:
                    return AnalysisAdvanced();
                case FolderPollUseCase.LaunchImportCalculate:
                    return LaunchImportCalculate();
                case FolderPollUseCase.LaunchImportPDF:
                   return Report(ReportFormat.PDF);
                case FolderPollUseCase.LaunchImportXLSX:
                    return Report(ReportFormat.XLSX);
                case FolderPollUseCase.LaunchImportDOCX:
                    return Report(ReportFormat.DOCX);
                case FolderPollUseCase.LaunchImportPrint:
                    return Print();
            }
    
            return LaunchImport();
        }
    
        /// <summary>
        /// Builds the parameters from the individual advanced options. Report and print are set
        /// only when calculation is on, and anonymous processing forces calculation, auto-login and
        /// exit. For example, with anonymous on, export on, XLSX selected and launch off, the
        /// result is Calculate true, ReportFormat XLSX, ReportNoLaunch true, AutoLogin true, Print
        /// false and Exit true.
        /// </summary>
        private AnalysisLaunchParameters AnalysisAdvanced()
        {
            return new AnalysisLaunchParameters
            {
                Calculate = this.IsProcessWithAnonymous ? true : this.IsIncludeCalc,
                ReportFormat = (this.IsIncludeCalc && this.IsIncludeExportReport) ? this.SelectedFileType : ReportFormat.None,
                ReportNoLaunch = !this.IsLaunchExportedReport,
                AutoLogin = this.IsProcessWithAnonymous,
                Print = this.IsIncludeCalc && this.IsIncludePrint,
                Exit = this.IsProcessWithAnonymous || this.IsIncludeExit
            };
        }
    
        private AnalysisLaunchParameters LaunchImport()
        {
            // Leaves every option at the parameter type's own defaults, so the analysis
            // application only launches the protocol and imports the data.
            return new AnalysisLaunchParameters();
        }
    
        private AnalysisLaunchParameters LaunchImportCalculate()
        {
            return new AnalysisLaunchParameters
            {
                Calculate = true,
            };
        }
    
        /// <summary>
        /// Shared by the PDF, XLSX and DOCX presets, which differ only in format. Each one
        /// calculates, writes the report, opens it and then exits.
        /// </summary>
        private AnalysisLaunchParameters Report(ReportFormat format)
        {
            return new AnalysisLaunchParameters
            {
                Calculate = true,
                ReportFormat = format,
                ReportNoLaunch = false,
                Exit = true
            };
        }
    
        /// <summary>
        /// The print preset calculates, prints and exits. It leaves ReportFormat at the parameter
        /// type's default, so no report file is requested.
        /// </summary>
        private AnalysisLaunchParameters Print()
        {
            return new AnalysisLaunchParameters
            {
                Calculate = true,
                Print = true,
                Exit = true,
            };
        }
    }
}
