/*
 * Backs a wizard step that configures folder polling: it holds the folder, file filter, subfolder
 * choice, a selected use case and a set of post-import step flags, and GetSummary turns them into
 * a FutureImportIntegrationSummary. The flag setters keep the steps consistent: clearing
 * calculation clears export and print, and enabling export or print enables calculation. Choosing
 * the Advanced use case shows the advanced options. Turning on anonymous processing forces exit,
 * calculation and the Advanced use case, and turning it off restores the use case that was
 * selected before.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalaSoft.MvvmLight;

using NormeRex.Desktop.Shared;

namespace NormeRex.Desktop.Wizard.Steps
{
    /// <summary>
    /// Bound as the step's view model; every settable property raises a change notification so the
    /// view tracks edits, and the cascading setters raise notifications for each property they
    /// touch.
    /// </summary>
    public class FolderPollIntegrationSettingsViewModel
        : ViewModelBase
    {
        public FolderPollIntegrationSettingsViewModel(String defaultPollingDir, String defaultFileExt)
        {
            // Security state is read once here; the setters are private and only this constructor
            // assigns them, so later changes in EnhancedSecurity.Client are not picked up by an
            // existing instance.
            IsAnonymousAllowed = EnhancedSecurity.Client.IsAnonymousAllowed;
            HasSecurityWithoutAnonymous = EnhancedSecurity.Client.IsEnabled && !IsAnonymousAllowed;

            ExportReportFileTypes = new Dictionary<ReportFormat, String>
                                        {
                                            { ReportFormat.PDF, "PDF" },
                                            { ReportFormat.XLSX, "XLSX" },
                                            { ReportFormat.DOCX, "DOCX" },
                                            { ReportFormat.XML, "XML" }
                                        };
            // SelectedFileType starts as the key of the first entry the dictionary enumerates; on
            // an empty map FirstOrDefault would give the default ReportFormat.
            SelectedFileType = ExportReportFileTypes.FirstOrDefault().Key;

            pollingFolder = defaultPollingDir;
            // The extension is prefixed with a wildcard, e.g. ".csv" becomes "*.csv";
            // String.Format renders a null argument as empty, giving just "*".
            fileFilter = String.Format("*{0}", defaultFileExt);

            // Maps each use case to the text shown for it; no use case is selected here, so
            // selectedFolderPollUseCase keeps the enum's default value and IsShowAdvanced stays
            // false until the setter first runs.
            folderPollUseCases = new Dictionary<FolderPollUseCase, String>
                                     {
                                         { FolderPollUseCase.LaunchImport, "Launch protocol and import data ready for review." },
                                         { FolderPollUseCase.LaunchImportCalculate, "Launch protocol, import data and calculate results."},
                                         { FolderPollUseCase.LaunchImportPDF, "Launch protocol, import data, calculate results, create and open PDF then exit." },
                                         { FolderPollUseCase.LaunchImportXLSX, "Launch protocol, import data, calculate results, create and open XLSX then exit." },
                                         { FolderPollUseCase.LaunchImportDOCX, "Launch protocol, import data, calculate results, create and open DOCX then exit." },
                                         { FolderPollUseCase.LaunchImportPrint, "Launch protocol, import data, calculate results, print then exit." },
                                         { FolderPollUseCase.Advanced, "Advanced..." }
                                     };
        }

        public Boolean IsShowViewSnippet
        {
            get { return isShowViewSnippet; }
            set
            {
                isShowViewSnippet = value;
                RaisePropertyChanged(() => IsShowViewSnippet);
            }
        }

        public string PollingFolder
        {
            get { return pollingFolder; }
            set
            {
                pollingFolder = value;
                RaisePropertyChanged(() => PollingFolder);
            }
        }

        public String FileFilter
        {
            get { return fileFilter; }
            set { fileFilter = value; RaisePropertyChanged(() => FileFilter); }
        }

        public Boolean IsIncludeSubFolders
        {
            get { return isIncludeSubFolders; }
            set { isIncludeSubFolders = value; RaisePropertyChanged(() => IsIncludeSubFolders); }
        }

        public Boolean IsOpenFPollManager
        {
            get { return isOpenFPollManager; }
            set { isOpenFPollManager = value; RaisePropertyChanged(() => IsOpenFPollManager); }
        }

        public Dictionary<FolderPollUseCase, String> FolderPollUseCases
        {
            get { return folderPollUseCases; }
        }

        public FolderPollUseCase SelectedFolderPollUseCase
        {
            get { return selectedFolderPollUseCase; }
            set
            {
                selectedFolderPollUseCase = value;
                // Deriving IsShowAdvanced inside this setter keeps the advanced panel in step with
                // every change of use case, including the ones made by IsProcessWithAnonymous.
                IsShowAdvanced = (value == FolderPollUseCase.Advanced);
                RaisePropertyChanged(() => SelectedFolderPollUseCase);
            }
        }

        public Boolean IsShowAdvanced
        {
            get { return isShowAdvanced; }
            set { isShowAdvanced = value; RaisePropertyChanged(() => IsShowAdvanced); }
        }

        public Boolean IsIncludeCalc
        {
            get { return isIncludeCalc; }
            set {
                isIncludeCalc = value;
                // Switching calculation off also switches off export and print, which depend on
                // calculated results; those setters only act on true, so this does not loop back
                // here.
                if (!value)
                {
                    IsIncludeExportReport = false;
                    IsIncludePrint = false;
                }
                RaisePropertyChanged(() => IsIncludeCalc);
            }
        }

        public Boolean IsIncludeExit
        {
            get { return isIncludeExit; }
            set { isIncludeExit = value; RaisePropertyChanged(() => IsIncludeExit); }
        }

        public Boolean IsIncludePrint
        {
            get { return isIncludePrint; }
            set { 
                isIncludePrint = value;
                // Printing needs calculated results, so enabling it turns calculation on;
                // IsIncludeCalc only acts on false, so there is no recursion.
                if (value)
                {
                    IsIncludeCalc = true;
                }
                RaisePropertyChanged(() => IsIncludePrint);
            }
        }

        public Boolean IsIncludeExportReport
        {
            get { return isIncludeExportReport; }
            set {
                isIncludeExportReport = value;
                // Same rule as printing: an exported report needs calculation, so enabling export
                // turns it on.
                if (value)
                {
                    IsIncludeCalc = true;
                }
                RaisePropertyChanged(() => IsIncludeExportReport);
            }
        }

        public Dictionary<ReportFormat, String> ExportReportFileTypes
        {
            get { return exportReportFileTypes; }
            set { exportReportFileTypes = value; }
        }

        public ReportFormat SelectedFileType
        {
            get { return selectedFileType; }
            set { selectedFileType = value; RaisePropertyChanged(() => SelectedFileType); }
        }

        public Boolean IsLaunchExportedReport
        {
            get { return isLaunchExportedReport; }
            set { isLaunchExportedReport = value; RaisePropertyChanged(() => IsLaunchExportedReport); }
        }

        public String ConfigurationError
        {
            get { return configurationError; }
            set { configurationError = value; RaisePropertyChanged(() => ConfigurationError); }
        }

        public Boolean IsConfigurationFailed
        {
            get { return isConfigurationFailed; }
            // ConfigurationError is notified too, so bindings that show the message alongside the
            // failure state re-read it when the state changes.
            set { isConfigurationFailed = value; RaisePropertyChanged(() => IsConfigurationFailed); RaisePropertyChanged(() => ConfigurationError); }
        }

        public Boolean IsInitializationFailed
        {
            get { return isInitializationFailed; }
            // InitializationError is notified together with the flag for the same reason as the
            // configuration pair.
            set { isInitializationFailed = value; RaisePropertyChanged(() => IsInitializationFailed); RaisePropertyChanged(() => InitializationError); }
        }

        public String InitializationError
        {
            get { return initializationError; }
            set { initializationError = value; RaisePropertyChanged(() => InitializationError); }
        }

        public Boolean IsProcessWithAnonymous
        {
            get { return isProcessWithAnonymous; }
            set
            {
                // The check runs before any field changes, so a refused request leaves the state
                // untouched; turning the option off is always allowed.
                if (value && !IsAnonymousAllowed)
                {
                    throw new InvalidOperationException("The operation is not allowed for the given configuration.");
                }

                isProcessWithAnonymous = value;

                IsIncludeExit = value;
                // Setting true forces calculation and exit on; setting false clears both, and the
                // cleared calculation in turn clears export and print.
                IsIncludeCalc = value;

                if (value)
                {
                    // The current use case is saved so it can be restored later. Setting true
                    // twice in a row saves Advanced the second time, so turning the option off
                    // then leaves Advanced selected; turning it off without ever turning it on
                    // restores the enum's default value.
                    storedFolderPollUseCase = SelectedFolderPollUseCase;
                    SelectedFolderPollUseCase = FolderPollUseCase.Advanced;
                }
                else
                {
                    SelectedFolderPollUseCase = storedFolderPollUseCase;
                }

                RaisePropertyChanged("IsProcessWithAnonymous");
                // NotificationBoxText is computed from IsProcessWithAnonymous and has no setter,
                // so its change has to be announced here.
                RaisePropertyChanged("NotificationBoxText");

            }
        }

        public Boolean IsAnonymousAllowed { get; private set; }
        public Boolean HasSecurityWithoutAnonymous { get; private set; }


        public String NotificationBoxText
        {
            get
            {
                if (!IsProcessWithAnonymous)
                {
                    return "A user log in will be required to process each file.";
                }

                return "The operations will be performed using the autologin account.";
            }
        }

        /// <summary>
        /// Folder, subfolder and filter are always copied; the remaining flags are filled according
        /// to the selected use case, and cases the switch does not list leave them as
        /// FutureImportIntegrationSummary initializes them.
        /// </summary>
        public FutureImportIntegrationSummary GetSummary()
        {
            var returnValue = new FutureImportIntegrationSummary
                                  {
                                      PollingFolder = PollingFolder,
                                      IsIncludeSubFolders = IsIncludeSubFolders,
                                      FileFilter = FileFilter,
                                  };

            switch (SelectedFolderPollUseCase)
            {
                case FolderPollUseCase.Advanced:
                    // Anonymous processing always includes calculation; otherwise the user's
                    // choice is taken.
                    returnValue.IsIncludeCalc = IsProcessWithAnonymous ? true : IsIncludeCalc;
                    // Each dependent step is gated on the view model's flags, not on the
                    // summary's. Example: calculation on, export on, launch on, print off gives
                    // export true, launch true, print false, and exit taken from IsIncludeExit.
                    returnValue.IsIncludeExportReport = IsIncludeCalc ? IsIncludeExportReport : false;
                    returnValue.IsLaunchExportedReport = IsIncludeExportReport ? IsLaunchExportedReport : false;
                    returnValue.SelectedFileType = SelectedFileType;
                    // Auto login is set exactly when anonymous processing is on.
                    returnValue.IsIncludeAutoLogIn = IsProcessWithAnonymous ? IsProcessWithAnonymous : false;
                    returnValue.IsIncludePrint = IsIncludeCalc ? IsIncludePrint : false;
                    // With anonymous processing, exit is always included; otherwise the user's
                    // exit flag is taken.
                    returnValue.IsIncludeExit = IsProcessWithAnonymous ? IsProcessWithAnonymous : IsIncludeExit;
                    break;
                // Only calculation is set; the export, print and exit flags stay at the summary's
                // initial values.
                case FolderPollUseCase.LaunchImportCalculate:
                    returnValue.IsIncludeCalc = true;
                    break;
                // The preset export cases ignore the user's advanced flags and SelectedFileType:
                // they calculate, export in a fixed format, open the report and exit, without
                // printing.
                case FolderPollUseCase.LaunchImportPDF:
                    returnValue.IsIncludeCalc = true;
                    returnValue.IsIncludeExportReport = true;
                    returnValue.IsLaunchExportedReport = true;
                    returnValue.SelectedFileType = ReportFormat.PDF;
                    returnValue.IsIncludePrint = false;
                    returnValue.IsIncludeExit = true;
                    break;
                case FolderPollUseCase.LaunchImportXLSX:
                    returnValue.IsIncludeCalc = true;
                    returnValue.IsIncludeExportReport = true;
                    returnValue.IsLaunchExportedReport = true;
                    returnValue.SelectedFileType = ReportFormat.XLSX;
                    returnValue.IsIncludePrint = false;
                    returnValue.IsIncludeExit = true;
                    break;
                case FolderPollUseCase.LaunchImportDOCX:
                    returnValue.IsIncludeCalc = true;
                    returnValue.IsIncludeExportReport = true;
                    returnValue.IsLaunchExportedReport = true;
                    returnValue.SelectedFileType = ReportFormat.DOCX;
                    returnValue.IsIncludePrint = false;
                    returnValue.IsIncludeExit = true;
                    break;
                // Print preset: calculate, print and exit; no export fields are set.
                case FolderPollUseCase.LaunchImportPrint:
                    returnValue.IsIncludeCalc = true;
                    returnValue.IsIncludePrint = true;
                    returnValue.IsIncludeExit = true;
                    break;
            }
            
            // LaunchImport has no case, so its summary carries only the folder settings.
            return returnValue;
        }

        /// <summary>
        /// Backing fields for the notifying properties above.
        /// </summary>
        Boolean isShowViewSnippet;

        String pollingFolder;
        String fileFilter;
        Boolean isIncludeSubFolders;
        Boolean isOpenFPollManager;
        Boolean isIncludeCalc;
        Boolean isIncludeExportReport;
        Dictionary<ReportFormat, String> exportReportFileTypes;
        ReportFormat selectedFileType;
        Boolean isLaunchExportedReport;
        
        Boolean isIncludePrint;

        String configurationError;
        Boolean isConfigurationFailed;
        Boolean isInitializationFailed;
        String initializationError;

        Boolean isProcessWithAnonymous;
        Boolean isIncludeExit;

        /// <summary>
        /// Only the reference is readonly; the map is filled in the constructor and exposed through
        /// a getter only.
        /// </summary>
        readonly Dictionary<FolderPollUseCase, String> folderPollUseCases;
        FolderPollUseCase selectedFolderPollUseCase;
        Boolean isShowAdvanced;

        /// <summary>
        /// Holds the use case that was active before anonymous processing switched to Advanced; it
        /// is written only when IsProcessWithAnonymous is set to true.
        /// </summary>
        FolderPollUseCase storedFolderPollUseCase;

    }
}
