/*
 * Presents the current desktop license as one bindable view model. A lazily created shared
 * instance loads license details from the licensing management service on a thread-pool thread,
 * then posts them to the UI dispatcher, where the property setters raise change notifications. The
 * activate, actualize and deactivate commands call the service, raise LicenseChanging and start
 * another refresh, after which LicenseUpdated fires with the new details. A ManualResetEvent lets
 * readers of CurrentLicenseDetails wait until a pending load has stored its result. A static
 * helper separately turns the support end date into a message posted through SaamProvider.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using NormeRex.Common;
using NormeRex.Common.Desktop.Saam;
using NormeRex.Desktop.Licensing;
using NormeRex.Desktop.Licensing.Common;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces.Security;
using SaamMessageType = NormeRex.PlugIns.SaamMessageType;

namespace NormeRex.Desktop.Shared
{
	/// <summary>
	/// Wraps current license details.
	/// </summary>
	public class LicenseManagementViewModel : ViewModelBase
	{
		/// <summary>
		/// The default Lazy mode runs the factory once, even under concurrent first access, and
		/// building the instance queues the first refresh.
		/// </summary>
		private static readonly Lazy<LicenseManagementViewModel> lazyInstance = new Lazy<LicenseManagementViewModel>(() => new LicenseManagementViewModel(MADLicense.Instance));
        private readonly ObservableCollection<FeatureViewModel> _features = new ObservableCollection<FeatureViewModel>();
        /// <summary>
        /// Starts signaled. RefreshProperties resets it before queuing a load, and the worker sets
        /// it once _licenseDetails holds the result, so a reader blocks while a load is pending.
        /// </summary>
        private readonly ManualResetEvent _licenseDetailsSetEvent = new ManualResetEvent(true);
        private readonly IClientLicensingManagement _licensingManagement;
        /// <summary>
        /// Raw feature bit mask of the loaded license, kept so the upgrade page request can carry
        /// it.
        /// </summary>
        private int _currentLicenseFeatures;
        private string _userName;
        private string _applicationName;
        private string _serialCode;
        private bool _isValid;
        private string _activationDate;
        private bool _hasExpirationDate;
        private string _expirationDateWarning;
        private bool _hasUsageDays;
        private string _usageDaysWarning;
        private bool _hasFeatures;
        private bool _isSupportExpired;
        private string _supportDurationInfo;
        private bool _canUpgradeLicense;
        private bool _isLicenseControlsAvailable;
        private LicenseDetails _licenseDetails;
        private ErrorType _licenseErrorType;

        private readonly RelayCommand _deactivateCommand;
        private readonly RelayCommand _activateCommand;
        private readonly RelayCommand _updateCommand;
        private readonly RelayCommand _copySerialCommand;
        private readonly RelayCommand _upgradeLicenseCommand;

		/// <summary>
		/// The single placeholder takes the whole number of days left, as computed in
		/// GetSupportPackageAboutToExpireMessage.
		/// </summary>
		private const string SupportPackageAboutToExpireMessageFormat =
			"Your product support package expires in {0} day(s).\n" +
				"Please consider extending your support package to benefit from the latest enhancements, updates and technical support.\n" +
				"Extend your support at <a>www.vendor.example/extend-support</a> or contact <a>support@vendor.example</a>.";

		private const string SupportPackageExpiredMessage =
			"Your product support package has expired.\n" +
				"Please consider renewing your support package to benefit from the latest enhancements, updates and technical support.\n" +
				"Extend your support at <a>www.vendor.example/extend-support</a> or contact <a>support@vendor.example</a>.";

		/// <summary>
		/// Private, so this class itself creates the instance through Instance. The update command
		/// is the only one with a guard; the other commands can always execute.
		/// </summary>
		private LicenseManagementViewModel(IClientLicensingManagement licensing)
		{
		    if (licensing == null)
		    {
		        throw new ArgumentNullException("licensing");
		    }
			_licensingManagement = licensing;

            _activateCommand = new RelayCommand(OnActivateLicense);
            _updateCommand = new RelayCommand(OnActualizeLicense, CanActualizeLicense);
            _deactivateCommand = new RelayCommand(OnDeactivateLicense);
            _copySerialCommand = new RelayCommand(CopyLicenseKeyToClipboard);
		    _upgradeLicenseCommand = new RelayCommand(OpenUpgradePageInExternalBrowser);

            // The refresh is asynchronous, so bound properties keep their default values until the
            // worker's results reach the UI thread.
            RefreshProperties();
		}

		public static LicenseManagementViewModel Instance
		{
			get { return lazyInstance.Value; }
		}

		public string UserName
		{
			get { return _userName; }
			private set
			{
				// Each setter returns early on an equal value, so re-applying unchanged license
				// details raises no notification.
				if (value == _userName) { return; }
				_userName = value;
				// The string must match the property name, or bindings will not see the change;
				// setters that pass a lambda do not have this risk.
				RaisePropertyChanged("UserName");
			}
		}

		public string ApplicationName
		{
			get { return _applicationName; }
			private set
			{
				if (value == _applicationName) { return; }
				_applicationName = value;
				RaisePropertyChanged("ApplicationName");
			}
		}

		public string SerialCode
		{
			get { return _serialCode; }
			private set
			{
				if (value == _serialCode) { return; }
				_serialCode = value;
                RaisePropertyChanged(() => SerialCode);
			}
		}

		/// <summary>
		/// Indicates whether the license is valid for executing the current application.
		/// </summary>
		public bool IsValid
		{
			get { return _isValid; }
			private set
			{
                if (_isValid == value) { return; }
				_isValid = value;
				RaisePropertyChanged("IsValid");
			}
		}

		public string ActivationDate
		{
			get { return _activationDate; }
			private set
			{
				if (value == _activationDate) { return; }
				_activationDate = value;
				RaisePropertyChanged("ActivationDate");
			}
		}

        public bool HasExpirationDate
        {
            get { return _hasExpirationDate; }
            private set
            {
                if (_hasExpirationDate == value) { return; }
                _hasExpirationDate = value;
                RaisePropertyChanged(() => HasExpirationDate);
            }
        }

		public string ExpirationDateWarning
		{
			get { return _expirationDateWarning; }
			private set
			{
				if (value == _expirationDateWarning) { return; }
				_expirationDateWarning = value;
                RaisePropertyChanged(() => ExpirationDateWarning);
			}
		}

        public bool HasUsageDays
        {
            get { return _hasUsageDays; }
            private set
            {
                if (_hasUsageDays == value) { return; }
                _hasUsageDays = value;
                RaisePropertyChanged(() => HasUsageDays);
            }
        }

        public string UsageDaysWarning
        {
            get { return _usageDaysWarning; }
            private set
            {
                if (_usageDaysWarning == value) { return; }
                _usageDaysWarning = value;
                RaisePropertyChanged(() => UsageDaysWarning);
            }
        }

		public bool HasFeatures
		{
			get { return _hasFeatures; }
			private set
			{
			    if (_hasFeatures == value) { return; }
				_hasFeatures = value;
				RaisePropertyChanged("HasFeatures");
			}
		}

	    public bool IsSupportExpired
	    {
	        get { return _isSupportExpired; }
            private set
            {
                if (_isSupportExpired == value) { return; }
                _isSupportExpired = value;
                RaisePropertyChanged(() => IsSupportExpired);
            }
        }

        public string SupportDurationInfo
        {
            get { return _supportDurationInfo; }
            private set
            {
                if (value == _supportDurationInfo) { return; }
                _supportDurationInfo = value;
                RaisePropertyChanged(() => SupportDurationInfo);
            }
        }

        public class FeatureViewModel
        {
            private readonly string _name;
            private readonly bool _isEnabled;

            public FeatureViewModel(string name, bool isEnabled)
            {
                _name = name;
                _isEnabled = isEnabled;
            }

            public string Name
            {
                get { return _name; }
            }

            public bool IsEnabled
            {
                get { return _isEnabled; }
            }

            public override string ToString()
            {
                return Name;
            }
        }

        public IEnumerable<FeatureViewModel> Features
        {
			get { return _features; }
        }

        public bool CanUpgradeLicense
        {
            get { return _canUpgradeLicense; }
            private set
            {
                if (_canUpgradeLicense == value) { return; }
                _canUpgradeLicense = value;
                RaisePropertyChanged(() => CanUpgradeLicense);
            }
        }

        public bool IsLicenseControlsAvailable
        {
            get { return _isLicenseControlsAvailable; }
            private set
            {
                if (_isLicenseControlsAvailable == value) { return; }
                _isLicenseControlsAvailable = value;
                RaisePropertyChanged(() => IsLicenseControlsAvailable);
            }
        }

		public LicenseDetails CurrentLicenseDetails
		{
            get
            {
                // Blocks the calling thread until the pending refresh has stored its details.
                // CanActualizeLicense reads this on the UI thread, so that thread can wait here.
                _licenseDetailsSetEvent.WaitOne();
                return _licenseDetails;
            }
		}

        public ErrorType LicenseErrorType
        {
            get { return _licenseErrorType; }
            private set
            {
                if (_licenseErrorType == value) { return; }
                _licenseErrorType = value;
                RaisePropertyChanged(() => LicenseErrorType);
            }
        }

        public RelayCommand DeactivateCommand
        {
            get { return _deactivateCommand; }
        }

        public RelayCommand ActivateCommand
        {
            get { return _activateCommand; }
        }

        public RelayCommand UpdateCommand
        {
            get { return _updateCommand; }
        }

        public RelayCommand CopySerialCommand
        {
            get { return _copySerialCommand; }
        }

        public RelayCommand UpgradeLicenseCommand
        {
            get { return _upgradeLicenseCommand; }
        }

        public event EventHandler<LicenseUpdatedEventArgs> LicenseUpdated;

		private void RaiseLicenseUpdated(LicenseDetails value)
		{
			var args = new LicenseUpdatedEventArgs(value);
			var handler = LicenseUpdated;

			// The handler was copied to a local first, so an unsubscribe between the null check
			// and the call cannot cause a null invocation.
			if (handler == null) { return; }

			handler(this, args);
		}

		public event EventHandler LicenseChanging;

		private void RaiseLicenseChanging()
		{
			var handler = LicenseChanging;

			if (handler == null) { return; }

			handler(this, EventArgs.Empty);
		}

        void OnActivateLicense()
        {
            // LicenseChanging is raised before the refresh is queued, so its handlers run while
            // the old property values are still shown.
            var operationResult = _licensingManagement.ActivateLicense(this);
            RaiseLicenseChanging();

            RefreshProperties();
        }

        /// <summary>
        /// Update is allowed for a valid license, or for an invalid one whose error is
        /// IdentityValidationFailed; any other error, or no details at all, disables it.
        /// </summary>
        bool CanActualizeLicense()
        {
            if (CurrentLicenseDetails == null) { return false; }
            if (!CurrentLicenseDetails.IsValid)
            {
                return CurrentLicenseDetails.ErrorType == ErrorType.IdentityValidationFailed;
            }
            return true;
        }

        void OnActualizeLicense()
        {
            var operationResult = _licensingManagement.ActualizeLicense(this);
            RaiseLicenseChanging();

            RefreshProperties();
        }

        void OnDeactivateLicense()
        {
			var operationResult = _licensingManagement.DeactivateLicense(this);
			RaiseLicenseChanging();

			RefreshProperties();
		}

        private void CopyLicenseKeyToClipboard()
        {
            // Copies whatever SerialCode currently holds, which is the value last applied on the
            // UI thread.
            System.Windows.Clipboard.SetText(SerialCode);
        }

        private void OpenUpgradePageInExternalBrowser()
        {
            // The query carries the feature mask and the serial code; for example, a mask of 5 is
            // sent as features=5.
            var uri = string.Format("https://www.vendor.example/desktop-upgrade.aspx?features={0}&sc={1}",
                _currentLicenseFeatures, _serialCode);

            try
            {
                // Any failure to launch the browser is logged and swallowed, so the command never
                // throws to the UI.
                System.Diagnostics.Process.Start(uri);
            }
            catch (Exception ex)
            {
                Logger.Write.Error("Failed to open an URI in a browser.", ex);
            }
        }

        private LicenseDetails GetCurrentLicenseDetails()
		{
			try
			{
				// Exceptions from the service become LicenseDetails.None, so a failed load still
				// signals the event and refreshes the view with placeholder details.
				return _licensingManagement.GetCurrentLicenseDetails();
			}
			catch (Exception exception)
			{
				Logger.Write.Debug("License details are unavailable.", exception);
				return LicenseDetails.None;
			}
		}

        private void RefreshProperties()
        {
            // Reset must come before queuing, or a reader could pass the event and get the
            // previous details while the new load is still running.
            _licenseDetailsSetEvent.Reset();
            ThreadPool.QueueUserWorkItem(RefreshPropertiesImpl);
        }

        private void RefreshPropertiesImpl(object state)  // "state" is receive as argument in ThreadPool.QueueUserWorkItem
        {
            // The value goes to both the field, for CurrentLicenseDetails, and a local that the UI
            // lambda captures.
            var licDetails = _licenseDetails = GetCurrentLicenseDetails();
            // Signaled right after the field is stored and before the UI update, so waiting
            // readers are released even when no dispatcher exists.
            _licenseDetailsSetEvent.Set();

            // When DispatcherHelper has no UI dispatcher, only the field is updated: bound
            // properties, LicenseUpdated and the command state are left as they were.
            if (DispatcherHelper.UIDispatcher != null)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() => SetProperties(licDetails));
            }
        }

		private void SetProperties(LicenseDetails licenseDetails)
		{
			UserName = licenseDetails.Email;
			ApplicationName = licenseDetails.ApplicationName;
			SerialCode = licenseDetails.Serial;
			IsValid = licenseDetails.IsValid;
		    LicenseErrorType = licenseDetails.ErrorType;
			// A missing activation date is shown as "N/A" instead of a short date.
			ActivationDate = licenseDetails.ActivationDate.HasValue ? licenseDetails.ActivationDate.Value.ToShortDateString() : "N/A";

		    SetFeatures(licenseDetails);

            // SetLicenseDates reads ActivationDate.Value, so it runs only when an activation date
            // exists. This branch also clears HasFeatures, which SetFeatures may have set to true.
            if (licenseDetails.ActivationDate != null)
		        SetLicenseDates(licenseDetails);
		    else
		    {
		        HasUsageDays = false;
		        HasExpirationDate = false;
		        HasFeatures = false;

		        ExpirationDateWarning = UsageDaysWarning = SupportDurationInfo = "";
		    }

            // Runs on the UI thread after every property is set. The can-execute check that
            // follows reads CurrentLicenseDetails, which no longer blocks because the event is
            // already set.
            RaiseLicenseUpdated(licenseDetails);
            _updateCommand.RaiseCanExecuteChanged();
		}

        /// <summary>
        /// Sets current license Features.
        /// </summary>
        /// <param name="licenseDetails">Current license. Should not be null.</param>
        private void SetFeatures(LicenseDetails licenseDetails)
        {
            _currentLicenseFeatures = licenseDetails.Features;
            _features.Clear();
            // Bit i of Features enables FeatureNames[i]. With Features = 5 (binary 101) and names
            // A, B, C, A and C are enabled and B is not.
            int bitBase = 1;
            if (licenseDetails.FeatureNames != null)
            {
                for (int i = 0; i < licenseDetails.FeatureNames.Length; i++)
                {
                    _features.Add(new FeatureViewModel(licenseDetails.FeatureNames[i],
                                                       (licenseDetails.Features & (bitBase << i)) > 0));
                }
                HasFeatures = true;
            }
            else
                HasFeatures = false;

            // With enhanced security enabled, only a system administrator gets the license
            // controls; with it disabled, every user does.
            IsLicenseControlsAvailable = EnhancedSecurity.Client.IsEnabled ? EnhancedSecurity.Client.UserType == NormeRex.Security.Data.Models.UserLevel.SystemAdministrator : true;

            // Upgrading is offered only when the controls are available, features are listed, and
            // at least one of them is disabled. A license with all features enabled gets false.
            CanUpgradeLicense = IsLicenseControlsAvailable && HasFeatures && _features.Any(c => !c.IsEnabled);
        }

        /// <summary>
        /// Sets current license dates.
        /// </summary>
        /// <param name="licenseDetails">Current license. Should not be null.</param>
        private void SetLicenseDates(LicenseDetails licenseDetails)
        {
            // Cleared first, because only the perpetual-license branch below can set it to true
            // again.
            IsSupportExpired = false;

		    // A UsageDays value marks a trial; the warning shows UsageDaysLeft, not UsageDays.
		    HasUsageDays = licenseDetails.UsageDays != null;
		    UsageDaysWarning = HasUsageDays
		        ? string.Format("The trial license will expire in {0} days.", licenseDetails.UsageDaysLeft)
		        : "";

            // The expiration date is shown when it exists and either the license is not a trial or
            // it differs from the trial length by more than one day. If activation and expiration
            // are 30 days apart and UsageDays is 30, the difference is 0, so the trial warning
            // alone is shown. A 365-day span with UsageDays 30 shows both.
            HasExpirationDate = licenseDetails.ExpirationDate != null &&
                                (!HasUsageDays ||
                                 (Math.Abs((licenseDetails.ExpirationDate.Value -
                                            licenseDetails.ActivationDate.Value).TotalDays - licenseDetails.UsageDays.Value) > 1));
            ExpirationDateWarning = HasExpirationDate
                ? string.Format("The license will expire on {0}.", licenseDetails.ExpirationDate.Value.ToLongDateString()) : "";


            // Support information is shown only for licenses with neither trial days nor an
            // expiration date; the other cases clear it.
            if (!HasExpirationDate && !HasUsageDays)
            {
                if (licenseDetails.SupportEndDate != null)
                {
                    var supportEndDate = licenseDetails.SupportEndDate.Value;
                    // An end date equal to the current moment already counts as expired.
                    IsSupportExpired = supportEndDate <= DateTime.Now;

                    var supportDurationFormat = IsSupportExpired ? "Product support package expired on {0}." : "Product support package expires on {0}.";
                    SupportDurationInfo = string.Format(supportDurationFormat, supportEndDate.ToLongDateString());
                }
                else
                    SupportDurationInfo = "Product support package valid in perpetuity.";
            }
            else
                SupportDurationInfo = "";
        }

		/// <summary>
		/// Returns null for an invalid license, for one without a support end date, or when 30 or
		/// more days remain. With 2.3 days left, Math.Ceiling gives 3, so the message says 3
		/// day(s). With zero or negative days, it returns the expired text.
		/// </summary>
		private static string GetSupportPackageAboutToExpireMessage(LicenseDetails licenseDetails)
		{
			if (! licenseDetails.IsValid)
				return null;

			var supportEndDate = licenseDetails.SupportEndDate;

			if (supportEndDate == null)
				return null;

			var timeToExpiration = supportEndDate.Value.Subtract(DateTime.Now);
			var days = timeToExpiration.TotalDays;
			if (days < 30 )
			{
				if (days <= 0)
					return SupportPackageExpiredMessage;

				return (String.Format(SupportPackageAboutToExpireMessageFormat, (int)Math.Ceiling(days)));
			}

			return null;
		}

		/// <summary>
		/// Remove is called before the new message is computed, so it runs even when no message is
		/// posted afterwards.
		/// </summary>
		public static void UpdateLicenseExpirationMessage(LicenseDetails licenseDetails)
		{
			var supportExpirationCommand = SaamProvider.LicenseSupportExpirationCommand;
			SaamProvider.Remove(supportExpirationCommand);

			var saamMessage = GetSupportPackageAboutToExpireMessage(licenseDetails);
			// A message is posted only when one was produced, which means the license is valid and
			// its support ends within 30 days or has already ended.
			if (!String.IsNullOrEmpty(saamMessage))
			{
				SaamProvider.DisplaySaam(SaamProvider.LicenseSupportEndingSoon,
										 SaamMessageType.AdministratorAlert,
										true,
										false,
										saamMessage,
										supportExpirationCommand,
										MADLicense.GetExtendLicenseHandler(licenseDetails),
                                        MADLicense.GetContactSupportHandler());

			}
		}
	}
}
