/*
 * A wizard step that re-activates the current serial license, with the user choosing online or
 * offline activation. The two boolean properties behave as a radio pair: setting one to true
 * clears the other, and Next is enabled only while one of them is true. Next wraps the chosen
 * method in a WizardOperationProcessor and navigates to a BackgroundOperationStep. Both methods
 * first deactivate the license locally, then read the serial and email from the current license
 * details. The online path activates directly and returns a result step. The offline path returns
 * an activation link step with its QR code already built.
 */
using System;

using Activation.Wizard;

using GalaSoft.MvvmLight.Command;

using NormeRex.Desktop.Licensing.Common;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Licensing.UI.ViewModels
{
	public class SerialLicenseActualizationStepViewModel : WizardStepViewModelBase
	{
		bool _isOnlineActivation;
		bool _isOfflineActivation;
		RelayCommand _nextCommand;

		public SerialLicenseActualizationStepViewModel(IClientLicensing licensing, ILog log) : base (licensing, log)
		{
			NextCommand = new RelayCommand(OnNextCommandExecute, OnNextCommandCanExecute);
		}

		public bool IsOnlineActivation
		{
			get
			{
				return _isOnlineActivation;
			}
			set
			{
				if (_isOnlineActivation == value)
					return;

				_isOnlineActivation = value;
				RaisePropertyChanged(() => IsOnlineActivation);

				// Only a true value clears the partner. Setting a property to false leaves the
				// other one as it is, so both can end up false, and then Next is disabled.
				if (value)
				{
					// This does not loop back: the partner's setter receives false, and it acts on
					// its partner only for true.
					IsOfflineActivation = false;
					NextCommand.RaiseCanExecuteChanged();
				}	
			}
		}

		public bool IsOfflineActivation
		{
			get
			{
				return _isOfflineActivation;
			}
			set
			{
				if (_isOfflineActivation == value)
					return;

				_isOfflineActivation = value;
				RaisePropertyChanged(() => IsOfflineActivation);

				if (value)
				{
					IsOnlineActivation = false;
					NextCommand.RaiseCanExecuteChanged();
				}	
			}
		}

		public RelayCommand NextCommand
		{
			get
			{
				return _nextCommand;
			}
			private set
			{
				_nextCommand = value;
			}
		}

		bool OnNextCommandCanExecute()
		{
			return IsOnlineActivation || IsOfflineActivation;
		}

		void OnNextCommandExecute()
		{
			// The choice is made once, at click time, so toggling the options afterwards does not
			// change the operation that runs.
			var nextStep = IsOnlineActivation ?
				new WizardOperationProcessor(OnlineActivation) :
				new WizardOperationProcessor(OfflineActivation);

			var step = new BackgroundOperationStep(nextStep, Log);
			RaiseNavigatingTo(step);
		}

		WizardStepViewModelBase OnlineActivation(out string errorMessage)
		{
			errorMessage = _licensing.DeactivateLicenseLocally();

			// A non-empty message from local deactivation ends the operation; returning a null
			// step together with a message is how failure is reported.
			if (!String.IsNullOrEmpty(errorMessage))
				return null;

			var details = _licensing.GetCurrentLicenseDetails();
			string serial = details.Serial;
			string email = details.Email;

			bool activated;

			// On failure, null is returned and errorMessage keeps whatever
			// TryActivateSerialLicense set.
			if (_licensing.TryActivateSerialLicense(serial, email, out activated, out errorMessage))
			{
				SerialStatus status = _licensing.GetSerialStatus(serial);
				// The details are read again after activation instead of reusing the copy taken
				// before it.
				LicenseDetails licenseDetails = _licensing.GetCurrentLicenseDetails();

				var vm = ActivationResultViewModel.CreateWithDetails(Log, status, licenseDetails);
				return vm;
			}

			return null;
		}

		WizardStepViewModelBase OfflineActivation(out string errorMessage)
		{
			errorMessage = _licensing.DeactivateLicenseLocally();

			if (!String.IsNullOrEmpty(errorMessage))
				return null;

			var details = _licensing.GetCurrentLicenseDetails();
			string serial = details.Serial;
			string email = details.Email;

			string uri = _licensing.GetActivationUri(serial, email);
			var vm = new ActivationLinkStepViewModel(_licensing, Log, uri, true);
			// The QR code is built before the step is returned for navigation.
			vm.RefreshQRCode();

			return vm;
		}
	}
}
