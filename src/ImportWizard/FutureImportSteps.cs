    /*
     * Two wizard steps for setting up how an import is repeated later, both built from the wizard
     * context's first or only selected file. The folder-poll step hands that file's path to a
     * polling template and, on Next, passes the template's settings to a new folder-poll import
     * step. The future-import step keeps one origin value that four bound radio-button properties
     * read and write. Validation rules check only the input for the chosen origin. On Finish, the
     * import result is saved first, then the origin and its path are stored in the context, and
     * then the wizard closes.
     */
    using GalaSoft.MvvmLight.CommandWpf;
    using NormeRex.Analysis.Context;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Analysis.ViewModels;
    using NormeRex.Desktop.Controls;
    using NormeRex.Desktop.Dialogs;
    using NormeRex.Desktop.Security;
    using NormeRex.Desktop.Wizard.Steps;
    using NormeRex.Macro;
    using NormeRex.Macro.Desktop;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Desktop;
    using NormeRex.PlugIns.IO;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    namespace ImportWizard
    {
        /// <summary>
        /// Offers Back and Next only, so the polling settings can only be applied by moving on to
        /// the next step.
        /// </summary>
        internal class FolderPollWizardStep : ImportIntegrityStepViewModel
        {
            private readonly FolderPollIntegrationViewModel folderPollIntegration;

            /// <summary>
            /// The polling template is seeded with the path of the first or only selected file.
            /// </summary>
            public FolderPollWizardStep(IDependencyContainer container) : base(container)
            {
                var file = this.Context.FileSelection.GetFirstOrSingle();
                this.folderPollIntegration = this.Container.Resolve<FolderPollIntegrationViewModel>();
                this.FolderPollIntegration.InitPollingTemplate(file.Path);

                this.IsBackButtonAvailable = true;
                this.IsFinishButtonAvailable = false;
                this.IsCancelButtonAvailable = false;
                this.IsNextButtonAvailable = true;
            }

            public FolderPollIntegrationViewModel FolderPollIntegration => this.folderPollIntegration;

            /// <summary>
            /// Reads the settings at the moment Next is pressed, so edits made in the integration
            /// view model up to then are carried into the new step.
            /// </summary>
            protected override void DoMoveNext()
            {
                var folderPollConfigurationSource = this.FolderPollIntegration.GetSettings();

                this.RaiseNavigatingTo(new FolderPollImportStep(this.Container, folderPollConfigurationSource));
            }
        }

        /// <summary>
        /// Offers Back and Finish only; Finish runs OnFinish, which validates, saves the import
        /// result and then the future-import configuration.
        /// </summary>
        internal class FutureImportStep : ImportIntegrityStepViewModel
        {
            /// <summary>
            /// Folder and file-name pair for the NamingPattern origin; Initialize assigns it on
            /// every path, either while restoring a stored pattern or in HandleMacrosInFilename.
            /// </summary>
            private FilePathMacroSelectionViewModel filePathMacroSelection;
            /// <summary>
            /// Single source of truth for the four radio-button properties; exactly one of them
            /// reads true at any time.
            /// </summary>
            private ImportDataOrigin importDataOrigin;
            private string importType;
            private string futureFilePath;
            private string futureFolderPath;

            private bool isApprovedImportFolderInfoAvailable;
            private string importApprovedFolderPath;

            public FutureImportStep(IDependencyContainer container) : base(container)
            {
                this.IsBackButtonAvailable = true;
                this.IsNextButtonAvailable = false;
                this.IsCancelButtonAvailable = false;
                this.IsFinishButtonAvailable = true;
                // Initialize must run before the approved-folder values are read, and it also
                // registers the validation rules the Finish check depends on.
                this.FinishCommand = new RelayCommand(this.OnFinish, false);

                this.Initialize();

                // True only when enhanced security is enabled and an approved folder is set; the
                // folder path itself is copied even when this flag is false.
                this.IsApprovedImportFolderInfoAvailable = this.EnhancedSecurity.IsEnabled &&
                                                           !string.IsNullOrEmpty(this.EnhancedSecurity
                                                               .ApprovedImportFolder);
                this.ImportApprovedFolderPath = this.EnhancedSecurity.ApprovedImportFolder;
            }

            public FilePathMacroSelectionViewModel FilePathMacroSelection
            {
                get { return this.filePathMacroSelection; }
                set { this.filePathMacroSelection = value; }
            }

            public string ImportType
            {
                get { return this.importType; }
                private set { this.importType = value; }
            }

            public string FutureFilePath
            {
                get { return this.futureFilePath; }
                set
                {
                    this.futureFilePath = value;
                    this.RaisePropertyChanged(() => this.FutureFilePath);
                }
            }

            public string FutureFolderPath
            {
                get { return this.futureFolderPath; }
                set
                {
                    this.futureFolderPath = value;
                    this.RaisePropertyChanged(() => this.FutureFolderPath);
                }
            }

            /// <summary>
            /// Setting any of the four radio properties to false leaves the origin unchanged; only
            /// the button being checked (value true) switches it.
            /// </summary>
            public bool ShouldImportSpecificFile
            {
                get { return this.importDataOrigin == ImportDataOrigin.FullPath; }
                set
                {
                    this.SetDataOrigin(value, ImportDataOrigin.FullPath);
                    // All four properties are notified, because a change to one origin changes
                    // what the other three getters return.
                    this.RaisePropertyChangedForRadioButtons();
                }
            }

            public bool ShouldImportNewestFile
            {
                get { return this.importDataOrigin == ImportDataOrigin.FileName; }
                set
                {
                    this.SetDataOrigin(value, ImportDataOrigin.FileName);
                    this.RaisePropertyChangedForRadioButtons();
                }
            }

            public bool ShouldPrompt
            {
                get { return this.importDataOrigin == ImportDataOrigin.DialogSelected; }
                set
                {
                    this.SetDataOrigin(value, ImportDataOrigin.DialogSelected);
                    this.RaisePropertyChangedForRadioButtons();
                }
            }

            public bool ShouldImportDynamicFilePath
            {
                get { return this.importDataOrigin == ImportDataOrigin.NamingPattern; }
                set
                {
                    this.SetDataOrigin(value, ImportDataOrigin.NamingPattern);
                    this.RaisePropertyChangedForRadioButtons();
                }
            }

            public bool IsApprovedImportFolderInfoAvailable
            {
                get { return this.isApprovedImportFolderInfoAvailable; }
                private set { this.Set(ref this.isApprovedImportFolderInfoAvailable, value); }
            }

            public string ImportApprovedFolderPath
            {
                get { return this.importApprovedFolderPath; }
                private set { this.Set(ref this.importApprovedFolderPath, value); }
            }

            /// <summary>
            /// Starts from the FullPath origin with the selected file's path and folder, then
            /// optionally restores a stored configuration and finally checks the file name against
            /// macro values.
            /// </summary>
            private void Initialize()
            {
                this.importDataOrigin = ImportDataOrigin.FullPath;
                this.ImportType = this.Context.Target.ImportTargetName;
                var file = this.Context.FileSelection.GetFirstOrSingle();
                this.FutureFilePath = file.Path;
                this.FutureFolderPath = file.GetFolder().Path;

                // The rules are registered before any stored values are applied, so later property
                // changes are already covered by validation.
                this.AddFilePathRules();

                // Stored settings are applied only when they exist and the context asks to keep
                // the existing configuration; otherwise the defaults from the selected file stay.
                if (this.Context.PredefinedImportSettings?.Data != null)
                {
                    if (this.Context.KeepExistingConfiguration)
                    {
                        // If the stored origin is null, the FullPath default set above is kept.
                        this.importDataOrigin = this.Context.PredefinedImportSettings?.Data?.Origin ??
                                                this.importDataOrigin;
                        switch (this.Context.PredefinedImportSettings?.Data?.Origin)
                        {
                            case ImportDataOrigin.FullPath:
                                // A stored null path falls back to the selected file's path.
                                this.FutureFilePath = this.Context.PredefinedImportSettings.Data.Path ??
                                                      this.FutureFilePath;
                                break;
                            case ImportDataOrigin.NamingPattern:
                                // The stored path holds both the folder and the file-name pattern;
                                // it is split here into the two parts the macro selection needs.
                                NormeRex.Paths.ParseDynamicPath(this.Context.PredefinedImportSettings.Data.Path,
                                    out var folder, out var filename);
                                var canViewAnyFolder =
                                    this.EnhancedSecurity.CanPerformOperation(Operations.ExportDataAnyFolder);
                                this.FilePathMacroSelection = this.Container
                                    .Resolve<FilePathMacroSelectionViewModel>();
                                this.FilePathMacroSelection.Init(canViewAnyFolder, folder, filename, false);
                                // Returning skips HandleMacrosInFilename, so a restored naming
                                // pattern is not replaced by one built from the selected file.
                                return;
                            case ImportDataOrigin.FileName:
                                // For FileName the stored value is a folder; it becomes the folder
                                // HandleMacrosInFilename uses below.
                                this.FutureFolderPath = this.Context.PredefinedImportSettings.Data.Path ??
                                                        this.FutureFolderPath;
                                break;
                        }
                    }
                }

                // This runs for the FullPath, FileName and DialogSelected origins and for the no-settings
                // case. If the file name matches a macro value, the origin is switched to Path,
                // which overrides any origin restored above.
                this.HandleMacrosInFilename(file.Path);
            }

            /// <summary>
            /// The macro check uses the selected file's own path, not a FutureFilePath restored
            /// from stored settings, while the folder comes from FutureFolderPath, which may have
            /// been restored.
            /// </summary>
            private void HandleMacrosInFilename(string filePath)
            {
                var canViewAnyFolder = this.EnhancedSecurity.CanPerformOperation(Operations.ExportDataAnyFolder);
                var fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
                var fileExtension = System.IO.Path.GetExtension(filePath);
                var fileMacro = this.GetMacroByName(fileName);
                if (fileMacro != null)
                {
                    // Goes through the property setter, so the origin becomes NamingPattern and
                    // all radio buttons are notified.
                    this.ShouldImportDynamicFilePath = true;
                    // The matched value is replaced by the macro's name. For example,
                    // C:\data\report.csv gives "report" and ".csv"; if a macro's value is "report"
                    // and its name is "M", the pattern file name becomes "M.csv". Without a match
                    // it stays "report.csv".
                    fileName = fileMacro.Name;
                }

                var predefinedPath = new FilePath
                {
                    Folder = FutureFolderPath,
                    FileName = string.Format("{0}{1}", fileName, fileExtension)
                };
                this.FilePathMacroSelection = this.Container.Resolve<FilePathMacroSelectionViewModel>();
                this.FilePathMacroSelection.Init(canViewAnyFolder, predefinedPath.Folder, predefinedPath.FileName, false);
            }

            /// <summary>
            /// Macros are listed in the results-export context with triple-bracket style. The first
            /// one whose current value equals the name wins, and string.Equals compares ordinally,
            /// so case must match. Returns null when none match.
            /// </summary>
            private IMacro GetMacroByName(string name)
            {
                var macroContext = new MacroContext(MacroContextTypes.ResultsExport, KnownMacroStyles.TriBrackets);
                var macros = this.MacroSource.GetMacros(macroContext).Enumerate();

                return macros.FirstOrDefault(m => m.Value.Equals(name));
            }

            /// <summary>
            /// Each rule returns an empty string when its origin is not selected, so only the input
            /// that belongs to the active origin can produce an error.
            /// </summary>
            private void AddFilePathRules()
            {
                this.AddRule(() => this.FutureFilePath, new List<Func<string>>
                {
                    () =>
                    {
                        if (!this.ShouldImportSpecificFile)
                        {
                            return string.Empty;
                        }

                        // Whatever error text TryValidate reports for the file path is returned as
                        // this rule's message.
                        NormeRex.Paths.TryValidate(this.FutureFilePath, false, true, out var error);

                        return error;
                    }
                });
                this.AddRule(() => this.FutureFolderPath, new List<Func<string>>
                {
                    () =>
                    {
                        if (!this.ShouldImportNewestFile)
                        {
                            return string.Empty;
                        }

                        // Same check as for the file path, applied to the folder used by the
                        // FileName origin.
                        NormeRex.Paths.TryValidate(this.FutureFolderPath, false, true, out var error);

                        return error;
                    }
                });
                // This rule reads FilePathMacroSelection, which Initialize always sets on every
                // path before the user can choose the NamingPattern origin.
                this.AddRule(() => this.FilePathMacroSelection, new List<Func<string>>
                {
                    () =>
                    {
                        if (!this.ShouldImportDynamicFilePath)
                            return string.Empty;

                        return this.FilePathMacroSelection.HasErrors
                            ? this.FilePathMacroSelection.Error
                            : string.Empty;
                    }
                });
            }

            /// <summary>
            /// Stays on this step and shows the aggregated error when any rule fails. Otherwise
            /// each save failure navigates to a failure step with its message, and only full
            /// success closes the wizard, passing the context's calculation flag.
            /// </summary>
            private void OnFinish()
            {
                if (this.HasErrors)
                {
                    MessageBoxManager.Show(
                        "Please fix error described below and try again:\r\n\r\n   " + this.Error,
                        "Import Wizard", MessageBoxButton.OK, MessageBoxImage.Hand, null);

                    return;
                }

                if (!this.SaveImportResults(out var error))
                {
                    this.RaiseNavigatingTo(this.StepFactory.CreateFailure(new ErrorDetails($"{error}")));
                    return;
                }

                // Runs only after the import result has been saved, so a failure here leaves the
                // imported data applied while the future configuration is not stored.
                if (!this.SavePredefinedImportSettings(out error))
                {
                    this.RaiseNavigatingTo(this.StepFactory.CreateFailure(new ErrorDetails($"{error}")));
                    return;
                }

                this.RaiseClosing(new ImportWizardClosingEventArgs(true, this.Context.PerformCalculation));
            }

            /// <summary>
            /// Saves the result for the target, reports the import summary and signals that the
            /// package was edited. Any exception is logged and turned into a false return with the
            /// exception message appended to a fixed prefix.
            /// </summary>
            private bool SaveImportResults(out string error)
            {
                error = null;
                try
                {
                    ResultSaver.SaveImportResult(this.Context.Target, this.Context.Result);
                    ImportNotifications.HandleImportSummary(this.Context.CreateImportSummary());
                    DataHub.RaisePackageEdited(false, false, true);

                    return true;
                }
                catch (Exception ex)
                {
                    var message = "ConfigurationError while applying imported data.\r\n";
                    this.Log.Error(message, ex);
                    error = message + " " + ex.Message;
                    return false;
                }
            }

            private bool SavePredefinedImportSettings(out string error)
            {
                error = null;
                try
                {
                    // For the DialogSelected origin no case matches, so an empty path is stored alongside
                    // the origin.
                    var path = string.Empty;
                    switch (this.importDataOrigin)
                    {
                        case ImportDataOrigin.FullPath:
                            path = this.FutureFilePath;
                            break;
                        case ImportDataOrigin.FileName:
                            path = this.FutureFolderPath;
                            break;
                        case ImportDataOrigin.NamingPattern:
                            // The folder and file-name pattern are joined into the single path
                            // that Initialize splits again with ParseDynamicPath when the
                            // configuration is restored.
                            path = NormeRex.Paths.CombineDynamicPath(FilePathMacroSelection.Folder,
                                FilePathMacroSelection.Filename);
                            break;
                    }

                    // The origin is always stored together with the path, which Initialize reads
                    // back as Data.Origin and Data.Path.
                    this.Context.SaveImportConfiguration(this.importDataOrigin, path);

                    return true;
                }
                catch (Exception ex)
                {
                    error = "ConfigurationError while saving future import configuration.\r\n" + ex.Message;
                    this.Log.Error("Import configuration was not saved.", ex);
                    return false;
                }
            }

            /// <summary>
            /// The property names are passed as strings, so renaming any of the four radio
            /// properties requires updating these literals.
            /// </summary>
            private void RaisePropertyChangedForRadioButtons()
            {
                this.RaisePropertyChanged("ShouldImportSpecificFile");
                this.RaisePropertyChanged("ShouldImportNewestFile");
                this.RaisePropertyChanged("ShouldPrompt");
                this.RaisePropertyChanged("ShouldImportDynamicFilePath");
            }

            /// <summary>
            /// Ignores false, so unchecking a radio button never clears the origin; the button that
            /// becomes checked sets it.
            /// </summary>
            private void SetDataOrigin(bool value, ImportDataOrigin importDataOrigin)
            {
                if (value)
                {
                    this.importDataOrigin = importDataOrigin;
                }
            }
        }
    }
