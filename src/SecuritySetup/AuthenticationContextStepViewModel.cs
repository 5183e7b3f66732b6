/*
 * Drives the wizard step where the user picks local-machine and/or domain authentication and
 * enters a domain name, then writes that choice into the shared Configuration. The constructor
 * seeds both checkboxes and the resolved domain editor from Configuration, and subscribes to the
 * editor's change event so the Next button follows domain validation. Each checkbox change
 * re-raises notifications and re-evaluates CanMoveNext. CanMoveNext requires no validation errors
 * and, when domain is used, a valid domain. DoMoveNext commits the settings and navigates to the
 * step that the subclass supplies through CreateNextStep.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Identity = NormeRex.Security.Data.Models.Identity;

namespace SecuritySetup
{
    internal abstract class AuthenticationContextStepViewModel : ConfigurationStepViewModelBase
    {
        /// <summary>
        /// When true, the context setters make the choice exclusive, so selecting one clears the
        /// other; when false, both may be selected together.
        /// </summary>
        private readonly bool _isNextStep;
        private bool _useLocalMachine;
        private bool _useDomain;
        private readonly DomainValidationStep _domainNameEditor;

        protected abstract WizardStepViewModelBase CreateNextStep();

        protected AuthenticationContextStepViewModel(IDependencyContainer container, bool isNextStep) : base(container)
        {
            // Obtain reference to domain name editor instance given inversion of control implementation.
            _domainNameEditor = container.Resolve<DomainValidationStep>();

            // Domain name edits only re-evaluate the Next button; they leave the context flags
            // untouched.
            _domainNameEditor.DomainValidationChanged += OnDomainNameChanged;

            // The fields are set directly and independently, so a stored Local | Domain context
            // starts with both boxes checked even when _isNextStep would otherwise keep them
            // exclusive.
            _useLocalMachine = Configuration.Authentication.Context.HasFlag(AuthenticationContext.Local);
            _useDomain = Configuration.Authentication.Context.HasFlag(AuthenticationContext.Domain);

            _domainNameEditor.DomainName = Configuration.Authentication.DomainName;
            _isNextStep = isNextStep;

            IsNextButtonAvailable = true;
            IsBackButtonAvailable = true;

            AddContextValidation();
        }

        public bool UseLocalMachine
        {
            get => _useLocalMachine;
            set
            {
                _useLocalMachine = value;
                if (_isNextStep && value)
                {
                    _useDomain = false;
                }
                // Notifications go out for both flags because the other one may just have been
                // cleared.
                OnUseContextChanged();
            }
        }

        public bool UseDomain
        {
            get => _useDomain;
            set
            {
                _useDomain = value;
                if (_isNextStep && value)
                {
                    _useLocalMachine = false;
                }
                OnUseContextChanged();
            }
        }

        public DomainValidationStep DomainNameEditor => _domainNameEditor;

        private string DomainName => _domainNameEditor.DomainName;

        public string WarningMessage => GetWarningMessage();

        private void OnDomainNameChanged()
        {
            UpdateCanMoveNext();
        }

        /// <summary>
        /// Returns the first matching warning, or null if none applies. Domain administrators with
        /// local-only access take precedence over local administrators with domain-only access. For
        /// example, local administrators alpha and beta with only UseDomain set give a message
        /// naming "alpha, beta".
        /// </summary>
        private string GetWarningMessage()
        {
            if (AreThereDomainAdministrators())
            {
                if (UseLocalMachine && !UseDomain)
                {
                    return "To ensure ongoing access to Enhanced Security functions, domain accounts should be allowed to authenticate. " +
                           "This is because one or more of the security administrator accounts are domain accounts. " +
                           "Please enable Domain Users to continue. Alternatively, if only Local Machine users are to be supported please go back " +
                           "and remove the domain system administrators.";
                }
            }

            if (AreThereLocalAdministrators())
            {
                if (UseDomain && !UseLocalMachine)
                {
                    return $"To ensure ongoing access to Enhanced Security functions, the local machine administrator account(s) {GetLocalAdministrators(GetLocalAdministratorNames())} can be used to access Enhanced Security features. All other local machine users will be blocked.";
                }
            }

            return null;
        }

        private bool AreThereLocalAdministrators()
        {
            return GetLocalAdministratorNames().Any();
        }

        private IEnumerable<string> GetLocalAdministratorNames()
        {
            return GetAdministratorNames(Identity.IsLocalUser);
        }

        private string GetLocalAdministrators(IEnumerable<string> admins)
        {
            return string.Join(", ", admins);
        }

        private bool AreThereDomainAdministrators()
        {
            return GetAdministratorNames(a => !Identity.IsLocalUser(a)).Any();
        }

        /// <summary>
        /// Where is deferred, so every call re-enumerates the administrator list, and Any stops at
        /// the first match.
        /// </summary>
        private IEnumerable<string> GetAdministratorNames(Func<string, bool> filter)
        {
            return Configuration.Administrators.GetAdministrators().Where(filter);
        }

        private void OnUseContextChanged()
        {
            RaisePropertyChanged(() => UseLocalMachine);
            RaisePropertyChanged(() => UseDomain);
            // WarningMessage is recomputed on each get, so it must be re-raised whenever either
            // flag changes.
            RaisePropertyChanged(() => WarningMessage);

            UpdateCanMoveNext();
        }

        protected override bool CanMoveNext()
        {
            if (HasErrors)
            {
                return false;
            }

            return CanMoveDomain();
        }

        /// <summary>
        /// The domain editor's validity only matters when domain authentication is selected;
        /// otherwise its contents are ignored.
        /// </summary>
        private bool CanMoveDomain()
        {
            if (!UseDomain)
            {
                return true;
            }

            return _domainNameEditor.IsDomainValid;
        }

        protected override void DoMoveNext()
        {
            // Perform sanity check on domain name.
            if (_useDomain && DomainName.Contains("."))
            {
                var result = MessageBox.Show("Typically, the period (.) is not a part of the AD Domain Name. Are you sure to proceed current AD Domain Name?",
                    "Enhanced Security Configuration Warning",
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Warning);
                if (result == MessageBoxResult.Cancel)
                    return;
            }
            
            // For example, both flags set store Local | Domain, and only UseDomain set stores
            // Domain.
            Configuration.Authentication.Context = (_useLocalMachine ? AuthenticationContext.Local : AuthenticationContext.None) |
                                                   (_useDomain ? AuthenticationContext.Domain : AuthenticationContext.None);
            // The typed domain name is kept only when domain authentication is on; otherwise
            // LastStringHolder.Value is stored instead.
            Configuration.Authentication.DomainName = _useDomain ? DomainName : LastStringHolder.Value;

            var nextStep = CreateNextStep();
            RaiseNavigatingTo(nextStep);
        }

        private void AddContextValidation()
        {
            // The at-least-one-context rule is attached to both properties so either checkbox
            // reports the error, while the domain-administrator rule is attached only to
            // UseDomain.
            AddRule(() => UseLocalMachine, new ValidationRule(() => UseLocalMachine || UseDomain, () => "At least one context should be checked."));

            AddRule(() => UseDomain,
                new ValidationRule(() => UseLocalMachine || UseDomain, () => "At least one context should be checked."),
                new ValidationRule(() => !AreThereDomainAdministrators() || UseDomain, () => "Domain context must be checked if there are domain-based administrators."));
        }
    }
}
