/*
 * Wizard step that collects a primary and an optional secondary administrator account and writes
 * them into Configuration.Administrators before moving on to RoutineAccountStep. The constructor
 * seeds the primary slot from configuration or the signed-in user, resolves one
 * AccountNameViewModel per slot from the container, and subscribes to each one's validation
 * events. Those events call ValidateAccount, which rejects a secondary equal to the primary, and
 * update IsValid and IsValidated. CanMoveNext gates DoMoveNext, and Dispose detaches the handlers
 * attached at construction.
 */
using NormeRex.Desktop.Security.SetupWizard.ViewModels;
using NormeRex.PlugIns;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Models;
using System;

namespace SecuritySetup
{
    internal class AdministratorAccountsStep : ConfigurationStepViewModelBase, IDisposable
    {
        private readonly AccountNameViewModel _primaryAdministrator;
        private readonly AccountNameViewModel _secondaryAdministrator;
        /// <summary>
        /// Starts false and is still false while ShouldEnableSecondaryAdministrator runs in the
        /// constructor.
        /// </summary>
        private bool _enableSecondaryAdministrator;
        private bool _isValidated = false;

        private bool _isValid;

        public AdministratorAccountsStep(IDependencyContainer container) : base(container)
        {
            this.IsBackButtonAvailable = true;
            this.IsNextButtonAvailable = true;

            var (administrator, isCurrentUser) = DetermineDefaultPrimaryAdministrator();
            this._primaryAdministrator = CreateUserAccountControlViewModel(administrator, isCurrentUser);
            this._secondaryAdministrator = CreateUserAccountControlViewModel(Configuration.Administrators.Secondary);

            // Assigned through the property so UpdateCanMoveNext runs once both view models exist.
            EnableSecondaryAdministrator = ShouldEnableSecondaryAdministrator();
        }

        public AccountNameViewModel PrimaryAdministrator => this._primaryAdministrator;

        public AccountNameViewModel SecondaryAdministrator => this._secondaryAdministrator;

        public bool EnableSecondaryAdministrator
        {
            get => this._enableSecondaryAdministrator;
            set
            {
                var changed = Set(ref this._enableSecondaryAdministrator, value);
                UpdateCanMoveNext();
            }
        }

        public bool IsValidated
        {
            get => this._isValidated;
            private set
            {
                var changed = Set(ref this._isValidated, value);
                RaisePropertyChanged(nameof(PromptNextStep));
            }
        }

        public bool IsValid
        {
            get => this._isValid;
            private set
            {
                var changed = Set(ref this._isValid, value);
                RaisePropertyChanged(nameof(PromptNextStep));
            }
        }
        /// <summary>
        /// Raised by both setters above, so bindings see it change whenever either flag changes.
        /// </summary>
        public bool PromptNextStep => IsValidated && IsValid;


        private (string administrator, bool isCurrentUser) DetermineDefaultPrimaryAdministrator()
        {
            var administrator = Configuration.Administrators.Primary;
            var currentUser = GetCurrentUser();

            // The configured primary is kept only when Str.E rejects it and it names someone other
            // than the signed-in user; if it names the signed-in user, that user is returned with
            // isCurrentUser true.
            if (!Str.E(administrator) && !UserComparer.AreIdentityNameEqual(administrator, currentUser))
            {
                return (administrator, false);
            }

            return (currentUser, true);
        }

        private string GetCurrentUser()
        {
            var impersonation = new CurrentUserProvider();

            var domain = impersonation.GetDomainName();
            var user = impersonation.GetUserName();

            return Identity.GetIdentityName(user, domain, ".");
        }

        private AccountNameViewModel CreateUserAccountControlViewModel(
            string Administrator, bool isCurrentUser = false)
        {

            var userAccountControl = this.Container
                .Resolve<AccountNameViewModel>();

            // Both the configured and the detected names go through CorrectIdentityName before the
            // view model loads them.
            Administrator = Identity.CorrectIdentityName(Administrator, LastStringHolder.Value);

            userAccountControl.Load(Administrator, isCurrentUser);
            // These subscriptions are removed again in Dispose, which is why the step implements
            // IDisposable.
            userAccountControl.ValidationChanged += OnValidationTriggered;
            userAccountControl.ValidationRule += OnValidationRequested;

            return userAccountControl;
        }

        private bool OnValidationRequested(AccountNameViewModel model,
            out string message)
        {
            return ValidateAccount(out message);
        }

        private void OnValidationTriggered(AccountNameViewModel model)
        {
            // Cleared first; CanMoveNext is the only shown code that sets it back to true.
            // IsValidated is set last, so PromptNextStep is raised once more after the re-check.
            IsValid = false;
            UpdateCanMoveNext();
            IsValidated = true;
        }

        private bool ShouldEnableSecondaryAdministrator()
        {
            var enableSecondaryAdministrator = false;

            // A secondary that Str.E reports as blank is not checked and leaves the option off.
            var validationRequired = !Str.E(SecondaryAdministrator.Name);

            if (validationRequired)
            {
                // Runs before EnableSecondaryAdministrator is assigned, so
                // GetAdministratorOtherThanTheUser returns null here.
                enableSecondaryAdministrator = ValidateAccount(out string message);
            }

            return enableSecondaryAdministrator;
        }

        protected override bool CanMoveNext()
        {
            // The secondary counts only while enabled; e.g. a valid primary with the option off
            // passes even if the secondary is invalid.
            var isValid = PrimaryAdministrator.IsValid &&
                (!EnableSecondaryAdministrator || SecondaryAdministrator.IsValid);
            IsValid = isValid;
            return isValid;
        }

        protected override void DoMoveNext()
        {
            // Checked again because this step can be reached without the UI having re-evaluated
            // CanMoveNext.
            if (!CanMoveNext()) return;

            Configuration.Administrators.Primary = PrimaryAdministrator.GetAccountName();
            // A disabled secondary is stored as string.Empty, so its typed name is not persisted.
            Configuration.Administrators.Secondary = EnableSecondaryAdministrator ?
                SecondaryAdministrator.GetAccountName() : string.Empty;

            RaiseNavigatingTo(this.StepFactory
                .Create<RoutineAccountStep>());
        }

        private bool ValidateAccount(out string message)
        {
            var administrator = GetAdministratorOtherThanTheUser();
            // When Str.Cmpi reports a match, the step returns false and gives the "must be
            // different" message; otherwise the message is null.
            var areEqual = Str.Cmpi(PrimaryAdministrator.Name, administrator);
            message = areEqual ? "The administrator accounts must be different." : null;
            return !areEqual;
        }

        private string GetAdministratorOtherThanTheUser()
        {
            if (!EnableSecondaryAdministrator) return null;
            return SecondaryAdministrator.Name;
        }

        public void Dispose()
        {
            Dispose(PrimaryAdministrator);
            Dispose(SecondaryAdministrator);
        }

        /// <summary>
        /// Only unsubscribes the handlers; the view models themselves are not disposed here.
        /// </summary>
        private void Dispose(AccountNameViewModel model)
        {
            model.ValidationChanged -= OnValidationTriggered;
            model.ValidationRule -= OnValidationRequested;
        }
    }
}
