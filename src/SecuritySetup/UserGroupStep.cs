/*
 * Asks for the name of the user group used for authentication, and gives the view text about the
 * administrator accounts and a flag for domain contexts. The name is loaded from the configuration
 * and checked by a single rule. It is saved back on Next before the wizard moves to the autologin
 * step.
 */
namespace SecuritySetup
{
    using System.Text.RegularExpressions;
    using NormeRex.PlugIns.Security;
    using NormeRex.Security.Data.Helpers;

    internal class UserGroupStep : ConfigurationStepViewModelBase
    {
        private string _userGroupName;

        public UserGroupStep(NormeRex.PlugIns.IDependencyContainer container)
            : base(container)
        {
            _userGroupName = Configuration.Authentication.Group;
            IsNextButtonAvailable = true;
            IsBackButtonAvailable = true;
            AddRules();
        }

        public string UserGroupName
        {
            get
            {
                return this._userGroupName;
            }
            set
            {
                this._userGroupName = value;
                this.RaisePropertyChanged<string>(() => this.UserGroupName);
                this.UpdateCanMoveNext();
            }
        }

        /// <summary>
        /// Built again on every read from the current administrator settings.
        /// </summary>
        public string AdministratorAccountsText =>
            GetAdministratorAccountsText();

        public bool IsDomainContext =>
            Configuration.Authentication.Context == NormeRex.Desktop.Security.AuthenticationContext.Domain;

        private void AddRules()
        {
            var rule = new NormeRex.PlugIns.Validation.ValidationRule(
                (() =>
                {
                    // The pattern is unanchored, so one forbidden character anywhere rejects the
                    // name: "Admins@HQ" fails on the @, while "Lab Users" passes because spaces
                    // are allowed.
                    return !string.IsNullOrWhiteSpace(UserGroupName) &&
                        false == Regex.IsMatch(UserGroupName, @"([\\/\""\[\]\:\|\<\>\+\=\;\,\?\*\@])");
                }),
                (() => "Please provide a valid user group name."));

            AddRule<string>(() => UserGroupName, new[] { rule });
        }

        protected override bool CanMoveNext() =>
            false == HasErrors;

        protected override void DoMoveNext()
        {
            Configuration.Authentication.Group = UserGroupName;

            RaiseNavigatingTo(StepFactory.Create<AutologinStep>());
        }

        private string GetAdministratorAccountsText()
        {
            // Chooses between wording for one account and wording for two, depending on the Str.E
            // result for the secondary administrator.
            if (Str.E(Configuration.Administrators.Secondary))
                return $"local machine administrator account {Configuration.Administrators.Primary}";
            return $"administrator accounts {Configuration.Administrators.Primary} and {Configuration.Administrators.Secondary}";
        }
    }
}
