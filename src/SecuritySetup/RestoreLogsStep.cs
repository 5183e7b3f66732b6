/*
 * Asks how Audit Trail and Login Log data should be handled during a restore: take the backup's
 * logs, keep the current ones, or start empty. Whether imported and current logs exist is read
 * once from Context at construction, and the prompt and option texts are picked from that pair.
 * Once an option is set, the choice goes to Context.ApplyLogsSource as a WizardStep value. The
 * next step then depends on whether review is enabled and on Context.LogsToSecondaryMethod.
 */
using System.Linq;

using NormeRex.Desktop.Dialogs;
using NormeRex.PlugIns;

namespace SecuritySetup
{
    class RestoreLogsStep : ConfigurationStepViewModelBase
    {
        private const string RestoreActionText =
            "Select how the Audit Trail and Login Logs should be restored:";

        private const string NoBackupLogsActionText =
            "The backup file does not contain any Audit Trail or Login Log data, however, there is currently active " +
            "Audit Trail and Login Log data already on the system. Select how the Audit Trail and Login Log should be processed:";

        private const string RestoreFromBackupText =
            "Restore from backup";

        private const string DoNotRestoreKeepCurrentText =
            "Do not restore (keep current logs)";

        private const string KeepCurrentText = "Keep current logs";

        private const string DoNotRestoreAndResetText = "Do not restore and reset (replace current logs with empty logs)";

        private const string DoNotRestoreEmptyText =
            "Do not restore (empty logs)";

        private const string ResetText = "Reset (replace current logs with empty logs)";

        private bool useImported;

        private bool useCurrent;

        private bool leaveEmpty;

        private readonly bool canUseImported;

        private readonly bool canUseCurrent;

        private readonly string actionText;

        private readonly string useImportedDescription;

        private readonly string useCurrentDescription;

        private readonly string leaveEmptyDescription;

        public RestoreLogsStep(IDependencyContainer container) : base(container)
        {
            IsNextButtonAvailable = true;
            IsBackButtonAvailable = true;

            // These two flags must be set before the Get calls below, which read them through
            // CanUseImported and CanUseCurrent.
            canUseImported = Context.Imported.Logs.HasLogs();
            canUseCurrent = Context.Current.Logs.HasLogs();

            actionText = GetActionText();
            useImportedDescription = GetUseImportedDescription();
            useCurrentDescription = GetUseCurrentDescription();
            leaveEmptyDescription = GetLeaveEmptyDescription();
        }

        /// <summary>
        /// Each option setter stores its value and then calls UpdateCanMoveNext, so the CanMoveNext
        /// condition can be evaluated again after each toggle.
        /// </summary>
        public bool UseImported
        {
            get => useImported;
            set
            {
                var changed = Set(ref useImported, value);
                UpdateCanMoveNext();
            }
        }

        public bool UseCurrent
        {
            get => useCurrent;
            set
            {
                var changed = Set(ref useCurrent, value);
                UpdateCanMoveNext();
            }
        }

        public bool LeaveEmpty
        {
            get => leaveEmpty;
            set
            {
                var changed = Set(ref leaveEmpty, value);
                UpdateCanMoveNext();
            }
        }

        public bool CanUseImported
        {
            get => canUseImported;
        }

        public bool CanUseCurrent
        {
            get => canUseCurrent;
        }

        public string ActionText
        {
            get => actionText;
        }

        public string UseImportedDescription
        {
            get => useImportedDescription;
        }

        public string UseCurrentDescription
        {
            get => useCurrentDescription;
        }

        public string LeaveEmptyDescription
        {
            get => leaveEmptyDescription;
        }

        /// <summary>
        /// The longer prompt appears only when the backup has no logs but the system does, that is,
        /// canUseImported false and canUseCurrent true.
        /// </summary>
        private string GetActionText() => !CanUseImported && CanUseCurrent ? NoBackupLogsActionText : RestoreActionText;

        /// <summary>
        /// The wording follows what would be lost. With both sources present it mentions resetting
        /// current logs, with only imported logs it says empty, and with only current logs it is a
        /// plain reset. The fallback arm covers the case where neither has logs.
        /// </summary>
        private string GetLeaveEmptyDescription() => (CanUseImported, CanUseCurrent) switch
        {
            (true, true) => DoNotRestoreAndResetText,
            (true, false) => DoNotRestoreEmptyText,
            (false, true) => ResetText,
            _ => ""
        };

        private string GetUseCurrentDescription() => CanUseImported ? DoNotRestoreKeepCurrentText : KeepCurrentText;

        private string GetUseImportedDescription() => RestoreFromBackupText;

        /// <summary>
        /// At least one option must be true. The three properties are independent booleans, so more
        /// than one can be set at the same time.
        /// </summary>
        protected override bool CanMoveNext() => UseImported || UseCurrent || LeaveEmpty;

        protected override void DoMoveNext()
        {
            // Applies the choice to Context before GetNextStep reads Context to pick the following
            // step.
            ApplyLogsSource();

            RaiseNavigatingTo(GetNextStep());
        }

        private void ApplyLogsSource() => Context.ApplyLogsSource(GetLogsSource());

        /// <summary>
        /// The order of the arms sets precedence: UseImported wins over UseCurrent, so both true
        /// still yields Final. With neither set, which after CanMoveNext means LeaveEmpty, the
        /// result is Initial.
        /// </summary>
        private WizardStep GetLogsSource() => (UseImported, UseCurrent) switch
        {
            (true, _) => WizardStep.Final,
            (_, true) => WizardStep.Middle,
            _ => WizardStep.Initial
        };

        private IWizardStep GetNextStep()
        {
            // Without review, the step goes to the logging-method choice only when
            // Context.LogsToSecondaryMethod is true, and otherwise straight to applying. With
            // review it continues to administrator accounts.
            if (!Context.IsReviewEnabled)
            {
                if (Context.LogsToSecondaryMethod())
                {
                    return StepFactory.Create<LoggingMethodStep>();
                }
                else
                {
                    return StepFactory.Create<ApplyConfigurationStepViewModel>();
                }
            }
            else
            {
                return StepFactory.Create<AdministratorAccountsStep>();
            }
        }
    }
}
