/*
 * Handles the analysis view model's events and commands. It reacts to plate, license, protocol,
 * data hub, report and version-list changes, and opens the font picker and the import and export
 * wizards. Each wizard is built in its own child dependency container, which is disposed when the
 * dialog closes. Save paths come from the package's original file paths, and whether saving is
 * allowed depends on how the document was opened and the current mode. The `versions` collection
 * is rebuilt from `Package.Results` and tracks the selected version, or is resynchronised in place
 * when versions change.
 */
using System;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using NormeRex;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.DataImport;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Shared;
using NormeRex.PlugIns.AnalysisControl;
using NormeRex.PlugIns.Saam;
using Clipboard = System.Windows.Clipboard;
using Path = System.IO.Path;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;

namespace ImportWizard
{
    using NormeRex.PlugIns;

    sealed partial class AnalysisViewModel : ViewModelBase, IObserver<ICustomNames>, IDisposable
    {
        private void OnPlateAllChanged(object sender, PlateAllChangeEventArgs e)
        {
            TransformEditorMatrixNames = e.Containers.CustomMatrixNames;
        }

        private void OnLicenseUpdated(object sender, NormeRex.Desktop.Controls.LicenseUpdatedEventArgs e)
        {
            ShowLicenseExpiration();
        }

        private void ShowLicenseExpiration()
        {
            LicenseValidator.DisplayLicenseExpirationMessage();
        }

        private void OnProtocolChanged(object sender, EventArgs e)
        {
            NotifyEditedState(false, true);
        }

        /// <summary>
        /// When `isDirty` is set, hub updates are ignored here, so values the user has edited are
        /// not overwritten by the hub's parameters.
        /// </summary>
        private void OnDataHubUpdated(object sender, UpdateReason e)
        {
            if (!isDirty)
                ApplyConfigParameters(DataHub.Parameters);
        }

        private void OnVersionsChanged(object sender, EventArgs e)
        {
            SyncVersionItems();
        }

        private void CopyVersionInfo()
        {
            // Puts the version and the release date on the clipboard as one line, separated by a
            // single space.
            Clipboard.SetText(NormeRexVersion + @" " + NormeRexReleaseDate);
        }

        private void CopyAssayName()
        {
            Clipboard.SetText(AssayName);
        }

        private bool TryGetProtocolPath(out string targetFilePath)
        {
            return TrySaveFile("Protocol", Package.OriginalProtocolPath, out targetFilePath);
        }

        private bool TryGetResultsPath(out string targetFilePath)
        {
            return TrySaveFile("Results", GetResultsPath(), out targetFilePath);
        }

        /// <summary>
        /// If there is no original results path, a unique path is generated in the results folder.
        /// It uses the protocol's file name without its extension and the ".assay-results"
        /// extension, so "Assay1.prot" gives a name based on "Assay1".
        /// </summary>
        private string GetResultsPath()
        {
            return string.IsNullOrEmpty(Package.OriginalResultsPath)
                ? Paths.GenerateUnique(AssayData.ResultsFolderPath, Path.GetFileNameWithoutExtension(Package.OriginalProtocolPath), ".assay-results", false)
                : Package.OriginalResultsPath;
        }

        private bool TrySaveFile(string documentTitle, string originalFilePath, out string targetFilePath)
        {
            // For example, title "Results" with "run.assay-results" gives the filter "Assay
            // Results File|*.assay-results". The dialog opens in the original file's folder and
            // suggests its file name.
            var filter = $"Assay {documentTitle} File|*{Path.GetExtension(originalFilePath)}";

            return FileDialog.TrySaveFile(Path.GetDirectoryName(originalFilePath), out targetFilePath,
                    Owner, filter, $@"Save {documentTitle}", Path.GetFileName(originalFilePath));
        }

