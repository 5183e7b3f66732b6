/*
 * Validates a domain name in two stages: first a local pattern check, then an accessibility check
 * through the IWindowsAccounts service, which runs on a thread-pool task. ValidateDomainCommand
 * starts ValidateDomain, which disables the command, sets the validating flag and publishes the
 * outcome through IsDomainValid and DomainNameValidationMessage. Any change to DomainName calls
 * ResetValidation, which clears the outcome and bumps a version counter so that a check still in
 * flight is discarded. DomainValidationChanged fires each time IsDomainValid is assigned.
 */
using System;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

using NormeRex.Security.Data.Interfaces;
using NormeRex.PlugIns;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace SecuritySetup
{
    class DomainValidationStep : ObservableObject
    {
        private readonly IWindowsAccounts windowsAccounts;

        private string domainName;

        private bool isDomainValidating;

        private bool isDomainValidated;

        private bool isDomainValid;

        private string domainNameValidationMessage;

        private readonly RelayCommand validateDomainCommand;

        private bool isDomainValidatable = true;

        /// <summary>
        /// Incremented by ResetValidation. ValidateDomain keeps a copy from before its await and
        /// compares it afterwards to detect that the name changed while a check was running.
        /// </summary>
        private int validationVersion;

        public DomainValidationStep(IDependencyContainer container)
        {
            windowsAccounts = container.Resolve<IWindowsAccounts>();
            validateDomainCommand = new RelayCommand(ValidateDomain, CanValidateDomain);
        }

        private IWindowsAccounts Accounts
        {
            get => windowsAccounts;
        }

        public string DomainName
        {
            get => domainName;
            set
            {
                // Resets on every assignment, even when the value is unchanged, so setting the
                // same name again also clears a finished result.
                var changed = Set(ref domainName, value);
                ResetValidation();
            }
        }

        public bool IsDomainValidatable
        {
            get => isDomainValidatable;
            private set
            {
                var changed = Set(ref isDomainValidatable, value);
            }
        }

        public bool IsDomainValidating
        {
            get => isDomainValidating;
            private set
            {
                var changed = Set(ref isDomainValidating, value);
            }
        }

        public bool IsDomainValidated
        {
            get => isDomainValidated;
            private set
            {
                var changed = Set(ref isDomainValidated, value);
            }
        }

        public bool IsDomainValid
        {
            get => isDomainValid;
            private set
            {
                var changed = Set(ref isDomainValid, value);
                // Raised on every assignment, not only on change, so both ResetValidation and each
                // completed check notify listeners.
                RaiseDomainValidationChanged();
            }
        }

        public string DomainNameValidationMessage
        {
            get => domainNameValidationMessage;
            private set
            {
                var changed = Set(ref domainNameValidationMessage, value);
            }
        }

        public RelayCommand ValidateDomainCommand
        {
            get => validateDomainCommand;
        }

        public event Action DomainValidationChanged;

        private void RaiseDomainValidationChanged()
        {
            DomainValidationChanged?.Invoke();
        }

        private bool CanValidateDomain() => IsDomainValidatable;

        private async void ValidateDomain()
        {
            IsDomainValidatable = false;
            IsDomainValidating = true;

            // Example: a check starts with version 0, then the user edits the name and
            // ResetValidation makes it 1. When the check returns, 0 != 1, so the stale result is
            // dropped and the reset state stays, with the command enabled again.
            var version = validationVersion;
            var (isValid, message) = await ValidateDomainName();
            if (version != validationVersion)
            {
                return;
            }

            IsDomainValidating = false;
            IsDomainValidated = true;
            IsDomainValid = isValid;
            DomainNameValidationMessage = message;
        }

        private async Task<(bool, string)> ValidateDomainName()
        {
            // Accepts 1 to 15 characters that are not whitespace or the listed punctuation, and
            // the lookahead rejects names made only of dots, digits, whitespace or hyphens. CORP
            // passes, 1.2 fails, and a 16-character name fails on length.
            if (string.IsNullOrEmpty(DomainName) || !Regex.IsMatch(DomainName, @"^(?![\.\d\s\-]+$)[^\`\~\!\@\#\$\%\^\&\*\(\)\=\+_\[\]\{\}\\\/\|\;\:\'\""\,\<\>\?\s]{1,15}$"))
            {
                return (false, "Please provide a valid domain name.");
            }

            if (await CheckDomainAccessible())
            {
                return (true, null);
            }
            else
            {
                return (false, "The domain could not be contacted.");
            }
        }

        private void ResetValidation()
        {
            validationVersion++;
            IsDomainValidatable = true;
            IsDomainValidating = false;
            IsDomainValidated = false;
            IsDomainValid = false;
            DomainNameValidationMessage = null;
        }

        /// <summary>
        /// Task.Run moves the accounts lookup off the calling thread, so awaiting it does not block
        /// the caller while IsDomainValidating is true.
        /// </summary>
        private async Task<bool> CheckDomainAccessible() => await Task.Run(IsDomainAccessible);

        private bool IsDomainAccessible() => Accounts.IsDomainAccessible(DomainName);
    }
}
