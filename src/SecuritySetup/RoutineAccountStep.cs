/*
 * Wizard step that lets the user choose between Windows login and a named routine account, checks
 * that name, and writes the choice into the shared authentication configuration. The constructor
 * loads the current configuration into the two bound properties. Each setter then re-checks
 * whether Next can be pressed. On Next the settings are saved first, and then the wizard moves to
 * a folder step that depends on the login choice.
 */
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Validation;
using NormeRex.Security.Data.Helpers;

namespace SecuritySetup
{
    class RoutineAccountStep : ConfigurationStepViewModelBase
    {
        public RoutineAccountStep(IDependencyContainer container) : base(container)
        {
            // Windows login is pre-selected only when the saved method is Windows; any other
            // method starts with the routine account option.
            UseWindowsLogin = Configuration.Authentication.Method == AuthenticationMethod.Windows;
            RoutineAccountName = GetRoutineAccountName();

            IsNextButtonAvailable = true;
            IsBackButtonAvailable = true;

            AddValidationRules();
        }

        public bool UseWindowsLogin
        {
            get => useWindowsLogin;
            set
            {
                useWindowsLogin = value;

                RaisePropertyChanged(() => UseWindowsLogin);
                // The account field's rule depends on this flag, so a change notification for the
                // name is raised as well.
                RaisePropertyChanged(() => RoutineAccountName);

                UpdateCanMoveNext();
            }
        }

        public string RoutineAccountName
        {
            get => routineAccountName;
            set
            {
                Set(ref routineAccountName, value);

                UpdateCanMoveNext();
            }
        }

        string GetRoutineAccountName()
        {
            var username = Configuration.Authentication.RoutineAccount;

            // Falls back to "LabUser" when Str.E holds for the stored name, so the field starts
            // with a value.
            return !Str.E(username) ? username : "LabUser";
        }

        private void AddValidationRules()
        {
            AddRule(() => RoutineAccountName, new ValidationRule(VerifyRoutineAccountField, () => "Please provide a valid username"));
        }

        protected override bool CanMoveNext()
        {
            return !HasErrors;
        }

        protected override void DoMoveNext()
        {
            SaveStepSettings();

            RaiseNavigatingTo(NextStep);
        }

        void SaveStepSettings()
        {
            if (UseWindowsLogin)
            {
                Configuration.Authentication.Method = AuthenticationMethod.Windows;
                // Windows login stores no account name, so a name typed earlier is dropped.
                Configuration.Authentication.RoutineAccount = null;
            }
            else
            {
                Configuration.Authentication.Method = AuthenticationMethod.MAD;
                Configuration.Authentication.RoutineAccount = RoutineAccountName;
            }            
        }

        IWizardStep NextStep
        {
            get
            {
                // A routine account leads to SharedFolderStep2, and Windows login leads to
                // PrivateFolderStep.
                return !UseWindowsLogin ? StepFactory.Create<SharedFolderStep2>() : StepFactory.Create<PrivateFolderStep>();
            }
        }

        bool VerifyRoutineAccountField()
        {
            if (!UseWindowsLogin)
            {
                // Rejects names made only of dots or whitespace, names that contain any listed
                // character, tab or line break, and names that end in whitespace. For example,
                // "lab user" passes, while "lab user " and "..." fail.
                bool isValid = !string.IsNullOrEmpty(RoutineAccountName) && Regex.IsMatch(RoutineAccountName, @"^(?![\.\s]+$)[^\<\>\+\=\;\,\?\*\@\[\]\:\|\""\\\/\t\n\r]+(?<!\s)$");

                return isValid;
            }

            // With Windows login the name is ignored, so this rule never fails.
            return true;
        }

        bool useWindowsLogin;
        string routineAccountName;
    }
}
