/*
 * Manages the analysis screen's result versions, applies configuration, keeps the section list and
 * selected section in sync, tracks edits, sets the save button text and icon, and runs custom
 * script events. Sections built from DataHub are wired to handlers that add them to or remove them
 * from activeSections as they are enabled or disabled. Edits go through NotifyEditedState, which
 * creates a working version on the UI dispatcher and may show a recalculation notice.
 * activeVersion is that working entry in versions, and latestVersion holds the earlier selection
 * so it can be restored.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using NormeRex;
using NormeRex.Data;
using NormeRex.Data.Roslyn;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Saam;
using NormeRex.Scripting.Events;
using NormeRex.Scripting.Events.EventModelParameters;
using System;
using System.Linq;
using System.Threading.Tasks;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;

namespace ImportWizard
{
    internal sealed partial class AnalysisViewModel : ViewModelBase, NormeRex.PlugIns.IObserver<ICustomNames>, IDisposable
    {
        private void UpdateActiveVersion(VersionItemViewModel version)
        {
            // Recorded before the no-op check, so even a repeated or null call updates what
            // RestorePreviousVersion returns to.
            latestVersion = SelectedVersion;
            if (selectedVersion == version || version == null)
                return;

            // Writes the backing field directly, bypassing the SelectedVersion property.
            selectedVersion = version;
            // The refresh runs on a thread-pool task and the task is discarded, so this method
            // returns without waiting.
            _ = Task.Factory.StartNew(ScheduleRefresh);
        }

        private void RestorePreviousVersion()
        {
            // Falls back to the selection recorded by the last UpdateActiveVersion call, which is
            // null if none was made.
            SetSelectedVersion(latestVersion);
        }

        private void ShowSettingsDialog()
        {
            var runDetailsWindow = Container.Resolve<RunDetailsWindow>();
            // The window and its view model are resolved separately. ShowDialog blocks until the
            // window closes.
            runDetailsWindow.DataContext = Container.Resolve<AssayRunDetailsViewModel>();
            runDetailsWindow.ShowDialog();
        }

        private void ApplyConfigParameters(ConfigParameters cfg)
        {
            Log.Debug("Applying config parameters...");
            this.configParameters = cfg;

            IsMultipleContainerModeAllowed = configParameters.IsMultipleContainerModeAllowed;
            ContainerName = configParameters.ContainerName;

            // Raised after the new config is stored, so bindings read the new source.
            RaisePropertyChanged(() => XmlSource);

            bool isMatrixTransform = TryGetMatrixTransformXml(out string xml);

            // The out value is passed on even when TryGetMatrixTransformXml returns false.
            SetMatrixTransformXml(xml);

            MatrixTransformEditorAvaliable = isMatrixTransform;

            // The panel shows when matrix transform XML exists or when assay bindings are
            // non-empty.
            PropertiesPanelAvailable = isMatrixTransform || !string.IsNullOrEmpty(AssayXmlBindings);

            NotifyRackModeChanged();
        }

        private void NotifyRackModeChanged()
        {
            RaisePropertyChanged(() => RackMode);
        }

        private void SetMatrixTransformXml(string mtDesign)
        {
            // While frozen, new XML is ignored and no change notification is raised.
            if (!this.isMatrixXmlFrozen)
            {
                this.lastSavedPath = mtDesign;
                RaisePropertyChanged(() => MatrixTransformAnalysisXml);
            }
        }

        private void AppendAllSections()
        {
            foreach (var sectionModel in this.DataHub.Sections)
                AppendSection(sectionModel);
        }

        private AssaySectionViewModel AppendSection(ConfigSectionBase sectionModel)
        {
            Log.Debug($"Appending section {sectionModel.CustomName}...");

            var sectionVM = SectionModelFactory.CreateViewModel(sectionModel);
            // A second section with the same Id replaces the earlier lookup entry.
            sectionsById[sectionVM.Id] = sectionVM;

            sectionVM.DataChanged += OnDataChanged;
            sectionVM.Refreshed += OnSectionSelected;
            sectionVM.StateChanged += OnSectionEnabledChanged;
            sectionVM.SubscribeToPermissions();

            // Disabled sections stay in sectionsById only, until StateChanged enables them.
            if (sectionVM.IsEnabled)
                activeSections.Add(sectionVM);

            // The first enabled section appended becomes selected. If none is enabled,
            // FirstOrDefault gives null and a later append tries again.
            if (SelectedSection == null)
                SelectedSection = activeSections.FirstOrDefault();

            return sectionVM;
        }

        private void OnSectionEnabledChanged(object sectionModel, EventArgs e)
        {
            // A sender of any other type throws InvalidCastException.
            var sectionVm = (AssaySectionViewModel)sectionModel;
            var oldSection = SelectedSection;
            var oldIndex = SelectedSectionIndex;

            if (sectionVm.IsEnabled)
            {
                if (!activeSections.Contains(sectionVm))
                    activeSections.Add(sectionVm);
                // Re-applies the earlier selection so the added section does not change it.
                SelectedSection = oldSection;
                return;
            }

            activeSections.Remove(sectionVm);
            // Clamps the index: with three active sections at index 2, removing one makes it 1. An
            // emptied list gives -1.
            SelectedSectionIndex = Math.Min(oldIndex, activeSections.Count - 1);
        }

        private void OnSectionSelected(object sectionModel, EventArgs e)
        {
            var sectionVM = sectionModel as AssaySectionViewModel;
            if (sectionVM != null)
                SelectedSection = sectionVM;
        }

        private void NotifyEditedState(bool applycfg = false, bool seteditFlag = true)
        {
            // Once results are saved, edits are no longer flagged.
            if (this.isResultsSaved)
                return;

            // isEditedOverride keeps IsEdited true even when seteditFlag is false.
            IsEdited = seteditFlag || this.isEditedOverride;

            // When config is applied, only AssayName is refreshed. No version is created and no
            // notice is shown.
            if (applycfg)
            {
                RaisePropertyChanged(() => AssayName);
                return;
            }

            // Runs at once if already on the UI thread, otherwise it is queued. The notice below
            // does not wait for it.
            DispatcherHelper.CheckBeginInvokeOnUI(EnsureDefaultVersion);
            ShowRecalculationNotice();
        }

        private void ShowRecalculationNotice()
        {
            // The notice appears only if calculation is allowed and the state holds changes that
            // affect calculation.
            if (!CanPerformCalculate || !DataHub.State.HasCalculableChanges)
                return;

            // The link inside the message calls CheckProtocol.
            SaamProvider.Display(
                KnownNotifications.RecalculationRequired,
                SaamMessageType.Information, true, true,
                "Press <a>Calculate</a> to generate the results for the new settings.",
                new LinkAction(link => CheckProtocol())
            );
        }

        private void EnsureDefaultVersion()
        {
            if (activeVersion == null)
            {
                // Index is count plus one, so two existing versions give index 3. Only one is made
                // until RemoveSelectedVersion clears activeVersion.
                activeVersion = new VersionItemViewModel(versions.Count + 1, null, true);
                versions.Add(activeVersion);
                UpdateLogsHeader();
                SetSelectedVersion(activeVersion);
            }

            RaisePropertyChanged(() => IsCalculateButtonEnabled);
        }

        private void UpdateLogsHeader()
        {
            // The version number appears only while a working version exists.
            if (activeVersion != null && SelectedVersion != null)
            {
                LogsHeader = string.Format("Logs (for results version {0})", SelectedVersion.Index);
                return;
            }

            LogsHeader = "Logs";
        }

        public void RefreshResultsView()
        {
            // With no package results, both notifications below are still raised.
            var latest = Package.Results?.Latest;
            if (latest != null)
            {
                // Switches to the results section if there is one, otherwise loads the report
                // files directly.
                if (ResultsSection != null)
                    SelectedSection = ResultsSection;
                else
                    LoadReport(latest.ReportFilePath, latest.ReportSideFilePaths);
            }

            RaisePropertyChanged(() => IsResultsContextVisible);
            RaisePropertyChanged(() => CanExportReport);
        }

        private void RemoveSelectedVersion()
        {
            var removed = versions.Remove(activeVersion);

            // If the working version was selected, the selection falls back to the last remaining
            // version, or null if none remain.
            if (selectedVersion == activeVersion)
                selectedVersion = versions.LastOrDefault();

            activeVersion = null;
            UpdateLogsHeader();
            RaisePropertyChanged(() => SelectedVersion);
        }

        private void UpdateSaveState()
        {
            // When neither save is possible, text and icon keep their previous values but
            // notifications are still raised.
            if (CanPerformSaveProtocol && CanPerformSaveResults)
            {
                SaveDescription = "Save changes to protocol and results files.";
                SaveButtonIcon = "../Assets/Images/saveboth32.png";
            }
            else if (CanPerformSaveProtocol && !CanPerformSaveResults)
            {
                SaveDescription = "Save changes to protocol file.";
                SaveButtonIcon = "../Assets/Images/saveprot32.png";
            }
            else if (CanPerformSaveResults)
            {
                SaveDescription = "Save changes to results file.";
                SaveButtonIcon = "../Assets/Images/saveres32.png";
            }

            RaisePropertyChanged(nameof(SaveDescription));
            RaisePropertyChanged(nameof(SaveButtonIcon));
        }

        internal void MarkEdited()
        {
            IsEdited = true;
        }

        public void FlushPendingCalculate()
        {
            // The 3D plate view is updated only when a busy state is being cleared.
            if (isBusy)
            {
                isBusy = false;
                Update3DPlateView();
            }
        }

        private void RunCustomEvent()
        {
            var executor = EventScriptingManager.PrepareExecutor<CustomEventParameters>(EventType.Custom);
            // A null executor means nothing is dispatched for the custom event.
            if (executor == null)
                return;

            // Gives the script Recalculate as its calculate operation and DataHub as its
            // measurement operations.
            executor.Parameters.CalculateOperation = new CalculateOperation(Recalculate);
            executor.Parameters.MeasurementsOperations = DataHub;
            executor.Parameters.CustomGroupOperations = Container.Resolve<ICustomGroupOperations>();
            DispatchScriptingEvent(EventType.Custom, executor);
        }
    }
}
