/*
 * Lets the user choose whether data already present is kept, then records that choice and routes
 * the wizard onward. On Next, the choice is stored inverted as IgnoreData. It is then turned into
 * a restore state (Initial when data is discarded, Middle when kept), which the context applies to
 * authentication options and to the logs source. The next step is picked by whether the context
 * logs to a secondary method.
 */
namespace SecuritySetup
{
    internal class ExistingDataStep : ConfigurationStepViewModelBase
    {
        private bool _useExistingData;

        public ExistingDataStep(NormeRex.PlugIns.IDependencyContainer container)
            : base(container)
        {
            // Goes through the setter, so keeping existing data is the default the view shows.
            UseExistingData = true;
            base.IsNextButtonAvailable = true;
            base.IsBackButtonAvailable = true;
        }

        public bool UseExistingData
        {
            get
            {
                return this._useExistingData;
            }
            set
            {
                base.Set<bool>(ref this._useExistingData, value, "UseExistingData");
            }
        }

        protected override void DoMoveNext()
        {
            Configuration.Extended.IgnoreData = !this.UseExistingData;
            this.PrepareProtectFile();
            base.RaiseNavigatingTo(this.CreateNextStep());
        }

        private void PrepareProtectFile()
        {
            var state = this.CreateNextRestoreState();
            Context.ApplyAuthenticationOptions(state);
            Context.ApplyLogsSource(state);
        }

        private WizardStep CreateNextRestoreState()
        {
            if (!UseExistingData)
                return WizardStep.Initial;
            else
                return WizardStep.Middle;
        }

        private NormeRex.Desktop.Dialogs.IWizardStep CreateNextStep()
        {
            if (this.Context.LogsToSecondaryMethod())
                return base.StepFactory.Create<LoggingMethodStep>();
            else
                return base.StepFactory.Create<ApplyConfigurationStepViewModel>();
        }
    }
}
