/*
 * Collects report protection settings: an on/off switch, a password, and whether Word protection
 * covers the whole document or only the results. Values are loaded from the configuration in the
 * constructor and edited through notifying properties. One validation rule is attached to the
 * password. The values are written back to the configuration only when the user moves on to the
 * signatures step, and Next is allowed only while validation reports no errors.
 */
namespace SecuritySetup
{
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using NormeRex.Data.Xml;
    using NormeRex.Security.Data.Helpers;

    internal class ReportProtectionStep : ConfigurationStepViewModelBase
    {
        /// <summary>
        /// Anchored at both ends with one-or-more, so every character of the password must be a
        /// letter, a digit or one of the listed symbols; a space anywhere, as in "ab 12", makes the
        /// match fail.
        /// </summary>
        private const string PasswordValidationRule =
            "^[a-zA-Z0-9!@#$%^&*()+=_{}|/?,.<>;:'\"`~\\\\\\-\\[\\]]+$";

        private bool _useReportProtection;
        private string _protectionPassword;

        private ReportProtectWord _selectedWordProtectLevel;

        /// <summary>
        /// Maps each protection level to the label shown for it; the WordProtectLevels property
        /// hands out this same instance.
        /// </summary>
        private readonly Dictionary<ReportProtectWord, string> WordProtectLevelsInternal = new Dictionary<ReportProtectWord, string>
        {
            { ReportProtectWord.AllElements, "Whole Document" },
            { ReportProtectWord.OnlyResults, "Only Results" }
        };

        public ReportProtectionStep(NormeRex.PlugIns.IDependencyContainer container)
            : base(container)
        {
            base.IsNextButtonAvailable = true;
            base.IsBackButtonAvailable = true;
            // Fields are set directly rather than through the setters, so loading raises no change
            // notifications.
            _useReportProtection = Configuration.ReportProtection.Enabled;
            _protectionPassword = GetProtectionPassword();
            _selectedWordProtectLevel = (Configuration.ReportProtection.WordProtectReportElementsOnly ?
                ReportProtectWord.OnlyResults : ReportProtectWord.AllElements);
            this.AddRules();
        }

        public bool UseReportProtection
        {
            get
            {
                return this._useReportProtection;
            }
            set
            {
                if (this._useReportProtection == value)
                {
                    return;
                }
                this._useReportProtection = value;
                this.RaisePropertyChanged<bool>(() => this.UseReportProtection);
                // The password rule depends on this switch, so the password is re-announced to be
                // checked again: turning protection off makes an empty password acceptable, and
                // turning it on can make the current one invalid.
                this.RaisePropertyChanged<string>(() => this.ProtectionPassword);
                this.UpdateCanMoveNext();
            }
        }

        public string ProtectionPassword
        {
            get
            {
                return this._protectionPassword;
            }
            set
            {
                this._protectionPassword = value;
                this.RaisePropertyChanged<string>(() => this.ProtectionPassword);
                this.UpdateCanMoveNext();
            }
        }

        public Dictionary<ReportProtectWord, string> WordProtectLevels =>
            this.WordProtectLevelsInternal;

        public ReportProtectWord SelectedWordProtectLevel
        {
            get
            {
                return this._selectedWordProtectLevel;
            }
            set
            {
                // No UpdateCanMoveNext here, since no rule depends on the level.
                this._selectedWordProtectLevel = value;
                this.RaisePropertyChanged<ReportProtectWord>(() => this.SelectedWordProtectLevel);
            }
        }

        private string GetProtectionPassword()
        {
            string password = Configuration.ReportProtection.Password;
            // An empty stored password leaves the field blank on first show, so the user must
            // enter one.
            if (!Str.E(password))
                return password;
            return string.Empty;
        }

        private void AddRules()
        {
            var rule = new NormeRex.PlugIns.Validation.ValidationRule(
                (() =>
                {
                    // Reads the fields at the moment it is evaluated, so the result follows later
                    // edits. With protection off it gives true for any password; with it on, "   "
                    // fails the whitespace check and "Abc#1" passes.
                    if (this._useReportProtection)
                    {
                        return !string.IsNullOrWhiteSpace(this._protectionPassword) &&
                               Regex.IsMatch(this._protectionPassword, ReportProtectionStep.PasswordValidationRule);
                    }
                    return true;
                }),
                (() => "Please provide a valid protection password. The password must not be empty and can contain only letters a-z, digits 0-9, and special symbols like !,@,#,$,%,^,&,*,(,),+,=."));

            base.AddRule<string>(() => this.ProtectionPassword, new NormeRex.PlugIns.Validation.IValidationRule[] { rule });
        }

        protected override bool CanMoveNext() =>
            !HasErrors;

        protected override void DoMoveNext()
        {
            SaveConfiguration();

            RaiseNavigatingTo(StepFactory.Create<SignaturesStep>());
        }

        private void SaveConfiguration()
        {
            Configuration.ReportProtection.Enabled = this._useReportProtection;
            // The password is stored even when protection is disabled.
            Configuration.ReportProtection.Password = this._protectionPassword;
            Configuration.ReportProtection.WordProtectReportElementsOnly = (this._selectedWordProtectLevel == ReportProtectWord.OnlyResults);
        }
    }
}
