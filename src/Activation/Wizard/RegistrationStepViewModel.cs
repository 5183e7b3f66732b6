/*
 * A wizard step where the user edits user name, company and country, starting from the values in a
 * shared RegistrationDetails object. Edits stay in this view model's own fields until the Next
 * command runs. Next then copies them back into the details object and raises NavigatingTo with
 * the step given at construction. The property setters ignore unchanged values, so change
 * notifications fire only on real edits.
 */
using System;
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Licensing.Common;
using NormeRex.Desktop.Licensing.UI.ViewModels;
using NormeRex.PlugIns.Logging;

namespace Activation.Wizard
{
	class RegistrationStepViewModel : WizardStepViewModelBase
	{
		readonly RegistrationDetails _registrationDetails;
		readonly WizardStepViewModelBase _nextStep;

		string _userName;
		string _company;
		string _country;

		RelayCommand _nextCommand;
		readonly string _nextButtonName;

		public RegistrationStepViewModel(RegistrationDetails registrationDetails, 
			WizardStepViewModelBase nextStep,
			ILog log,
			string nextButtonName)
			: base(log)
		{
			_registrationDetails = registrationDetails ?? throw new ArgumentNullException(nameof(registrationDetails));
			_nextStep = nextStep ?? throw new ArgumentNullException(nameof(nextStep));

			// The setters run inside the constructor, before anyone can subscribe to
			// PropertyChanged, so these assignments only seed the fields.
			UserName = registrationDetails.UserName;
			Company = registrationDetails.Company;
			Country = registrationDetails.Country;
			_nextButtonName = nextButtonName;

			NextCommand = new RelayCommand(OnNextCommandExecute);
		}

		public string UserName
		{
			get
			{
				return _userName;
			}
			set
			{
				if (string.Equals(_userName, value))
					return;

				_userName = value;
				RaisePropertyChanged();
			}
		}

		public string Company
		{
			get
			{
				return _company;
			}
			set
			{
				if (string.Equals(_company, value))
					return;

				_company = value;
				RaisePropertyChanged();
			}
		}

		public string Country
		{
			get
			{
				return _country;
			}
			set
			{
				if (string.Equals(_country, value))
					return;

				_country = value;
				RaisePropertyChanged();
			}
		}

		public string NextButtonName
		{
			get
			{
				return _nextButtonName;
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

		void OnNextCommandExecute()
		{
			// The details object is written only here, so leaving the step through Back or Close
			// leaves it unchanged.
			_registrationDetails.UserName = UserName;
			_registrationDetails.Company = Company;
			_registrationDetails.Country = Country;
			RaiseNavigatingTo(_nextStep);
		}
	}
}
