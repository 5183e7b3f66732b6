/*
 * Offers a Deactivate command that opens a BackgroundOperationStep to do the work off the UI
 * thread. With deactivateOnly set, the license is deactivated on the server and a deactivated
 * result screen follows. Otherwise a deactivation URI is generated and shown as a link step with a
 * QR code. The two core methods follow the WizardOperationProcessor contract: they return the next
 * step, or null together with error text.
 */
using JetBrains.Annotations;

using NormeRex.PlugIns.Logging;
using NormeRex.Desktop.Licensing.Common;
using NormeRex.Desktop.Licensing.UI.ViewModels;
using GalaSoft.MvvmLight.CommandWpf;

namespace Activation.Wizard
{
    internal class DeactivationStep : WizardStepViewModelBase
    {
        private readonly bool _deactivateOnly;

        public DeactivationStep([NotNull] IClientLicensing licensing, [NotNull] ILog log, bool deactivateOnly)
            : base(licensing, log)
        {
            _deactivateOnly = deactivateOnly;
            DeactivateCommand = new RelayCommand(PerformDeactivation, false);
        }

        public RelayCommand DeactivateCommand { get; private set; }

        /// <summary>
        /// Only picks and navigates to the background step; the chosen core method runs when that
        /// step starts its work.
        /// </summary>
        private void PerformDeactivation()
        {
            WizardStepViewModelBase wizardStepViewModelToLoad;
            if (_deactivateOnly)
                wizardStepViewModelToLoad = new BackgroundOperationStep(
                    RemoteDeactivationOperationCore, Log);
            else
                wizardStepViewModelToLoad = new BackgroundOperationStep(
                    LocalDeactivationOperationCore, Log);

            RaiseNavigatingTo(wizardStepViewModelToLoad);
        }

        /// <summary>
        /// The license details are read before deactivating, so the email and serial can still be
        /// passed to the result screen afterwards. A null error from the server means success. Any
        /// other value is returned as the error text, with a null step.
        /// </summary>
        private WizardStepViewModelBase RemoteDeactivationOperationCore(out string error)
        {
            LicenseDetails currentLicense = _licensing.GetCurrentLicenseDetails();
            string email = currentLicense.Email;

            error = _licensing.DeactivateLicenseOnServer();
            if (error == null)
            {
                // BackgroundOperationStep reports success again after this method returns, so
                // listeners see true twice.
                RaiseActivationStateUpdated(true);
                SerialStatus serialStatus = _licensing.GetSerialStatus(currentLicense.Serial);
                return ActivationResultViewModel.CreateDeactivated(
                    Log, email, serialStatus);
            }
            return null;
        }

        private WizardStepViewModelBase LocalDeactivationOperationCore(out string error)
        {
            // A null URI signals failure. The fallback message is used only when the licensing
            // call supplied no error of its own.
            string factory = _licensing.GetDeactivationUri(out error);
            if (factory == null)
            {
                error = error ?? "Activation URI could not be generated. Please re-check your input. Alternatively, contact support for assistance.";
                return null;
            }

            var wizardStepToLoad = new ActivationLinkStepViewModel(_licensing, Log, factory, false);

            // The QR code is built here on the worker thread, before the link step is shown.
            wizardStepToLoad.RefreshQRCode();
            return wizardStepToLoad;
        }
    }
}
