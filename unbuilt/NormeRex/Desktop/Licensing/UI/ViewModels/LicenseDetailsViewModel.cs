/*
 * Display model for the license information view, not a wizard step. The constructor reads the
 * current license details once and turns each field into ready-to-show text, using placeholders
 * for missing values. After that, only ShowRegistrationLink changes. PerformRegistrationCommand
 * runs the registration wizard, then recomputes that flag and raises CanExecuteChanged so the
 * bound button follows it.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Licensing.Common;
using NormeRex.Desktop.Licensing.UI.Models;
using NormeRex.Desktop.Licensing.UI.Views;

namespace NormeRex.Desktop.Licensing.UI.ViewModels
{
    internal class LicenseDetailsViewModel : ViewModelBase
    {
        private bool _showRegistrationLink;
        private readonly IClientLicensing _licensing;

        public string ApplicationName { get; private set; }

        public string LicenseType { get; private set; }

        public string ActivationDate { get; private set; }

        public string Email { get; private set; }

        public string ExpirationDateString { get; private set; }

        public string UsageDaysLeft { get; private set; }

        public string MaxUsageDays { get; private set; }

        public string Features { get; private set; }

        public bool ShowRegistrationLink
        {
            get { return _showRegistrationLink; }
            private set
            {
                if (_showRegistrationLink == value)
                {
                    return;
                }

                _showRegistrationLink = value;
                RaisePropertyChanged("ShowRegistrationLink");
            }
        }

        public string LicenseStatus { get; private set; }

        public bool IsLicenseValid { get; private set; }

        public RelayCommand PerformRegistrationCommand { get; private set; }

        /// <summary>
        /// Throws ArgumentNullException for a null licensing, because the registration command uses
        /// it later.
        /// </summary>
        public LicenseDetailsViewModel(IClientLicensing licensing)
        {
            if (licensing == null)
            {
                throw new System.ArgumentNullException("licensing");
            }

            _licensing = licensing;

            PerformRegistrationCommand = new RelayCommand(
                PerformRegistrationCommandExecute,
                PerformRegistrationCommandCanExecute);

            var licenseDetails = licensing.GetCurrentLicenseDetails();

            ApplicationName = licenseDetails.ApplicationName;

            LicenseType = licenseDetails.LicenseType != null
                              ? licenseDetails.LicenseType.Value.ToString()
                              : "N/A";

            // "D" is the long date pattern of the current culture; the expiration date below uses
            // the short "d" pattern instead.
            ActivationDate = licenseDetails.ActivationDate != null
                                 ? licenseDetails.ActivationDate.Value.ToString("D")
                                 : "N/A";

            LicenseStatus = licenseDetails.LicenseStatus;
            IsLicenseValid = licenseDetails.IsValid;

            Email = string.IsNullOrEmpty(licenseDetails.Email) ? "N/A" : licenseDetails.Email;

            // The link needs both a valid license and the licensing layer reporting that
            // registration is desirable.
            ShowRegistrationLink = licensing.GetIsRegistrationDesirable() && IsLicenseValid;

            ExpirationDateString = licenseDetails.ExpirationDate.HasValue
                                       ? licenseDetails.ExpirationDate.Value.ToString("d")
                                       : "Never";

            MaxUsageDays = licenseDetails.UsageDays.HasValue
                               ? licenseDetails.UsageDays.Value.ToString()
                               : "Unlimited";

            // Keyed on UsageDays rather than UsageDaysLeft, so the remaining count is shown only
            // when a limit exists.
            UsageDaysLeft = licenseDetails.UsageDays.HasValue
                                ? licenseDetails.UsageDaysLeft.ToString()
                                : "Unlimited";

            Features = "N/A";
            // Features is a bit mask matched against FeatureNames in enumeration order: bit 0 goes
            // with the first name, bit 1 with the second, and so on. Example: Features 5 (binary
            // 101) with names A, B, C gives A and C, each followed by a newline.
            if (licenseDetails.Features > 0)
            {
                Features = "";
                int current = 1;
                foreach (var feature in licenseDetails.FeatureNames)
                {
                    if ((licenseDetails.Features & current) > 0)
                    {
                        Features += feature + "\n";
                    }

                    current <<= 1;
                }
            }
        }

        private bool PerformRegistrationCommandCanExecute()
        {
            return ShowRegistrationLink;
        }

        private void PerformRegistrationCommandExecute()
        {
            LicenseWizardWindow.RunWizard(null, _licensing, WizardMode.Registration);

            // Recomputed after the wizard call returns, since registration may change whether it
            // is still desirable.
            ShowRegistrationLink = _licensing.GetIsRegistrationDesirable() && IsLicenseValid;
            PerformRegistrationCommand.RaiseCanExecuteChanged();
        }
    }
}