        private void ShowFontPicker()
        {
            // An empty stored font name falls back to "Tahoma", and a stored size of zero falls
            // back to 10.
            var dialog = new FontPickerDialog
            {
                Container = Container.Resolve<IDependencyContainer>(),
                FontName = !string.IsNullOrEmpty(LocalSettingsProvider.ReportFontName) ? LocalSettingsProvider.ReportFontName : "Tahoma",
                FontSize = LocalSettingsProvider.ReportFontSize != 0 ? LocalSettingsProvider.ReportFontSize : 10
            };
            // Font settings reach the hub only when the dialog returns true; cancelling or closing
            // with a null result changes nothing.
            if (dialog.ShowDialog() == true)
            {
                DataHub.UpdateFontSettings(dialog.FontName, dialog.FontSize);
            }
        }

        private void ShowImportWizard()
        {
            // Registrations made below live only in this child container and are released when the
            // using block ends.
            using (var dependencyContainer = Container.CreateChildContainer())
            {
                RegisterDialogServices(dependencyContainer);

                var importWizardContext = dependencyContainer.Resolve<ImportWizardContext>();
                importWizardContext.Target = ResolveImportTarget();
                // The context is given its target before being registered as an instance, so the
                // step and wizard resolved later from this container get this configured object.
                dependencyContainer.RegisterInstance(importWizardContext);

                dependencyContainer.RegisterSingleton<ISeriesFlagging, PreviewSeriesFlagging>();

                Log.Debug("Launching Import Wizard.", null);

                var step = dependencyContainer.Resolve<ImportPageStep>();

                var viewModel = dependencyContainer.Resolve<WizardViewModel>();
                viewModel.IconPath = "../../Assets/Images/import16.png";
                viewModel.Title = "Import Wizard";
                viewModel.Init(step);
                // The closing handler is attached only while the modal dialog is open and is
                // detached once ShowDialog returns.
                viewModel.Closing += OnImportWizardClosing;
                dependencyContainer.RegisterInstance(viewModel);
                var wizard = CreateDialogWindow(dependencyContainer);
                wizard.ShowDialog();
                viewModel.Closing -= OnImportWizardClosing;
            }
        }

        /// <summary>
        /// Returns null when the selected section's model is neither a target collection nor a
        /// single import target.
        /// </summary>
        private IImportTarget ResolveImportTarget()
        {
            var model = SelectedSection.BaseModel;

            if (model is IImportTargetCollection targets)
            {
                    if (SelectedSection is ITabbedImportTarget tabbedTarget)
                    {
                        // On tab index 5 the target is looked up by the container-IDs name derived
                        // from the measurements. If no target has that name the result is null,
                        // with no fallback to the first target.
                        if (tabbedTarget.SelectedTabIndex == 5)
                        {
                            var plateIDsTargetName = ImportTargetNaming.GetContainerIDsTargetName(DataHub.Measurements);
                            return targets.Targets.FirstOrDefault(target => target.ImportTargetName == plateIDsTargetName);
                        }
                    }

                // An empty target collection yields null.
                return targets.Targets.FirstOrDefault();
            }

            if (model is IImportTarget importTarget)
            {
                return importTarget;
            }

            return null;
        }

        private bool CanSaveChanges()
        { 
            // Opening a result file in protocol mode is an invalid combination and throws rather
            // than returning false.
            if (!IsOpenedAsProtocol && IsInProtocolMode)
                throw new ArgumentException(@"The result cannot be opened in protocol mode.");

            if (!IsOpenedAsProtocol)
                return CanSaveResults();

            // When opened as a protocol but not in protocol mode, either permission is enough:
            // results-only permission returns true here.
            return IsInProtocolMode ? CanSaveProtocol() : CanSaveResults() || CanSaveProtocol();
        }

        private void ShowSaveForbiddenProtocol()
        {
            SaamProvider.Display(KnownNotifications.SaveForbiddenOnImport, NormeRex.PlugIns.Saam.SaamMessageType.Error, true, false, "You do not have permission to save changes to the protocol.");
        }

        private void ShowSaveForbiddenResult()
        {
            SaamProvider.Display(KnownNotifications.SaveForbiddenOnImport, NormeRex.PlugIns.Saam.SaamMessageType.Error, true, false, "You do not have permission to save changes to the result.");
        }

