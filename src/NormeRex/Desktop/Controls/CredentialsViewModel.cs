/*
 * Holds the user name, password, domain and logon type used for impersonation. Each text field has
 * a rule that demands a non-empty value only while IsValidationEnabled is true. Every setter of
 * these four values raises CredentialsChanged, even when the value is unchanged, so an owner can
 * react to any edit. SelectedLogonType and SelectedLogonTypeIndex read and write one field. Import
 * copies an account in, and GetCurrent packs the current values, with IsValidationEnabled as the
 * first argument, into a new ImpersonationSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Validation;

namespace NormeRex.Desktop.Controls
{
    public class CredentialsViewModel : ValidationViewModel
    {
        /// <summary>
        /// Enum.GetValues orders members by their underlying value, so index 0 is the lowest-valued
        /// logon type.
        /// </summary>
        private static readonly LogonType[] LogonTypeValues =
            Enum.GetValues(typeof(LogonType)).OfType<LogonType>().ToArray();

        private bool _isValidationEnabled;
        private string _username;
        private string _password;
        private string _domain;
        private LogonType _selectedLogonType;

        public CredentialsViewModel()
        {
            // The domain defaults to "." and the first logon type is selected. Both setters run
            // before any handler can be attached, so the null-conditional invoke in NotifyChanged
            // is what keeps this from failing.
            this.Domain = ".";
            this.SelectedLogonTypeIndex = 0;

            this.ConfigureValidationRules();
        }

        public bool IsValidationEnabled
        {
            get => _isValidationEnabled;
            set => this.Set(ref _isValidationEnabled, value);
        }

        public string Username
        {
            get => _username;
            set
            {
                this.Set(ref _username, value);
                this.NotifyChanged();
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                this.Set(ref _password, value);
                this.NotifyChanged();
            }
        }

        public string Domain
        {
            get => _domain;
            set
            {
                this.Set(ref _domain, value);
                this.NotifyChanged();
            }
        }

        public IEnumerable<LogonType> LogonTypes => LogonTypeValues;

        public LogonType SelectedLogonType
        {
            get => _selectedLogonType;
            set
            {
                this.Set(ref _selectedLogonType, value);
                // The index is derived from the selected value, so its change notification is
                // raised here by hand.
                this.RaisePropertyChanged(() => this.SelectedLogonTypeIndex);
                this.NotifyChanged();
            }
        }

        public int SelectedLogonTypeIndex
        {
            // Returns -1 if the selected value is not a declared enum member.
            get => Array.IndexOf(LogonTypeValues, this.SelectedLogonType);
            set
            {
                // Out-of-range indices, such as -1 from an empty selection, are ignored and the
                // current logon type is kept.
                if (value > -1 && value < LogonTypeValues.Length)
                {
                    this.SelectedLogonType = LogonTypeValues[value];
                }
            }
        }

        public event Action CredentialsChanged;

        /// <summary>
        /// Raises change notifications for the three validated fields without changing them, so
        /// bindings re-read them, for example after IsValidationEnabled has changed.
        /// </summary>
        public void Validate()
        {
            this.RaisePropertyChanged(() => this.Username);
            this.RaisePropertyChanged(() => this.Password);
            this.RaisePropertyChanged(() => this.Domain);
        }

        public ImpersonationSettings GetCurrent()
        {
            return new ImpersonationSettings(this.IsValidationEnabled, this.Username, this.Password, this.Domain,
                this.SelectedLogonType);
        }

        /// <summary>
        /// Each assignment raises CredentialsChanged, so one import fires it four times.
        /// </summary>
        public void Import(ImpersonationAccount account)
        {
            this.Username = account.UserName;
            this.Password = account.Password;
            this.Domain = account.Domain;
            this.SelectedLogonType = account.LogonType;
        }

        private void NotifyChanged()
        {
            this.CredentialsChanged?.Invoke();
        }

        private void ConfigureValidationRules()
        {
            this.AddUsernameRule();
            this.AddPasswordRule();
            this.AddDomainRule();
        }

        private void AddUsernameRule()
        {
            // Passes whenever validation is off. When validation is on, a null or empty name fails
            // with the message below. The password and domain rules work the same way.
            this.AddRule(() => this.Username,
                new ValidationRule(() => !this.IsValidationEnabled || !string.IsNullOrEmpty(this.Username),
                    () => "Please provide a valid username"));
        }

        private void AddPasswordRule()
        {
            this.AddRule(() => this.Password,
                new ValidationRule(() => !this.IsValidationEnabled || !string.IsNullOrEmpty(this.Password),
                    () => "Please provide a valid password"));
        }

        private void AddDomainRule()
        {
            this.AddRule(() => this.Domain,
                new ValidationRule(() => !this.IsValidationEnabled || !string.IsNullOrEmpty(this.Domain),
                    () => "Please provide a valid domain"));
        }
    }
}
