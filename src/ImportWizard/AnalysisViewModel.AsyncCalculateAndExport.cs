/*
 * Handles what follows a closed import wizard, the export and save-to-library commands, protocol
 * checks, calculation and version switching for the analysis view. Command and event entry points
 * are async void and await the task-returning helpers; Calculate and ChangeVersion return tasks of
 * their own. ChangeVersion keeps isResultsSaved true while the data hub changes version, and
 * resets it to false on both the failure path and the success path.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Saam;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;

namespace ImportWizard
{
#pragma warning disable VSTHRD100 // Avoid async void methods
    sealed partial class AnalysisViewModel : ViewModelBase, NormeRex.PlugIns.IObserver<ICustomNames>, IDisposable
    {
        async void OnImportWizardClosing(object sender, WizardClosingEventArgs e)
        {
            // A close that did not succeed returns at once, so nothing is saved.
            if (e.IsSuccess != true)
                return;

            // Saving comes before the calculation checks, so a successful close saves even when no
            // calculation is asked for.
            await SavePendingChangesAsync();

            // Only ImportWizardClosingEventArgs carries PerformCalculation; any other argument
            // type stops here, after saving.
            var importArgs = e as ImportWizardClosingEventArgs;
            if (importArgs == null || !importArgs.PerformCalculation)
                return;

            // Without Calculate permission, an error notification naming the operation's Def and
            // Op is shown and no calculation runs.
            if (!Security.CanPerformOperation(Operations.Calculate, true, false))
            {
                SaamProvider.Display(KnownNotifications.CanNotPerformCalculate, SaamMessageType.Error, true, false,
                    "You do not have permission to perform this operation\n(" + Operations.Calculate.Def + " " + Operations.Calculate.Op + ").");
                return;
            }

            await Calculator.CalculateAsync(true);
        }

        async void ExportFromResultsContext()
        {
            if (!IsResultsContextVisible)
                throw new InvalidOperationException("This feature is not available for protocols.");

            // The export wizard opens only when ConfirmCalculateAsync returns true for the Export
            // operation.
            if (await ConfirmCalculateAsync(NormeRex.PlugIns.Signatures.AuthoredOperation.Export))
                ShowExportWizard();
        }

        async void SaveToLibrary(int firstIndex, int lastIndex)
        {
            // The prompt runs inside the using block, so the child container is disposed even when
            // the user cancels.
            using (var container = Container.CreateChildContainer())
            {
                if (!await TryPromptForNewResultsProcessingAsync())
                    return;

                // Dialog services are registered before the wizard view model is resolved, so the
                // step, the wizard and the window all share this child container.
                RegisterDialogServices(container);
                var step = new SaveToLibraryStepViewModel(container, firstIndex, lastIndex);
                var vm = container.Resolve<WizardViewModel>();
                vm.IconPath = "../../Assets/Images/export16.png";
                vm.Title = "Save To Library";
                vm.Init(step);

                CreateDialogWindow(container).ShowDialog();
            }
        }

        async void CheckProtocol()
        {
            await CheckProtocolAsync();
        }

        async Task<bool> Calculate()
        {
            // When neither flag allows it, the call logs a warning and returns false without
            // calculating.
            if (!CanCalculate && !CalculateAlwaysEnabled)
            {
                Log.Warn("Calculate operation was invoked for the unchanged results. Canceled.");
                return false;
            }
            (SelectedSection as ParamTableViewModel)?.AcceptTableChanges(); //process current active editor

            var calculated = await Calculator.CalculateAsync(true);
            // Persistence and Title are refreshed whatever CalculateAsync returned.
            UpdatePackagePersistence();
            this.RaisePropertyChanged(() => Title);
            return calculated;
        }

        async Task ChangeVersion()
        {
            // With one version or none, only the three property notifications below run.
            if (versions.Count > 1)
            {
                if (activeVersion != null)
                {
                    // While a version is pending, any answer but OK restores the previous
                    // selection and leaves the data unchanged.
                    if (MessageBoxManager.Show(
                            string.Format("By changing the version you will lose the changes that have been made to pending Version {0} data. ", latestVersion.Index) +
                            string.Format("Press OK to change the version anyway or press Cancel to continue with pending Version {0}.", latestVersion.Index),
                            "NormeRex Analysis",
                            MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, Owner) != MessageBoxResult.OK)
                    {
                        RestorePreviousVersion();
                        return;
                    }
                }

                isResultsSaved = true;
                bool updated = false;
                // The progress notification ends when the version update returns.
                using (await ProgressNotification.RunAsync(true))
                {
                    updated = DataHub.UpdateCurrentVersion(selectedVersion.Version, latestVersion.Version);
                }

                // A failed update clears the flag, restores the previous selection and tells the
                // user, skipping the property notifications.
                if (!updated)
                {
                    isResultsSaved = false;
                    RestorePreviousVersion();
                    MessageBoxManager.Show("Changing version failed due to some unexpected error. Please see detailed information in logs. \r\nCurrent version was not changed.", "NormeRex Analysis",
                        MessageBoxButton.OK, MessageBoxImage.Exclamation, Owner);
                    return;
                }

                // After the reload, the Calculation and MtaGenerated notification groups are
                // cleared before the selected version is removed.
                await ReloadAsync();
                SaamProvider.RemoveGroup("Calculation");
                SaamProvider.RemoveGroup("MtaGenerated");
                RemoveSelectedVersion();
                isResultsSaved = false;
            }

            // These notifications run only when the method reaches its end, not after a cancel or
            // a failed update.
            this.RaisePropertyChanged(() => IsPurgeEnable);
            this.RaisePropertyChanged(() => IsRollbackEnable);
            this.RaisePropertyChanged(() => IsCalculateButtonEnabled);
        }
    }
#pragma warning restore VSTHRD100 // Avoid async void methods
}
