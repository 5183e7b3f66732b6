/*
 * Handles the print, export and save steps of the analysis view model that involve the protocol
 * file. ConfirmCalculateAsync decides whether a print or export may go ahead: it may ask to
 * recalculate first, and it shows a SAAM warning when that calculation fails. ExportProtocolAsync
 * writes the protocol on a background task while a progress notification is shown, and
 * ExecuteSaveResults sends a user-chosen path to it. NotifySaamAboutProtocol builds the inline
 * text that tells the user where edits will be saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;

using NormeRex.Desktop.Analysis;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Saam;
using NormeRex.PlugIns.Signatures;

using static NormeRex.TextCaseExtensions;

namespace ImportWizard
{
    internal sealed partial class AnalysisViewModel
    {
        /// <summary>
        /// Prompts the user for confirmation before calculating the current protocol.
        /// </summary>
        internal async Task<bool> ConfirmCalculateAsync(AuthoredOperation authored)
        {
            // No prompt is needed when a stored version is selected or nothing calculable has
            // changed, so the operation goes ahead.
            if (SelectedVersion.Version != null || !DataHub.State.HasCalculableChanges)
            {
                return true;
            }

            // Without calculate permission the user can only go on with the latest saved results
            // or cancel.
            if (!Security.CanPerformOperation(Operations.Calculate, false, false))
            {
                var message = string.Format(NoCalculatePermissionMessage,
                    DataHub.GetLatestResultsVersionIndex(),
                    AuthoredOperationFormatting.ToActiveVerb(authored));

                switch (MessageBoxManager.Show(message, AuthoredOperationFormatting.ToActiveVerb(authored).ToTitleCase(),
                    MessageBoxButton.OKCancel, MessageBoxImage.Question))
                {
                    case MessageBoxResult.OK: return true;
                    case MessageBoxResult.Cancel: return false;
                }

                // Any result other than OK or Cancel still lets the operation continue.
                return true;
            }

            // Print maps to PrintAborted; every other operation maps to ExportAborted.
            NotificationKind kind = authored == AuthoredOperation.Print
                ? KnownNotifications.PrintAborted
                : KnownNotifications.ExportAborted;

            // Clears any abort warning left from an earlier attempt before asking again.
            SaamProvider.Remove(kind);

            var caption = AuthoredOperationFormatting.ToActiveVerb(authored).ToTitleCase() + " New Results?";
            var prompt = string.Format(SaveOrCalculateMessage,
                DataHub.GetLatestResultsVersionIndex(),
                AuthoredOperationFormatting.ToIngVerb(authored),
                AuthoredOperationFormatting.ToActiveVerb(authored));

            // Yes recalculates first, No goes on with the existing results, and Cancel stops the
            // operation.
            switch (MessageBoxManager.Show(prompt, caption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
            {
                case MessageBoxResult.Yes:
                    // A failed calculation stops the print or export; a warning is shown and the
                    // caller gets false on this branch.
                    if (await CheckProtocolAsync())
                    {
                        return true;
                    }

                    SaamProvider.Display(kind, SaamMessageType.Warning, true, false,
                        AuthoredOperationFormatting.ToActiveVerb(authored).ToTitleCase()
                        + " operation was aborted because of problems during calculation.");

                    return false;
                case MessageBoxResult.Cancel:
                    return false;
            }

            // Reached on No or any unhandled result, so the operation continues without
            // recalculating.
            return true;
        }

        /// <summary>
        /// Temporarily adds the progress notification and run the block of functions with the ProgressNotification active.
        /// </summary>
        private async Task RunProgressNotificationAsync(Func<Task> func)
        {
            // ConfigureAwait(true) resumes on the captured context, and the progress scope is
            // disposed even if func throws.
            using (await ProgressNotification.RunAsync(true).ConfigureAwait(true))
            {
                await func.Invoke().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Export the current protocol context to the specified file name
        /// </summary>
        private async Task ExportProtocolAsync(string fileName)
        {
            // An invalid protocol version ends the export quietly, with no progress or popup.
            if (!DataHub.ValidateProtocolVersion(false))
            {
                return;
            }

            using (await ProgressNotification.RunAsync(false).ConfigureAwait(true))
            {
                try
                {
                    // The export runs on a task-pool thread so the UI stays responsive; only the
                    // file name is returned for the message, e.g. a path ending in run1.xml gives
                    // run1.xml.
                    string exportedProtocolName = await Task.Factory.StartNew(() =>
                    {
                        DataHub.ExportProtocolTo(fileName);

                        return Path.GetFileName(fileName);
                    }).ConfigureAwait(true);

                    //Successful Export, prompt user.
                    PopupNotificationService.Show(exportedProtocolName + " exported.", "Protocol Exported",
                        NotificationType.Success);
                }
                catch (Exception exc)
                {
                    // Any export failure is logged with the full path and shown as a generic
                    // warning; it is not rethrown to the caller.
                    Log.Error("Unable to export current protocol to \"" + fileName + "\".", exc);

                    PopupNotificationService.Show("Unable to export the protocol to a desired location.",
                        "Export Protocol", NotificationType.Warning);
                }
            }
        }

        /// <summary>
        /// Saves the results to the protocol path chosen by the user.
        /// </summary>
        private async void ExecuteSaveResults()
        {
            // Nothing awaits this async void method; the export only starts when
            // TryGetProtocolPath yields a path.
            if (TryGetProtocolPath(out string path))
            {
                await RunWithPathAsync(ExportProtocolAsync, path);
            }
        }

        /// <summary>
        /// Builds the text that tells the user where changes will be saved.
        /// </summary>
        private IEnumerable<Inline> NotifySaamAboutProtocol()
        {
            // Yields its Inline elements lazily, so each enumeration builds new Run, Bold and
            // Hyperlink objects.
            if (!SaveChangesToProtocol)
            {
                // Any IsInProtocolMode value other than true picks the results-file message.
                string notice = IsInProtocolMode == true ? "Changes to the protocol will not be saved." : "Changes will be saved to results file only.";
                yield return new Run(notice);
            }
            else
            {
                string protoName = Path.GetFileName(Package.ProtocolName);
                // A read-only protocol gets a hyperlink bound to SaveProtocolAsCommand so the user
                // can choose another location.
                if (Package.IsProtocolReadonly())
                {
                    yield return new Run("Changes cannot be saved to ");
                    yield return new Bold(new Run(protoName));
                    yield return new Run(" because the file is read-only. Use ");
                    yield return new Hyperlink(new Run("Save Protocol As")) { Command = SaveProtocolAsCommand };
                    yield return new Run(" to specify an alternative location.");
                }
                else
                {
                    yield return new Run("Saving changes will update the protocol file ");
                    yield return new Bold(new Run(protoName));
                    yield return new Run(" with the new settings.");
                }
            }
        }
    }
}
