namespace NormeRex.Desktop.Wizard.Steps
{
    using NormeRex.Desktop.Dialogs;
    using NormeRex.Desktop.Shared.FolderPollIntegration;

    /// <summary>
    /// Represents the data source for a wizard step in which a validation
    /// error have occured in pre-import configuration of MA360 Folder Poll Automation.
    /// </summary>
    public class FolderPollIntegrationErrorStepViewModel
        : WizardStepViewModelBase
    {
        private readonly ValidationResult validationResult;

        /// <summary>
        /// Initializes a new instance of the <see cref="FolderPollIntegrationErrorStepViewModel" /> class.
        /// </summary>
        /// <param name="validationResult">A custom error that has resulted from validating the MA360 Folder Poll Automation configuration.</param>
        public FolderPollIntegrationErrorStepViewModel(
            ValidationResult validationResult)
        {
            // The result is kept as given and read on every property access, so a null result only
            // fails when a property is read.
            this.validationResult = validationResult;
            this.IsBackButtonAvailable = true;
            // Next stays unavailable because the import cannot continue from an invalid
            // configuration; the user can only go back.
            this.IsNextButtonAvailable = false;
        }

        /// <summary>
        /// Gets a value indicating whether MA360 Folder Poll Automation is absent
        /// or has an incompatible version and can be installed/upgraded locally.
        /// </summary>
        public bool CanInstallToFix
        {
            get
            {
                // Only a missing application or an obsolete version counts as fixable by
                // installing; every other validation failure reports false.
                return this.validationResult.IsApplicationAbsent || this.validationResult.IsVersionObsolete;
            }
        }

        /// <summary>
        /// Gets a value indicating whether an incompatible version is used.
        /// </summary>
        public bool IsVersionIncompatible
        {
            get
            {
                return this.validationResult.IsVersionObsolete;
            }
        }

        /// <summary>
        /// Gets a human-readable message describing the invalid configuration.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return this.validationResult.ErrorMessage;
            }
        }
    }
}
