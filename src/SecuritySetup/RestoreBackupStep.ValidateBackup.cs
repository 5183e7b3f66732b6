using System.Threading.Tasks;

namespace SecuritySetup
{
    /// <summary>
    /// The backup validation BrowseBackupFile awaits: the chosen backup is read on a
    /// worker thread; a readable one becomes the imported configuration, an unreadable one leaves its error message.
    /// </summary>
    internal partial class RestoreBackupStep
    {
        private async Task ValidateBackupAsync()
        {
            ImportedConfiguration = null;
            ResetRestoreAdvice();
            IsBackupValid = false;
            IsBackupValidated = false;
            BackupValidationErrorMessage = null;
            IsBackupValidating = true;

            var (configuration, errorMessage) = await DoValidateBackup();

            IsBackupValidating = false;
            ImportedConfiguration = configuration;
            IsBackupValid = configuration != null;
            BackupValidationErrorMessage = errorMessage;
            IsBackupValidated = true;
            UpdateRestoreAdvice();
        }
    }
}
