using GalaSoft.MvvmLight.Command;
using JetBrains.Annotations;
using NormeRex.Desktop.Licensing.Common;
using NormeRex.Desktop.Licensing.UI.ViewModels;
using NormeRex.PlugIns.Logging;

namespace Activation.Wizard
{
    /// <summary>
    /// Online serial activation: the user gives the serial and an email, the activation runs in the background and
    /// leads to the result with the serial's activation status, or shows the licensing's error.
    /// </summary>
    internal class SerialActivationStep : WizardStepViewModelBase
    {
        private string _serial;
        private string _email;

        public SerialActivationStep([NotNull] IClientLicensing licensing, [NotNull] ILog log)
            : base(licensing, log)
        {
            ActivateCommand = new RelayCommand(OnActivate, false);
        }

        [CanBeNull]
        public string Serial
        {
            get { return _serial; }
            set
            {
                if (_serial == value)
                    return;

                _serial = value;
                RaisePropertyChanged("Serial");
            }
        }

        [CanBeNull]
        public string Email
        {
            get { return _email; }
            set
            {
                if (_email == value)
                    return;

                _email = value;
                RaisePropertyChanged("Email");
            }
        }

        public RelayCommand ActivateCommand { get; private set; }

        private void OnActivate()
        {
            RaiseNavigatingTo(new BackgroundOperationStep(Activate, Log));
        }

        private WizardStepViewModelBase Activate(out string errorMessage)
        {
            bool isStatic;
            if (!_licensing.TryActivateSerialLicense(Serial, Email, out isStatic, out errorMessage))
                return null;

            SerialStatus status = _licensing.GetSerialStatus(Serial);
            LicenseDetails licenseDetails = _licensing.GetCurrentLicenseDetails();
            return ActivationResultViewModel.CreateWithDetails(Log, status, licenseDetails);
        }
    }
}
