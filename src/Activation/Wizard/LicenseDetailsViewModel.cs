/*
 * Turns the current license details into display strings for a details view and offers
 * registration when it is wanted. The constructor rejects a null log or licensing service, reads
 * the details once, and fills each property, substituting "N/A", "Never" or "Unlimited" for
 * missing values. The registration command is enabled by the same flag that shows the link. After
 * the command runs the wizard in registration mode, that flag is recomputed from the licensing
 * service and the command's enabled state is refreshed. Only the link flag raises change
 * notifications, because the other properties are written once in the constructor.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Licensing.Common;
using NormeRex.PlugIns.Logging;
using NormeRex.Desktop.Licensing.UI.Models;
using NormeRex.Desktop.Licensing.UI.Views;

namespace Activation.Wizard
{
    internal class LicenseDetailsViewModel : ViewModelBase
    {
        private readonly ILog _log;
        private readonly IClientLicensing _licensing;

        public LicenseDetailsViewModel(IClientLicensing licensing, ILog log)
        {
            if (log == null) throw new ArgumentNullException(nameof(log));
            this._log = log;
            this._licensing = licensing ?? throw new ArgumentNullException(nameof(licensing));
            // The enabled check reads ShowRegistrationLink each time it is queried rather than
            // capturing a value now.
            this.PerformRegistrationCommand = new RelayCommand(this.PerformRegistration, this.CanPerformRegistration, false);

            var license = licensing.GetCurrentLicenseDetails();
            this.ApplicationName = license.ApplicationName;
            this.LicenseType = license.LicenseType.HasValue ? license.LicenseType.Value.ToString() : "N/A";
            // These dates use the "MMMM dd, yyyy" pattern with the month name in full; the
            // expiration date instead uses the culture's short date pattern "d".
            this.ActivationDate = license.ActivationDate.HasValue ? license.ActivationDate.Value.ToString("MMMM dd, yyyy") : "N/A";
            this.LicenseStatus = license.LicenseStatus;
            // Must be assigned before ShowRegistrationLink, which reads it two lines below.
            this.IsLicenseValid = license.IsValid;
            this.Email = string.IsNullOrEmpty(license.Email) ? "N/A" : license.Email;
            this.ShowRegistrationLink = licensing.GetIsRegistrationDesirable() && this.IsLicenseValid;
            this.ExpirationDateString = license.ExpirationDate?.ToString("d") ?? "Never";
            this.MaxUsageDays = license.UsageDays?.ToString() ?? "Unlimited";
            // Days left are shown only when a usage-day limit exists; without one, both usage
            // fields read "Unlimited".
            this.UsageDaysLeft = license.UsageDays != null
                ? license.UsageDaysLeft.ToString() : "Unlimited";
            // Only the support end date is converted to local time before formatting.
            this.SupportEndDate =
                license.SupportEndDate?.ToLocalTime().ToString("MMMM dd, yyyy") ?? "N/A";

            this.Features = "N/A";
            // A Features value of zero or less keeps "N/A" and skips the name list.
            if (license.Features <= 0)
                return;
            this.Features = "";
            // Feature names are paired with single-bit values in order: the first name is checked
            // with 1, the second with 2, the third with 4. With three names where only the first
            // and third report present, Features holds those two names, each followed by a
            // newline.
            var x = 1;
            foreach (var name in license.FeatureNames)
            {
                if (license.HasFeature(x))
                    this.Features = this.Features + name + "\n";
                x <<= 1;
            }
        }

        #region Properties

        private ILog Log => this._log;

        private string _applicationName;
        public string ApplicationName
        {
            get { return this._applicationName; }
            private set
            {
                this._applicationName = value;
            }
        }

        private string _licenseType;
        public string LicenseType
        {
            get { return this._licenseType; }
            private set
            {
                this._licenseType = value;
            }
        }

        private string _activationDate;
        public string ActivationDate
        {
            get { return this._activationDate; }
            private set
            {
                this._activationDate = value;
            }
        }

        private string _email;
        public string Email
        {
            get {return this._email; }
            private set
            {
                this._email = value;
            }
        }

        private string _expirationDateString;
        public string ExpirationDateString
        {
            get {return this._expirationDateString; }
            private set
            {
                this._expirationDateString = value;
            }
        }

        private string _usageDaysLeft;
        public string UsageDaysLeft
        {
            get {return this._usageDaysLeft; }
            private set
            {
                this._usageDaysLeft = value;
            }
        }

        private string _maxUsageDays;
        public string MaxUsageDays
        {
            get {return this._maxUsageDays; }
            private set
            {
                this._maxUsageDays = value;
            }
        }

        private string _supportEndDate;
        public string SupportEndDate
        {
            get { return this._supportEndDate; }
            private set
            {
                this._supportEndDate = value;
            }
        }

        private string _features;
        public string Features
        {
            get {return this._features; }
            private set
            {
                this._features = value;
            }
        }

        private bool _showRegistrationLink;
        public bool ShowRegistrationLink
        {
            get { return this._showRegistrationLink; }
            private set
            {
                if (this._showRegistrationLink == value) return;
                this._showRegistrationLink = value;

                this.RaisePropertyChanged(nameof(ShowRegistrationLink));
            }
        }

        private string _licenseStatus;
        public string LicenseStatus
        {
            get { return this._licenseStatus; }
            private set
            {
                this._licenseStatus = value;
            }
        }

        private bool _isLicenseValid;
        public bool IsLicenseValid
        {
            get { return this._isLicenseValid; }
            private set { this._isLicenseValid = value; }
        }

        private RelayCommand _performRegistrationCommand;
        public RelayCommand PerformRegistrationCommand
        {
            get { return this._performRegistrationCommand; }
            private set { this._performRegistrationCommand = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Mirrors the link flag, so the command and the link are enabled together.
        /// </summary>
        private bool CanPerformRegistration()
        {
            return this.ShowRegistrationLink;
        }

        private void PerformRegistration()
        {
            LicenseWizardWindow.RunWizard(null, this._licensing, this.Log, WizardMode.Registration);

            // Recomputed after the wizard returns, from the same two inputs the constructor uses;
            // RaiseCanExecuteChanged then makes bound controls query the enabled check again.
            this.ShowRegistrationLink = this._licensing.GetIsRegistrationDesirable() && this.IsLicenseValid;
            this.PerformRegistrationCommand.RaiseCanExecuteChanged();
        }
        
        #endregion
    }
}
