/*
 * Wizard step that starts deactivation along the path chosen on the previous step.
 * DeactivateCommand wraps either the online or the offline processor in a
 * PerformingOperationStepViewModel and navigates to it, and the processor runs there. The online
 * path deactivates on the server and returns a finish page with the remaining activation count.
 * The offline path returns a step that shows a deactivation URI and its QR code.
 */
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Licensing.Common;

namespace NormeRex.Desktop.Licensing.UI.ViewModels
{
    internal class PrepareDeactivationStepViewModel : WizardStepViewModelBase
    {
        private readonly bool _useInternetConnection;

        public RelayCommand DeactivateCommand { get; private set; }

        public PrepareDeactivationStepViewModel(IClientLicensing licensing, bool useInternetConnection)
            : base(licensing)
        {
            _useInternetConnection = useInternetConnection;
            DeactivateCommand = new RelayCommand(DeactivateCommandExecute);
        }

        private void DeactivateCommandExecute()
        {
            PerformingOperationStepViewModel step;
            if (_useInternetConnection)
            {
                step = new PerformingOperationStepViewModel(ProcessToOnlineDeactivation);
            }
            else
            {
                step = new PerformingOperationStepViewModel(ProcessToOfflineDeactivation);
            }

            RaiseNavigatingTo(step);
        }

        private WizardStepViewModelBase ProcessToOnlineDeactivation(out string error)
        {
            // The email and details are read before the server call, so the finish message uses
            // the values from before deactivation.
            LicenseDetails currentDetails = _licensing.GetCurrentLicenseDetails();
            string currentEmail = currentDetails.Email;
            error = _licensing.DeactivateLicenseOnServer();
            
            // Only an error that is exactly null counts as success here.
            if (error == null)
            {
                RaiseActivationStateUpdated(true);

                SerialStatus serialStatus = _licensing.GetSerialStatus(currentDetails.Serial);

                return FinishStepViewModel.SuccessfulDeactivation(currentEmail, serialStatus);
            }

            return null;
        }

        private WizardStepViewModelBase ProcessToOfflineDeactivation(out string error)
        {
            error = null;
            string uri = _licensing.GetDeactivationUri(out error);

            if (uri == null)
            {
                // Keeps any error supplied by GetDeactivationUri and falls back to a generic
                // message when none was given.
                error = error ??
                        "Activation URI could not be generated. Please re-check your input. Alternatively, contact support for assistance.";
                return null;
            }

            var viewModel = new OfflineOperationDetailsStepViewModel(_licensing, uri, false);
            viewModel.CreateQRCode();
            return viewModel;
        }
    }
}