        private void ShowExportWizard()
        {
            using (var dependencyContainer = Container.CreateChildContainer())
            {
                RegisterDialogServices(dependencyContainer);

                // The context is registered as a singleton, so the configurations read here come
                // from the same instance the steps resolve.
                dependencyContainer.RegisterSingleton<ExportWizardContext>();
                var configs = dependencyContainer.Resolve<ExportWizardContext>().Configurations;

                // A null or empty configuration list starts the wizard at the format step. Any
                // configuration starts it at the multi-configuration step, and both are handled as
                // ExportStepBase.
                var multipleConfigSupport = configs?.Any() ?? false;

                var step =
                    multipleConfigSupport
                        ? dependencyContainer.Resolve<ExportWizardStepViewModel>()
                        : (ExportStepBase)
                        dependencyContainer.Resolve<FormatStep>();

                var viewModel = dependencyContainer.Resolve<WizardViewModel>();
                viewModel.IconPath = "../../Assets/Images/export16.png";
                viewModel.Title = "Export Wizard";
                viewModel.Init(step);
                var wizard = CreateDialogWindow(dependencyContainer);
                wizard.ShowDialog();
            }
        }

        private void OnRoutineChanged(AnalysisRoutineWrapper view)
        {
            IsLogSupported = view.IsLogSupported;
        }

        private void SaveNotes(object notes)
        {
            // Null notes are skipped entirely: no audit entry, no hub update and no edited-state
            // change. Otherwise two audit entries bracket the update, and the second one records
            // the new text.
            if (notes != null)
            {
                Security.AddAuditTrailEntryOperation(Operations.EditNotes);
                DataHub.UpdateRunDetailsNotes(notes.ToString());
                Security.AddAuditTrailEntryOperation(Operations.EditNotes, $"Notes updated: {notes}");
                NotifyEditedState(false, true);
            }
        }

        private void OnReportUpdated(object sender, AnalysisReportUpdatedEventArgs e)
        {
            // The report is loaded (or detached) through the UI dispatcher because this event may
            // arrive off the UI thread. The notifications below are raised at once and may run
            // before the new report is in place.
            DispatcherHelper.CheckBeginInvokeOnUI(new ReportUpdatedClosure { Owner = this, UpdateArgs = e }.ApplyReportUpdate);

            RaisePropertyChanged(() => SaveTipContent);
            RaisePropertyChanged(() => IsCalculateButtonEnabled);
            // Persistence is updated in the same synchronous pass as the notifications, not inside
            // the dispatched closure.
            UpdatePackagePersistence();
            RaisePropertyChanged(() => Title);
            RaisePropertyChanged(() => ReportFilePath);
            RaisePropertyChanged(() => IsInProtocolMode);
            RaisePropertyChanged(() => DeveloperReportXmlControlVisible);
        }

        private void RefreshVersions(bool keepSelection = false)
        {
            var results = Package.Results;
            // With no results loaded, the list and the selection are left untouched.
            if (results == null)
                return;

            var resultsVersions = results.Versions.ToList();
            // The old selection's position is taken before the list is cleared, because afterwards
            // the old item can no longer be found.
            var selectedIndex = versions.IndexOf(selectedVersion);
            activeVersion = null;
            UpdateLogsHeader();
            versions.Clear();

            foreach (var resultsVersion in resultsVersions)
            {
                // Items are numbered from 1 in the order of the results' versions.
                versions.Add(new VersionItemViewModel(versions.Count + 1, resultsVersion, false));
            }

            // For example, with the second of three items selected and keepSelection true, the
            // rebuilt second item is selected. Without keepSelection, or if that index no longer
            // exists, the last item is selected. An empty list passes null.
            var newSelection = selectedIndex > -1 && selectedIndex < versions.Count && keepSelection
                ? versions.ElementAt(selectedIndex)
                : versions.LastOrDefault();
            SetSelectedVersion(newSelection);
        }

        private void SyncVersionItems()
        {
            var resultsVersions = Package.Results?.Versions.ToList();
            if (resultsVersions != null)
            {
                // Only the overlapping range is updated: with 4 result versions and 3 items, the
                // first 3 items get new versions. Extra versions are not added and extra items are
                // not removed.
                for (int count = Math.Min(resultsVersions.Count, versions.Count), i = 0; i < count; i++)
                {
                    versions[i].Version = resultsVersions[i];
                }
            }
        }
    }
}
