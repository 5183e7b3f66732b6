/*
 * Handles version purge and rollback, lifecycle scripting events and saving of results for the
 * analysis view model. Purge and rollback follow the same order: the user confirms in a dialog,
 * the package operation runs under a progress notification, the version list is refreshed and
 * IsEdited is set. Both read the shared selectedVersion, and rollback also reads the versions
 * list. Saving goes through InitializeAsync, which the save command and pending-change saves both
 * call.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Linq.Expressions;
using System.Windows.Controls;
using NormeRex;
using NormeRex.Data.Roslyn;
namespace ImportWizard
{
    internal sealed partial class AnalysisViewModel : GalaSoft.MvvmLight.ViewModelBase, NormeRex.PlugIns.IObserver<NormeRex.Desktop.Analysis.Helpers.ICustomNames>, IDisposable
    {
        async void PurgeVersions() {
            if (MessageBoxManager.Show(string.Format("The purge operation will delete all version data except the data for version {0}. ", selectedVersion.Index) + "This operation cannot be undone. Press OK to continue or Cancel to cancel.", "NormeRex Analysis", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) != MessageBoxResult.OK)
                return;
            // Read before the purge and refresh, so it holds the state the user confirmed.
            bool isLatestVersion;
            isLatestVersion = IsSelectedVersionLatest;
            using (await ProgressNotification.RunAsync())
                Package.PurgeResultsVersion(selectedVersion.Index);
            RefreshVersions(false);
            IsEdited = true;
            // The results section is called only when a version other than the latest was
            // selected.
            if (!isLatestVersion)
                ResultsSection?.ce7715b928741b1a35706fd26d4f2038b();
        }
        /// <summary>
        /// Lets callers start the scripting event without awaiting it.
        /// </summary>
        async void DispatchScriptingEvent(EventType scriptEvent, NormeRex.Scripting.Events.IEventScriptingExecutor executor) {
            await ExecuteScriptingEventAsync(scriptEvent, executor);
        }
        async Task ExecuteScriptingEventAsync(EventType scriptEvent, NormeRex.Scripting.Events.IEventScriptingExecutor executor) {
            // Does nothing if there is no executor or no script is registered for the event.
            if (executor != null && EventScriptingManager.EventExists(scriptEvent, null))
                await RunProgressNotificationAsync(new EventExecutionClosure { Executor = executor, EventKind = scriptEvent }.ExecuteAsync);
        }
        async void RollbackVersions() {
            // Versions after the selected one are removed. With 5 versions and the selected one at
            // index 2, firstRemovedIndex is 3 and 5 - 3 = 2, so the message reads "versions 4-5".
            // With the selected one at index 3, the difference is 1 and it reads "version 5".
            int firstRemovedIndex = versions.IndexOf(selectedVersion) + 1, versionCount = versions.Count;
            if (MessageBoxManager.Show("The rollback operation will delete all data for " + 
                (versionCount - firstRemovedIndex <= 1 ? 
                    string.Format("version {0}", versionCount) :
                    string.Format("versions {0}-{1}", firstRemovedIndex + 1, versionCount)) + ". This operation cannot be undone. Press OK to continue or Cancel to cancel.", "NormeRex Analysis", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) != MessageBoxResult.OK)
                return;
            using (await ProgressNotification.RunAsync())
                Package.RollbackResultsVersion(selectedVersion.Index);
            RefreshVersions(true);
            IsEdited = true;
            ResultsSection?.ce7715b928741b1a35706fd26d4f2038b();
        }
        async Task ExecuteCloseEventAsync() {
            await ExecuteScriptingEventAsync(EventType.PreExit, EventScriptingManager.PrepareExecutor<NormeRex.Scripting.Events.EventModelParameters.EventParametersBase>(EventType.PreExit));
        }
        /// <summary>
        /// Saves only when the protocol version is valid, and otherwise returns without doing
        /// anything. A package IO failure shows its own message. Any other failure shows a generic
        /// warning and is logged.
        /// </summary>
        internal async Task InitializeAsync() {
            if (DataHub.ValidateProtocolVersion())
                try {
                    await RunProgressNotificationAsync(SaveChangesAsync);
                    UpdatePackagePersistence();
                    RaisePropertyChanged(() => Title);
                }
                catch (AssayPackageIOException ex) {
                    PopupNotificationService.Show(ex.Message, 
                        "Save " + ex.PackageType, 
                        NormeRex.PlugIns.Notifications.NotificationType.Warning);
                }
                catch (Exception ex) {
                    PopupNotificationService.Show("Failed to save results file. Please check results naming settings.", "Save Results", 
                        NormeRex.PlugIns.Notifications.NotificationType.Warning);
                    Log.Error("Failed to save results file. Details:\r\n", ex);
                }
        }
        /// <summary>
        /// Any exception that escapes here is logged and shown as a warning, so it does not leave
        /// this async void method.
        /// </summary>
        async void ExecuteSaveCommand() {
            try {
                await InitializeAsync();
            }
            catch (Exception ex) {
                Log.Error("Save command failed.", ex);
                PopupNotificationService.Show("Failed to perform the operation.", "Save command Failed", NormeRex.PlugIns.Notifications.NotificationType.Warning);
            }
        }
        /// <summary>
        /// Saves only when CanSaveChanges allows it.
        /// </summary>
        async Task SavePendingChangesAsync() {
            if (CanSaveChanges())
                await InitializeAsync();
        }
    }
}
