/*
 * Exposes the analysis screen's bindable state: the 3D plate view options, the visibility of the
 * properties and event-script panels, configuration and matrix-transform XML editing, notes, the
 * selected section, and the checks that decide whether save, purge and rollback are allowed. Most
 * settings are stored through LocalSettingsProvider, and the setters write the new value before
 * raising change notifications, including notifications for the properties that are derived from
 * that setting. Permission checks combine the Permissions flags with Security.CanPerformOperation.
 * XML edits go through DataHub, which saves the configuration and then pushes the current version
 * settings. Command properties hand out stored RelayCommand fields.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.Desktop.Controls.LogsPanel;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.PropertyGrid;
using NormeRex.Scripting.Events;
using NormeRex.Scripting.Ui.ViewModels;

namespace ImportWizard
{
    internal sealed partial class AnalysisViewModel : ViewModelBase, NormeRex.PlugIns.IObserver<ICustomNames>, System.IDisposable
    {
        public AutoCommandsViewModel AutoCommandsViewModel
        {
            get { return autoCommands; }
        }

        /// <summary>
        /// The value is kept in local settings rather than in a field. Update3DPlateView runs after
        /// the write, so it reads the new value, and the notification is raised only after the view
        /// has been updated.
        /// </summary>
        public bool Enable3DPlateView
        {
            get { return LocalSettingsProvider.Enable3DPlateView; }
            set
            {
                LocalSettingsProvider.Enable3DPlateView = value;
                Update3DPlateView();
                RaisePropertyChanged(() => Enable3DPlateView);
            }
        }

        /// <summary>
        /// A new dictionary is built on every read. Its keys are the plate sizes that are allowed,
        /// and Selected3DView uses ContainsKey against them to check the stored value.
        /// </summary>
        public Dictionary<StandardDimensions, string> View3DPlateDimensions
        {
            get
            {
                return new Dictionary<StandardDimensions, string>
                {
                    { StandardDimensions._12x8, "12x8" },
                    { StandardDimensions._24x16, "24x16" },
                    { StandardDimensions._48x32, "48x32" }
                };
            }
        }

        public StandardDimensions Selected3DView
        {
            get
            {
                // The setting is stored as an int. Any stored number that does not match one of
                // the three keys reads back as 12x8, so bindings never see a size outside the
                // list.
                var dimensions = (StandardDimensions)LocalSettingsProvider.View3DMaxPlateSize;
                if (!View3DPlateDimensions.ContainsKey(dimensions))
                {
                    return StandardDimensions._12x8;
                }
                return dimensions;
            }
            set
            {
                LocalSettingsProvider.View3DMaxPlateSize = (int)value;
                Update3DPlateView();
                RaisePropertyChanged(() => Selected3DView);
                // Show3DPlateWarning is derived from Selected3DView, so it must be notified here
                // as well, or the warning would keep showing the old state.
                RaisePropertyChanged(() => Show3DPlateWarning);
            }
        }

        public bool Show3DPlateWarning
        {
            get { return Selected3DView == StandardDimensions._48x32; }
        }

        /// <summary>
        /// RackMode picks which labels the view shows for the same options, for example "Maximum
        /// Samples:" instead of "Maximum Dimensions:".
        /// </summary>
        public string AssayType3DViewText
        {
            get { return RackMode ? "3D View" : "3D Microplate"; }
        }

        public string AssayTypeEnable3DViewText
        {
            get { return RackMode ? "Enable 3D View" : "Enable 3D Microplate Endpoint View"; }
        }

        public string AssayTypeMaximumDimensionText
        {
            get { return RackMode ? "Maximum Samples:" : "Maximum Dimensions:"; }
        }

        public double SelectedRack3DViewSize
        {
            get { return LocalSettingsProvider.View3DMaxRackSize; }
            set
            {
                // Casting the double to int drops any fraction, so setting 96.7 stores 96. The
                // getter returns the stored integer, which means the bound value can differ from
                // the value that was set.
                LocalSettingsProvider.View3DMaxRackSize = (int)value;
                isBusy = true;
                RaisePropertyChanged(() => SelectedRack3DViewSize);
            }
        }

        public bool EnableEventScriptsEditor
        {
            // Returns false whenever scripts cannot be viewed, whatever the stored setting is. The
            // setter still saves the raw value, so it takes effect again once CanViewScripts
            // becomes true.
            get { return CanViewScripts && LocalSettingsProvider.EnableEventScriptsEditor; }
            set
            {
                LocalSettingsProvider.EnableEventScriptsEditor = value;
                RaisePropertyChanged("EnableEventScriptsEditor");
                if (!value)
                {
                    // Turning the editor off also hides the events panel. That setter saves
                    // ShowEventsPanel as false and refreshes the two grid-visibility properties.
                    EventScriptEditorVisible = false;
                }
            }
        }

        public bool ShowDeveloperTools
        {
            // Developer tools show only when the pro license feature is present.
            // DeveloperReportXmlControlVisible is built from this property, which is why the
            // setter notifies it too.
            get { return IsProLicenseAvailable && LocalSettingsProvider.ShowDeveloperTools; }
            set
            {
                LocalSettingsProvider.ShowDeveloperTools = value;
                RaisePropertyChanged("ShowDeveloperTools");
                RaisePropertyChanged("DeveloperReportXmlControlVisible");
            }
        }

        public bool CalculateAlwaysEnabled
        {
            get { return LocalSettingsProvider.CalculateAlwaysEnabled; }
            set
            {
                // The setter notifies CanCalculate and IsCalculateButtonEnabled but does not raise
                // a notification for CalculateAlwaysEnabled itself.
                LocalSettingsProvider.CalculateAlwaysEnabled = value;
                RaisePropertyChanged("CanCalculate");
                RaisePropertyChanged("IsCalculateButtonEnabled");
            }
        }

        public string ReportFilePath
        {
            get
            {
                IAssayPackageResultsVersion version = DataHub.CurrentResultsVersion;
                // Gives null when DataHub has no current results version.
                return version?.ReportFilePath;
            }
        }

        public bool DeveloperReportXmlControlVisible
        {
            get { return ShowDeveloperTools && !IsInProtocolMode; }
        }

        public assayLayoutsType AssayMode
        {
            get { return DataHub.AssayMode; }
        }

        public RelayCommand UpgradeLicenseCommand
        {
            get { return LicenseDetails.UpgradeLicenseCommand; }
        }

        public bool IsProLicenseAvailable
        {
            get { return hasLicenseFeature; }
        }

        public bool IsDeveloperToolsVisible
        {
            get { return IsProLicenseAvailable; }
        }

        public bool CanViewScripts
        {
            get { return canViewScripts; }
        }

        public string XmlSource
        {
            get { return DataHub.ConfigXml; }
            set
            {
                // isDirty is true only while SaveUpdatedConfigFile runs and is cleared straight
                // after. The edited-state notification and PushCurrentVersionSettings run only
                // once the save has returned.
                isDirty = true;
                DataHub.SaveUpdatedConfigFile(value, false);
                isDirty = false;
                RaisePropertyChanged(() => XmlSource);
                NotifyEditedState(false, true);
                DataHub.PushCurrentVersionSettings(false, false);
            }
        }

        private EventScriptingManager EventScriptingManager
        {
            get
            {
                // Registration is checked first, so callers get null when no scripting manager is
                // registered and the container is never asked to resolve it.
                if (!Container.IsRegistered<EventScriptingManager>())
                {
                    return null;
                }
                return Container.Resolve<EventScriptingManager>();
            }
        }

        public bool CustomEventEnabled
        {
            get
            {
                EventScriptingManager manager = EventScriptingManager;
                // Counts as false when no scripting manager is available.
                return manager != null && manager.CustomEventExists;
            }
        }

        public string AssayXmlBindings
        {
            get { return DataHub.BindingsConfigurationXml; }
        }

        public bool PropertiesPanelAvailable
        {
            get { return isCalculating; }
            private set
            {
                // Setting the same value again does nothing, so no redundant PropertyChanged is
                // raised. The same guard pattern is used by the other private setters below.
                if (isCalculating == value)
                {
                    return;
                }
                isCalculating = value;
                RaisePropertyChanged("PropertiesPanelAvailable");
            }
        }

        public IExternalContext PropertyEditorContext
        {
            get { return propertyEditorContext; }
        }

        public bool MatrixTransformEditorAvaliable
        {
            get { return isPermissionChecked; }
            private set
            {
                if (isPermissionChecked == value)
                {
                    return;
                }
                isPermissionChecked = value;
                RaisePropertyChanged(() => MatrixTransformEditorAvaliable);
            }
        }

        public string MatrixTransformAnalysisXml
        {
            get { return lastSavedPath; }
            set
            {
                // The new XML is handed to SetMatrixTransformXml. The matrix-transform config is
                // then spliced into the current XmlSource, and isMatrixXmlFrozen stays true for
                // the whole update. When SuppressMTAPropertiesEditorUpdate is set, the config is
                // saved with the second argument true and only XmlSource is notified. This skips
                // the NotifyEditedState and PushCurrentVersionSettings calls that the XmlSource
                // setter would make.
                SetMatrixTransformXml(value);
                isMatrixXmlFrozen = true;
                string configXml = MatrixTransformXmlHelper.ReplaceMtaConfig(XmlSource, lastSavedPath);
                if (SuppressMTAPropertiesEditorUpdate)
                {
                    isDirty = true;
                    DataHub.SaveUpdatedConfigFile(configXml, true);
                    isDirty = false;
                    RaisePropertyChanged(() => XmlSource);
                }
                else
                {
                    XmlSource = configXml;
                }
                isMatrixXmlFrozen = false;
            }
        }

        public IEnumerable<string> TransformEditorMatrixNames
        {
            get { return customMatrixNames; }
            private set
            {
                // Only a different instance counts as a change. If the same collection is changed
                // in place, no notification is raised.
                if (ReferenceEquals(customMatrixNames, value))
                {
                    return;
                }
                customMatrixNames = value;
                RaisePropertyChanged(() => TransformEditorMatrixNames);
            }
        }

        public int TransformChartIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex == value)
                {
                    return;
                }
                selectedIndex = value;
                RaisePropertyChanged(() => TransformChartIndex);
            }
        }

        public EventScriptingViewModel ScriptingModel
        {
            get { return scriptingViewModel; }
            set
            {
                scriptingViewModel = value;
                RaisePropertyChanged("ScriptingModel");
            }
        }

        public bool EventScriptEditorVisible
        {
            // Needs both the stored ShowEventsPanel flag and CanViewScripts. The setter notifies
            // both grid-visibility properties, because they are derived from this one.
            get { return LocalSettingsProvider.ShowEventsPanel && CanViewScripts; }
            set
            {
                LocalSettingsProvider.ShowEventsPanel = value;
                RaisePropertyChanged("EventScriptEditorVisible");
                RaisePropertyChanged("PropertiesGridVisible");
                RaisePropertyChanged("PropertiesAndEventsGridVisible");
            }
        }

        public bool PropertiesPanelVisible
        {
            // The panel shows only if it is available and also enabled in local settings. Saving
            // true while it is unavailable keeps the setting but still reads back as false.
            get { return PropertiesPanelAvailable && LocalSettingsProvider.ShowPropertiesPanel; }
            set
            {
                LocalSettingsProvider.ShowPropertiesPanel = value;
                RaisePropertyChanged("PropertiesPanelAvailable");
                RaisePropertyChanged("PropertiesPanelVisible");
                RaisePropertyChanged("PropertiesGridVisible");
                RaisePropertyChanged("PropertiesAndEventsGridVisible");
            }
        }

        public bool PropertiesGridVisible
        {
            // True when either panel is shown. For example, if properties are visible and events
            // are hidden, this is true while PropertiesAndEventsGridVisible is false.
            get { return PropertiesPanelVisible || EventScriptEditorVisible; }
        }

        public bool PropertiesAndEventsGridVisible
        {
            get { return PropertiesPanelVisible && EventScriptEditorVisible; }
        }

        public bool CanModifyMatrixTransformConfiguration
        {
            get { return Permissions.CanModifyMatrixTransformConfiguration; }
        }

        public FlaggingViewModel FlagViewModel
        {
            get { return flagViewModel; }
            set
            {
                flagViewModel = value;
                RaisePropertyChanged(() => FlagViewModel);
            }
        }

        public IEnumerable<AssaySectionViewModel> Sections
        {
            get { return activeSections; }
        }

        public AssaySectionViewModel SelectedSection
        {
            get { return selectedSection; }
            private set { SetSelectedSection(value); }
        }

        public int SelectedSectionIndex
        {
            // IndexOf gives -1 when there is no selection or the selected section is not in the
            // active list.
            get { return activeSections.IndexOf(SelectedSection); }
            set
            {
                // Indexes outside 0 to Count-1 are ignored. A setter call with -1, or with Count,
                // leaves the selection as it is.
                if (value < 0 || value >= activeSections.Count)
                {
                    return;
                }
                Log.Debug("Selected section index: " + value, LastExceptionHolder.LastException);
                SelectedSection = activeSections[value];
            }
        }

        public Container2 ResultsSection
        {
            get { return activeLayout; }
            private set
            {
                // The check uses reference identity, so assigning the same layout object again
                // raises no notification.
                if (ReferenceEquals(activeLayout, value))
                {
                    return;
                }
                activeLayout = value;
                RaisePropertyChanged("ResultsSection");
            }
        }

        public string Notes
        {
            // Notes are loaded from DataHub on the first read and kept after that. If GetNotes
            // returns null, the field stays null and DataHub is asked again on the next read.
            get { return selectedEventName ?? (selectedEventName = DataHub.GetNotes()); }
            set
            {
                selectedEventName = value;
                // Each edit passes the new text to delayEngine.Restart, and then the screen is
                // marked as edited through IsEdited.
                delayEngine.Restart(value);
                RaisePropertyChanged(() => Notes);
                IsEdited = true;
            }
        }

        public bool IsNotesReadOnly
        {
            get
            {
                // Notes can be edited only when the permission flag allows it and the security
                // check allows EditNotes. In every other case they are read-only.
                if (Permissions.CanModifyNotes)
                {
                    return !Security.CanPerformOperation(Operations.EditNotes, false, false);
                }
                return true;
            }
        }

        public string LogsHeader
        {
            get { return resultsPath; }
            set
            {
                resultsPath = value;
                RaisePropertyChanged(() => LogsHeader);
            }
        }

        public bool IsLogSupported
        {
            get { return isSigningInProgress; }
            private set
            {
                if (isSigningInProgress == value)
                {
                    return;
                }
                isSigningInProgress = value;
                RaisePropertyChanged(() => IsLogSupported);
            }
        }

        public AnalysisLogsPanelViewModel AnalysisLogsPanelViewModel
        {
            get { return logsPanel; }
        }

        public bool CanChangeResultsVersion
        {
            get { return Permissions.CanModifyResultsVersions; }
        }

        public bool CanPerformPurge
        {
            get
            {
                // Purge needs both the results-version permission and the Purge operation check to
                // pass. Rollback below follows the same rule with the RollBack operation.
                return Permissions.CanModifyResultsVersions
                       && Security.CanPerformOperation(Operations.Purge, false, false);
            }
        }

        public bool CanPerformRollback
        {
            get
            {
                return Permissions.CanModifyResultsVersions
                       && Security.CanPerformOperation(Operations.RollBack, false, false);
            }
        }

        public bool CanPerformSave
        {
            // Save is offered when either the protocol save or the results save is possible. Those
            // two checks depend on mode, so usually only one of them applies.
            get { return CanPerformSaveProtocol || CanPerformSaveResults; }
        }

        public bool CanPerformSaveOperation
        {
            // Unlike CanPerformSave, this checks only the security operation for the current mode
            // and does not look at the protocol flags.
            get { return IsInProtocolMode ? CanPerformSaveProtocolOperation : CanPerformSaveResultsOperation; }
        }

        public bool CanPerformSaveProtocol
        {
            // Saving a protocol also needs the analysis to be opened as a protocol and
            // SaveChangesToProtocol to be set, on top of the operation check.
            get { return CanPerformSaveProtocolOperation && IsOpenedAsProtocol && SaveChangesToProtocol; }
        }

        public bool CanPerformSaveResults
        {
            get { return CanPerformSaveResultsOperation && !IsInProtocolMode; }
        }

        public bool CanPerformSaveProtocolAs
        {
            // Save-protocol-as and export-protocol rely on the same SaveProtocolAs operation but
            // on opposite modes, so at most one of them is true at a time.
            get { return CanPerformSaveProtocolAsOperation && IsInProtocolMode; }
        }

        public bool CanPerformExportProtocol
        {
            get { return CanPerformSaveProtocolAsOperation && !IsInProtocolMode; }
        }

        public bool CanPerformSaveResultsAs
        {
            get { return CanPerformSaveResultsAsOperation && !IsInProtocolMode; }
        }

        private bool CanPerformSaveProtocolOperation
        {
            // Each private check calls Security.CanPerformOperation with its own operation and the
            // same two false arguments.
            get { return Security.CanPerformOperation(Operations.SaveProtocol, false, false); }
        }

        private bool CanPerformSaveResultsOperation
        {
            get { return Security.CanPerformOperation(Operations.SaveResults, false, false); }
        }

        private bool CanPerformSaveProtocolAsOperation
        {
            get { return Security.CanPerformOperation(Operations.SaveProtocolAs, false, false); }
        }

        private bool CanPerformSaveResultsAsOperation
        {
            get { return Security.CanPerformOperation(Operations.SaveResultsAs, false, false); }
        }

        public bool ShowSaveBackstageTab
        {
            // The backstage save tab appears when any save-related operation is allowed in either
            // mode, even if no specific save command is enabled.
            get { return CanPerformSaveOperation || CanPerformSaveProtocolAsOperation || CanPerformSaveResultsAsOperation; }
        }

        public RelayCommand CopyVersionToClipboardCommand
        {
            // Each command getter returns a stored field, so every binding gets the same
            // RelayCommand instance.
            get { return calculateCommand; }
        }

        public RelayCommand CopyToClipboardCommand
        {
            get { return saveCommand; }
        }

        public RelayCommand EditRunDetailsCommand
        {
            get { return saveProtocolAsCommand; }
        }

        public RelayCommand SaveCommand
        {
            get { return saveResultsAsCommand; }
        }

        public RelayCommand SaveResultsAsCommand
        {
            get { return exportProtocolCommand; }
        }

        public RelayCommand SaveProtocolAsCommand
        {
            get { return signProtocolCommand; }
        }

        public RelayCommand ExportProtocolAsCommand
        {
            get { return signResultsCommand; }
        }

        public RelayCommand OpenFontPickerCommand
        {
            get { return exportReportCommand; }
        }

        public RelayCommand PurgeCommand
        {
            get { return toggleLogsCommand; }
        }

        public RelayCommand RollbackCommand
        {
            get { return refreshCommand; }
        }

        public RelayCommand CustomEventCommand
        {
            get { return switchToResultsCommand; }
        }

        public RelayCommand OpenReportCommand
        {
            get { return switchToProtocolCommand; }
        }

        public RelayCommand CopyReportPathCommand
        {
            // Like the other command getters, this returns the field unchanged. If that field is
            // null, the bound control has no command.
            get { return closeCommand; }
        }
    }
}
