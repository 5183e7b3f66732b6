/*
 * Backs a license management view by reading the current license from the license operator and
 * copying it into bindable properties, a feature list, and expiration and support text. The
 * constructor loads and populates everything synchronously. The activate, update and deactivate
 * commands each call the operator with the main window, raise LicenseChanging, then reload the
 * license and repopulate the properties on the UI dispatcher. All derived values read the single
 * license field, so LoadLicense must run before UploadPropertiesFromLicense.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

using NormeRex.Common;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;

namespace NormeRex.Desktop.Controls
{
    public class LicenseManagementViewModel : ViewModelBase
    {
        /// <summary>
        /// These format strings receive a long date in UploadSupportExpiration; the perpetuity text
        /// is used when the license has no support end date.
        /// </summary>
        private const string SUPPORT_DATE_ACTIVE = "Product support package expires on {0}.";
        private const string SUPPORT_DATE_EXPIRED = "Product support package expired on {0}.";
        private const string SUPPORT_DATE_PERPETUITY = "Product support package valid in perpetuity.";

        private readonly ILicenseOperator licenseValidator;
        private readonly ILicensePermissions licensePermissions;
        private readonly FeatureCollection featureCollection;
        private readonly ILog log;

        private string userName;
        private string applicationName;
        private string serialCode;
        private bool isValid;
        private string activationDate;
        private bool hasExpiration;
        private string expirationWarning;
        private bool hasFeatures;
        private bool isSupportExpired;
        private string supportDurationInfo;
        private bool canUpgradeLicense;

        /// <summary>
        /// Read once in the constructor from the permissions and never refreshed, so a license
        /// change cannot turn the upgrade command on if permissions denied it at startup.
        /// </summary>
        private readonly bool isLicenseControlsAvailable;
        /// <summary>
        /// Backing field for CurrentLicenseDetails, replaced on every LoadLicense and read by all
        /// the Upload and Evaluate helpers.
        /// </summary>
        private ILicense license;
        /// <summary>
        /// One collection instance is cleared and refilled rather than replaced, so views bound to
        /// Features keep receiving collection change notifications.
        /// </summary>
        private readonly ObservableCollection<FeatureViewModel> features = new ObservableCollection<FeatureViewModel>();

        private readonly RelayCommand deactivateCommand;
        private readonly RelayCommand activateCommand;
        private readonly RelayCommand updateCommand;
        private readonly RelayCommand copySerialCommand;
        private readonly RelayCommand upgradeLicenseCommand;

        /// <summary>
        /// Signals that the license activation or deactivation has started.
        /// </summary>
        public event EventHandler LicenseChanging;

        /// <summary>
        /// Signals that the license activation was activated or deactivated 
        /// or that the license validation finished.
        /// </summary>
        public event EventHandler<LicenseUpdatedEventArgs> LicenseUpdated;


        /// <summary>
        /// Every dependency is required. Fields are assigned before anything reads them through the
        /// private wrapper properties, then the license is loaded and the properties are filled
        /// directly on the calling thread.
        /// </summary>
        public LicenseManagementViewModel(ILicenseOperator licenseOperator,
                                          ILicensePermissions licensePermissions,
                                          FeatureCollection featureCollection,
                                          ILog log)
        {
            this.licenseValidator =licenseOperator ?? 
                                   throw new ArgumentNullException(nameof(licenseOperator));

            this.licensePermissions = licensePermissions ??
                                      throw new ArgumentNullException(nameof(licensePermissions));

            this.featureCollection = featureCollection ??
                                     throw new ArgumentNullException(nameof(featureCollection));

            this.log = log ?? throw new ArgumentNullException(nameof(log));

            // Goes through the wrapper property, which returns the field assigned just above, so
            // this line must stay after that assignment.
            this.isLicenseControlsAvailable = LicensePermissions.CanModifyLicense;

            this.activateCommand   = new RelayCommand(ActualizeLicense);
            // Only command with a CanExecute check; its state is re-queried at the end of each
            // UploadPropertiesFromLicense.
            this.updateCommand     = new RelayCommand(UpdateLicense, CanUpdateLicense);
            this.deactivateCommand = new RelayCommand(DeactivateLicense);
            this.copySerialCommand = new RelayCommand(CopySerialStringToClipboard);
            this.upgradeLicenseCommand = new RelayCommand(ExecuteLicenseUpgradePage);

            LoadLicense();
            UploadPropertiesFromLicense();
        }


        #region Event Invokes


        private void OnLicenseChanging()
        {
            LicenseChanging?.Invoke(this, EventArgs.Empty);
        }

        private void OnLicenseUpdated(ILicense license)
        {
            LicenseUpdated?.Invoke(this, new LicenseUpdatedEventArgs(license));
        }

        #endregion

        #region Properties


        private ILicenseOperator LicenseValidator => licenseValidator;

        private ILicensePermissions LicensePermissions => licensePermissions;

        private FeatureCollection FeatureCollection => featureCollection;

        private ILog Log => log;


        /// <summary>
        /// Setters are private and use Set, which raises PropertyChanged only when the new value
        /// differs from the stored one.
        /// </summary>
        public string UserName
        {
            get { return userName; }
            private set { Set(ref userName, value);  }
        }

        public string ApplicationName
        {
            get { return applicationName; }
            private set { Set(ref applicationName, value);  }
        }

        public string SerialCode
        {
            get { return serialCode; }
            private set { Set(ref serialCode, value);  }
        }

        public bool IsValid
        {
            get { return isValid; }
            private set { Set(ref isValid, value); }
        }

        public string ActivationDate
        {
            get { return activationDate; }
            private set { Set(ref activationDate, value);  }
        }

        public bool HasExpiration
        {
            get { return hasExpiration; }
            private set { Set(ref hasExpiration, value);  }
        }

        public string ExpirationWarning
        {
            get { return expirationWarning; }
            private set { Set(ref expirationWarning, value); }
        }

        public bool HasFeatures
        {
            get { return hasFeatures; }
            private set { Set(ref hasFeatures, value); }
        }

        public bool IsSupportExpired
        {
            get { return isSupportExpired; }
            private set { Set(ref isSupportExpired, value);  }
        }

        public string SupportDurationInfo
        {
            get { return supportDurationInfo; }
            private set { Set(ref supportDurationInfo, value);  }
        }


        /// <summary>
        /// Exposed as IEnumerable, but the object is the ObservableCollection, so bindings still
        /// see items added and removed.
        /// </summary>
        public IEnumerable<FeatureViewModel> Features => features;


        public bool CanUpgradeLicense
        {
            get { return canUpgradeLicense; }
            private set { Set(ref canUpgradeLicense, value);  }
        }


        public bool IsLicenseControlsAvailable => isLicenseControlsAvailable;


        /// <summary>
        /// Gets or sets the license containing detailed information.
        /// Can be null, if no license present.
        /// </summary>
        public ILicense CurrentLicenseDetails
        {
            // Plain assignment with no change notification; views learn of a new license through
            // the LicenseUpdated event.
            get { return license; }
            private set { license = value; }
        }


        #region Commands


        public RelayCommand DeactivateCommand => deactivateCommand;

        public RelayCommand ActivateCommand => activateCommand;

        public RelayCommand UpdateCommand => updateCommand;

        public RelayCommand CopySerialCommand => copySerialCommand;

        public RelayCommand UpgradeLicenseCommand => upgradeLicenseCommand;

        #endregion


        #endregion

        #region Private Stuff

        private async void ActualizeLicense()
        {
            // The operator call finishes before LicenseChanging is raised, so subscribers are
            // notified after the dialog step, just before the reload.
            var isActivated = LicenseValidator.Activate(Application.Current?.MainWindow);
            OnLicenseChanging();

            await ValidateAndUpload();
        }

        /// <summary>
        /// False without a license. Otherwise enabled when the license is valid or its support has
        /// expired, e.g. IsValid false and IsSupportExpired true gives true.
        /// </summary>
        private bool CanUpdateLicense()
        {
            if (CurrentLicenseDetails == null)
                return false;

            return CurrentLicenseDetails.IsValid || 
                   CurrentLicenseDetails.IsSupportExpired;
        }

        private async void UpdateLicense()
        {
            LicenseValidator.Actualize(Application.Current?.MainWindow);
            OnLicenseChanging();

            await ValidateAndUpload();
        }

        private async void DeactivateLicense()
        {
            LicenseValidator.Deactivate(Application.Current?.MainWindow);
            OnLicenseChanging();

            await ValidateAndUpload();
        }

        private void CopySerialStringToClipboard()
        {
            // Copies whatever serial was shown by the last property upload, not a fresh read from
            // the operator.
            Clipboard.SetText(SerialCode);
        }

        private void ExecuteLicenseUpgradePage()
        {
            LicenseValidator.DisplayUpdateLicensePage();
        }

        /// <summary>
        /// Gets the license details.
        /// </summary>
        private ILicense LoadLicenseFromController()
        {
            // Any exception from the operator is logged at debug level and turned into a null
            // license.
            try
            {
                return LicenseValidator.GetCurrentLicense();
            }
            catch (Exception ex)
            {
                Log.Debug("License details are unavailable.", ex);
                return null;
            }
        }

        private async Task ValidateAndUpload()
        {
            // The license is fetched on the calling thread, and only the property upload is
            // marshalled to the dispatcher; awaiting it makes the command finish after the UI
            // state is refreshed.
            LoadLicense();

            await DispatcherHelper.RunAsync(UploadPropertiesFromLicense);
        }


        private void LoadLicense()
        {
            CurrentLicenseDetails = LoadLicenseFromController();
        }

        /// <summary>
        /// Features are filled first, then expiration details only when the license has an
        /// activation date. LicenseUpdated is raised and the update command is re-queried last, so
        /// both see the final state.
        /// </summary>
        private void UploadPropertiesFromLicense()
        {
            var license = CurrentLicenseDetails;

            UserName        = license.Email;
            ApplicationName = license.ApplicationName;
            SerialCode      = license.Serial;
            IsValid         = license.IsValid;

            var activation = license.ActivationDate;
            // With no activation date the view shows N/A.
            ActivationDate = activation?.ToShortDateString() ?? "N/A";

            UploadFeaturesofCurrentLicense();

            if (activation.HasValue)
            {
                UploadExpirationOfCurrentLicense();
            }
            else
            {
                HasExpiration = false;
                // Overrides the HasFeatures value set by UploadFeaturesofCurrentLicense, so a
                // license without an activation date shows no features panel even when features
                // exist.
                HasFeatures = false;
                // A chained assignment that clears both texts.
                ExpirationWarning = SupportDurationInfo = "";
            }

            OnLicenseUpdated(license);
            UpdateCommand.RaiseCanExecuteChanged();
        }


        /// <summary>
        /// Yields lazily, so the filtering runs while AddRange consumes it. Hidden features are
        /// never listed, and restriction features appear only when the license enables them.
        /// </summary>
        private IEnumerable<FeatureViewModel> EnumerateFeaturesofCurrentLicense()
        {
            foreach (Features feature in FeatureCollection)
            {
                IFeatureProperties properties = FeatureCollection[feature];

                if (properties.IsHidden)
                    continue;

                bool featureEnabled = HasLicenseFeaturePermission(feature);

                // Don't display availability of restricted features 
                // to not allowed by a current license plan.
                if (!featureEnabled && properties.IsRestriction)
                    continue;

                yield return new FeatureViewModel(properties.Name,
                                                  featureEnabled,
                                                  feature,
                                                  properties.IsRestriction);
            }
        }

        private void UploadFeaturesofCurrentLicense()
        {
            features.Clear();
            features.AddRange(EnumerateFeaturesofCurrentLicense());

            HasFeatures = features.Any();

            // Without modify permission upgrade stays off, whatever the features report.
            if (IsLicenseControlsAvailable)
                CanUpgradeLicense = features.Any(f => f.CanUpgrade());
            else
                CanUpgradeLicense = false;
        }

        private bool HasLicenseFeaturePermission(Features feature)
        {
            // A bitmask test on the license's integer Features. For example, Features 5 (binary
            // 101) with a feature value of 4 gives 4, so enabled; with a value of 2 it gives 0, so
            // disabled. A feature whose value is 0 is never enabled.
            return (CurrentLicenseDetails.Features & (int)feature) > 0;
        }

        private void UploadExpirationOfCurrentLicense()
        {
            // Order matters, because UploadSupportExpiration reads the HasExpiration value set by
            // UploadLicenseExpiration.
            UploadLicenseExpiration();
            UploadSupportExpiration();
        }

        private void UploadLicenseExpiration()
        {
            DateTime? expire = GetLicenseExpirationDate();

            HasExpiration = expire.HasValue;

            ExpirationWarning = expire is null ? "" :
                $"The license is valid through to {expire.Value.ToLongDateString()}.";
        }

        /// <summary>
        /// There are four cases. With neither a date nor usage days the result is null. Usage days
        /// alone give activation plus those days. A date alone is returned as is. With both, the
        /// earlier one wins: activation at day 0 with 30 usage days and an expiration at day 20
        /// yields day 20.
        /// </summary>
        private DateTime? GetLicenseExpirationDate()
        {
            var expiration = CurrentLicenseDetails.ExpirationDate;
            var usageDays = CurrentLicenseDetails.UsageDays;

            if (expiration is null)
            {
                if (usageDays is null)
                    return null;

                return EvaluateUsageDateExpiration(usageDays.Value);
            }
            
            // Returns the conservative evaluation of days,
            // because license should take one as a limitation.
            if (usageDays is null)
                return expiration;

            return EvaluateUsageDateConservatively(expiration.Value, usageDays.Value);
        }

        private DateTime EvaluateUsageDateConservatively(DateTime expiration, int usageDays)
        {
            // Without an activation date the usage term cannot be measured, so the fixed
            // expiration stands.
            if (!CurrentLicenseDetails.ActivationDate.HasValue)
                return expiration;

            var usageTerm = EvaluateUsageDateExpiration(usageDays);

            return usageTerm < expiration ? usageTerm : expiration;
        }

        private DateTime EvaluateUsageDateExpiration(int usageDays)
        {
            var activation = CurrentLicenseDetails.ActivationDate;

            // The current-time fallback is not reached from UploadPropertiesFromLicense, which
            // computes expiration only when an activation date exists.
            return activation.HasValue ? activation.Value.AddDays(usageDays) : DateTime.Now;
        }

        private void UploadSupportExpiration()
        {
            // Reset first so a value from a previous license does not persist on the early return.
            IsSupportExpired = false;

            // A time-limited license shows its expiration warning instead of any support text.
            if (HasExpiration)
            {
                SupportDurationInfo = "";
                return;
            }

            var dateTime = CurrentLicenseDetails.SupportEndDate;

            if (dateTime.HasValue)
            {
                var supportExpirationDate = dateTime.Value;

                // Compared with local current time; an end date exactly equal to now still counts
                // as active.
                IsSupportExpired = supportExpirationDate < DateTime.Now;

                var infoMessage = !IsSupportExpired ? SUPPORT_DATE_ACTIVE
                                                    : SUPPORT_DATE_EXPIRED;

                SupportDurationInfo = string.Format(infoMessage,
                                                    supportExpirationDate.ToLongDateString());
            }
            else
            {
                SupportDurationInfo = SUPPORT_DATE_PERPETUITY;
            }
        }

        #endregion
    }
}
