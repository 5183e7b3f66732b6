using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Saam;
using IO = System.IO;

namespace ImportWizard
{
    internal sealed partial class AnalysisViewModel : ViewModelBase, NormeRex.PlugIns.IObserver<ICustomNames>, IDisposable
    {
        /// <summary>
        /// Despite its name, this writes the protocol via SaveProtocolAs; SaveProtocolToFile is its only
        /// shown caller. Its own catch handles export failures, so RunWithPathAsync sees only those
        /// from the version check or the progress window.
        /// </summary>
        private async Task LoadResultsAsync(string protocolFileName)
        {
            if(!DataHub.ValidateProtocolVersion())
            {
                return;
            }
            // The progress window stays open until the method returns, including on failure,
            // because disposal runs in both paths.
            using var blockingWindow = await ProgressNotification.RunAsync();
            try
            {
                // The export runs off the UI thread so the progress window stays responsive; the
                // property updates after the await run back on the calling context.
                var packageName = await Task.Factory.StartNew(() =>
                {
                    DataHub.SaveProtocolAs(protocolFileName);

                    return Path.GetFileName(protocolFileName);
                });

                UpdatePackagePersistence();

                RaisePropertyChanged("SaveTipContent");

                SaamProvider.Remove(KnownNotifications.ProtocolReadonly);

                RaisePropertyChanged(() => Title);

                var backgroundNotification = PopupNotificationService.Show(packageName + " saved.", "Protocol Saved");
            }
            catch(Exception exception)
            {
                Log.Error("Unable to save current protocol to \"" + protocolFileName + "\".", exception);

                var backgroundNotification = PopupNotificationService.Show(
                    "Unable to save the protocol to a desired location.",
                    "Save Protocol",
                    NotificationType.Error);
            }
        }

        //  PBI 462; Return a bool so the caller can tell if they are OK to proceed
        private async Task<bool> TryPromptForNewResultsProcessingAsync()
        {
            if(SelectedVersion.Version != null)
            {
                //  The user isn't calculating new results, so go ahead and save.
                return true;
            }

            // The prompt is skipped when a stored version is selected, so it only appears while
            // new results are pending.
            switch(MessageBoxManager.Show(string.Format(SaveToLibraryPrompt, DataHub.GetLatestResultsVersionIndex()), "Calculate New Results?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, Owner) )
            {
                case MessageBoxResult.Yes:
                    //  Process results and save, normally as is always done.
                    return await CheckProtocolAsync();
                // No saves the existing results without calculating new ones.
                case MessageBoxResult.No:
                    return true;
                // Cancel or closing the box returns false so the caller does not proceed.
                default:
                    //  Don't do anything
                    return false;
            }
        }

        /// <summary>
        /// Despite its name, this writes the results via SaveResultsAs; SaveResultsToFile is its
        /// only shown caller.
        /// </summary>
        private async Task LoadProtocolAsync(string protocolFileName)
        {
            if(!DataHub.ValidateProtocolVersion())
            {
                return;
            }

            //  Save the results to a file
            await RunProgressNotificationAsync(new ResultsContext { Owner = this, DestinationPath = protocolFileName }.SaveResultsAsync);

            UpdatePackagePersistence();

            //  Remove the results readonly alert
            SaamProvider.Remove(KnownNotifications.ResultsReadonly);

            //  Notify the user that we successfully saved
            RaisePropertyChanged(() => Title);

            var backgroundNotification = PopupNotificationService.Show(IO.Path.GetFileName(protocolFileName) + " saved.", "Results Saved");
        }

        /// <summary>
        /// Async void, so any exception must be caught inside; RunWithPathAsync logs it and shows a
        /// notification.
        /// </summary>
        private async void SaveProtocolToFile()
        {
            if(!TryGetProtocolPath(out var protocolPath))
            {
                return;
            }

            await RunWithPathAsync(LoadResultsAsync, protocolPath);
        }

        private async void SaveResultsToFile()
        {
            if(!TryGetResultsPath(out var resultsPath))
            {
                return;
            }

            await RunWithPathAsync(LoadProtocolAsync, resultsPath);
        }

        private async Task RunWithPathAsync(Func<string, Task> saveAction, string saveFile)
        {
            try
            {
                await saveAction(saveFile);
            }
            catch(Exception ex)
            {
                Log.Error("Failed to complete save operation.", ex);

                var backgroundNotification = PopupNotificationService.Show(
                    "Unable to save the package file in a desired location.",
                    "Operation Failed");
            }
        }

        internal async void SetSelectedSection(AssaySectionViewModel section)
        {
            if(ReferenceEquals(selectedSection, section))
            {
                return;
            }

            // The field is updated before the await, so a second call made during the await
            // compares against the new section and returns early for a duplicate.
            var previousSection = selectedSection;
            selectedSection = section;

            await Dispatcher.CurrentDispatcher.InvokeAsync(() => new SelectedSectionClosure { Owner = this, PreviousSection = previousSection, NewSection = section }.ApplySectionChange());

            // A null section clears the selection, so its name is read only when there is one.
            Log.Debug($"SetSelectedSection complete: {section?.CustomName}");
        }
    }
}
