/*
 * Wizard step where the user enters a name, company and country for registration. It starts from
 * the values already in the shared RegistrationDetails and edits its own copies. It writes them
 * back only when NextCommand runs, and then navigates to the step given at construction. The
 * caller also supplies the caption for the Next button.
 */
using System;
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Licensing.Common;

namespace NormeRex.Desktop.Licensing.UI.ViewModels
{
    internal class UserDetailsStepViewModel : WizardStepViewModelBase
    {
        private readonly RegistrationDetails _registrationDetails;
        private readonly WizardStepViewModelBase _nextStep;
        private string _userName;
        private string _company;
        private string _country;

        public string UserName
        {
            get { return _userName; }
            set
            {
                if (_userName == value)
                {
                    return;
                }

                _userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        public string Company
        {
            get { return _company; }
            set
            {
                if (_company == value)
                {
                    return;
                }

                _company = value;
                RaisePropertyChanged("Company");
            }
        }

        public string Country
        {
            get { return _country; }
            set
            {
                if (_country == value)
                {
                    return;
                }

                _country = value;
                RaisePropertyChanged("Country");
            }
        }

        public string NextButtonName { get; private set; }

        public RelayCommand NextCommand { get; private set; }

        /// <summary>
        /// Both registrationDetails and nextStep are required and throw ArgumentNullException when
        /// null; nextButtonName is used as given, even when null.
        /// </summary>
        public UserDetailsStepViewModel(RegistrationDetails registrationDetails, WizardStepViewModelBase nextStep, string nextButtonName)
        {
            if (registrationDetails == null)
            {
                throw new ArgumentNullException("registrationDetails");
            }

            if (nextStep == null)
            {
                throw new ArgumentNullException("nextStep");
            }

            _registrationDetails = registrationDetails;
            _nextStep = nextStep;
            // Copying into the properties keeps edits local, so leaving the step without pressing
            // Next leaves the shared details untouched.
            UserName = registrationDetails.UserName;
            Company = registrationDetails.Company;
            Country = registrationDetails.Country;
            NextButtonName = nextButtonName;

            NextCommand = new RelayCommand(NextCommandExecute);
        }

        private void NextCommandExecute()
        {
            // The write-back happens before navigating, so the next step, such as the registration
            // operation, reads the values just entered.
            _registrationDetails.UserName = UserName;
            _registrationDetails.Company = Company;
            _registrationDetails.Country = Country;

            RaiseNavigatingTo(_nextStep);
        }
    }
}
