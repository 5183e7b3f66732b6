/*
 * Edits the electronic-signature settings by reading and writing Configuration.Signatures
 * directly, with no local fields, and chooses the following wizard step when Next is pressed.
 */
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.Security.Data.Helpers;

using static NormeRex.PlugIns.IO.ProtectedFolderExtensions;

namespace SecuritySetup
{
    class SignaturesStep : ConfigurationStepViewModelBase
    {
        public SignaturesStep(IDependencyContainer container) : base(container)
        {
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;
        }

        public bool UseElectronicSignatures
        {
            // Each setter writes through to the shared configuration and raises change
            // notification for its own property through the caller-name overload.
            get => Configuration.Signatures.Enabled;
            set
            {
                Configuration.Signatures.Enabled = value;
                RaisePropertyChanged();
            }
        }

        public bool SignatureRequiresSignerToRemainValid
        {
            get => Configuration.Signatures.SignatureRequiresSignerToRemainValid;
            set
            {
                Configuration.Signatures.SignatureRequiresSignerToRemainValid = value;
                RaisePropertyChanged();
            }
        }

        protected override void DoMoveNext()
        {
            RaiseNavigatingTo(GetNextStep());
        }

        /// <summary>
        /// Checks run in priority order. Enabled signatures with RunAndReview autologin go to the
        /// storage location step. Otherwise a Middle configuration source with an existing
        /// protected folder goes to existing data, then the logging-method step follows if
        /// Context.LogsToSecondaryMethod is true, and apply comes last.
        /// </summary>
        private IWizardStep GetNextStep()
        {
            if (Configuration.Signatures.Enabled && IsRunAndReviewAutologin())
            {
                return StepFactory.Create<StorageLocationStepViewModel>();
            }
            else if (Context.ConfigurationSource == WizardStep.Middle && ProtectedFolder.Exists())
            {
                return StepFactory.Create<ExistingDataStep>();
            }
            else if (Context.LogsToSecondaryMethod())
            {
                return StepFactory.Create<LoggingMethodStep>();
            }
            else
            {
                return StepFactory.Create<ApplyConfigurationStepViewModel>();
            }
        }

        /// <summary>
        /// True only when Windows authentication is used, autologin is enabled, and the autologin
        /// authorization group matches RunAndReview under Str.Cmpi.
        /// </summary>
        private bool IsRunAndReviewAutologin() => Configuration.Authentication.Method == AuthenticationMethod.Windows &&
            Configuration.Autologin.Enabled == true &&
            Str.Cmpi(Configuration.Autologin.AuthorizationGroup, "RunAndReview");
    }
}
