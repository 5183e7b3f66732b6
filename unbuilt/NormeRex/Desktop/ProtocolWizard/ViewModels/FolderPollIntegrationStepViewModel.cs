/*
 * Collects folder-poll settings for a single raw file and stores their summary in the wizard
 * context before the protocol naming step. It is built only for single-file selections and throws
 * otherwise. Its settings start from the raw file's folder and extension.
 */
using System;
using GalaSoft.MvvmLight.Command;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Wizard.Steps;
using System.IO;

namespace NormeRex.Desktop.ProtocolWizard.ViewModels
{
    public class FolderPollIntegrationStepViewModel : ProtocolWizardStepViewModelBase
    {
        private readonly FolderPollIntegrationSettingsViewModel _folderPollIntegration;

        public FolderPollIntegrationStepViewModel(ProtocolWizardContext context)
            : base(context)
        {
            if (context.RawFilesSelection.IsMultipleFileSelection)
                throw new InvalidOperationException("Unexpected step sequence, Folder Poll integration is not available for multiple raw files import.");

            string rawSourcePath = context.RawFilesSelection.SingleFilePath;
            _folderPollIntegration = new FolderPollIntegrationSettingsViewModel(Path.GetDirectoryName(rawSourcePath), Path.GetExtension(rawSourcePath));
            // Clears any summary from an earlier pass so that going back does not keep stale
            // settings until Next is pressed again.
            _context.FolderPollSnippetSettings = null;
            IsBackButtonAvailable = true;
            // Finish and Cancel are hidden, so this step can only be left through Back or Next.
            IsFinishButtonAvailable = false;
            IsCancelButtonAvailable = false;
            IsNextButtonAvailable = true;
            NextCommand = new RelayCommand(NextCommandExecute);
        }

        public FolderPollIntegrationSettingsViewModel FolderPollIntegration
        {
            get { return _folderPollIntegration; }
        }

        private void NextCommandExecute()
        {
            _context.FolderPollSnippetSettings = FolderPollIntegration.GetSummary();
            RaiseNavigatingTo(new ProtocolNameStepViewModel(_context));
        }
    }
}
