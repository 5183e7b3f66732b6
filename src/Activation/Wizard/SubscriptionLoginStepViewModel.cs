/*
 * A wizard step that activates a subscription license from an account login and password. The
 * Activate command first checks both fields locally, then passes them to
 * TryActivateSubscriptionLicense, which signals failure by returning a non-null message. On either
 * kind of failure it sets ErrorMessage and IsFail and raises ActivationStateUpdated with false. On
 * success it raises that event with true and then navigates to a newly created result step.
 */
using System;

using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Licensing.Common;
using NormeRex.Desktop.Licensing.UI.ViewModels;
using NormeRex.PlugIns.Logging;

namespace Activation.Wizard
{
	class SubscriptionLoginStepViewModel : WizardStepViewModelBase
	{
		string _login;
		string _password;
		bool _fail;
		string _errorMessage;
		RelayCommand _activateCommand;

		/// <summary>
		/// This uses the base constructor that takes the licensing service, which throws on null,
		/// so _licensing is set when Activate runs.
		/// </summary>
		public SubscriptionLoginStepViewModel(IClientLicensing licensing, ILog log) : base (licensing, log)
		{
			ActivateCommand = new RelayCommand(OnActivateCommandExecute);
		}

		public string Login
		{
			get
			{
				return _login;
			}
			set
			{
				if (string.Equals(_login, value))
					return;

				_login = value;
				RaisePropertyChanged("Login");
			}
		}

		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				if (string.Equals(_password, value))
					return;

				_password = value;
				RaisePropertyChanged("Password");
			}
		}

		public bool IsFail
		{
			get
			{
				return _fail;
			}
			private set
			{
				if (_fail == value)
					return;

				_fail = value;
				RaisePropertyChanged("IsFail");
			}
		}

		public string ErrorMessage
		{
			get
			{
				return _errorMessage;
			}
			private set
			{
				if (string.Equals(_errorMessage, value))
					return;

				_errorMessage = value;
				RaisePropertyChanged("ErrorMessage");
			}
		}

		public RelayCommand ActivateCommand
		{
			get
			{
				return _activateCommand;
			}
			private set
			{
				_activateCommand = value;
			}
		}

		void OnActivateCommandExecute()
		{
			string errorMessage = CheckActivateInfo();

			if (errorMessage != null)
			{
				ErrorMessage = errorMessage;
				IsFail = true;
				RaiseActivationStateUpdated(false);

				return;
			}

			// A null return means activation succeeded; any other value is a message shown to the
			// user as is.
			errorMessage = _licensing.TryActivateSubscriptionLicense(Login, Password);
			if (errorMessage != null)
			{
				ErrorMessage = errorMessage;
				IsFail = true;
				RaiseActivationStateUpdated(false);

				return;
			}

			// The state event fires before NavigatingTo, so its handlers run before the result
			// step is requested.
			RaiseActivationStateUpdated(true);
			RaiseNavigatingTo(ActivationResultViewModel.Create(Log));
		}

		/// <summary>
		/// Returns null only when both fields are non-empty. Login is checked first, so with both
		/// fields empty only the login message appears.
		/// </summary>
		string CheckActivateInfo()
		{
			if (String.IsNullOrEmpty(Login))
				return "Please enter your NormeRex account login";

			if (String.IsNullOrEmpty(Password))
				return "Please enter your NormeRex account password";

			return null;
		}
	}
}
