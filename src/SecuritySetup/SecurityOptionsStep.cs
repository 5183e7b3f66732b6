/*
 * Decides whether security is turned on, after loading the current configuration into the shared
 * context. The constructor exports the configuration to a disposable sandbox, reads it into
 * Context.Current and applies it as the configuration source. On Next the switch is saved, and the
 * following step depends on it and on whether a protected folder exists.
 */
namespace SecuritySetup
{
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.IO;
    using NormeRex.Security.Files;

    internal class SecurityOptionsStep : ConfigurationStepViewModelBase
    {
        private readonly ConfigurationExporter _configurationExporter;
        private bool _enableSecurity;

        public SecurityOptionsStep(IDependencyContainer container)
            : base(container)
        {
            _configurationExporter = container.Resolve<ConfigurationExporter>();
            EnableSecurity = true;
            IsNextButtonAvailable = true;

            ExportConfiguration();
        }

        private ConfigurationExporter ConfigurationExporter =>
            _configurationExporter;

        public bool EnableSecurity
        {
            get
            {
                return this._enableSecurity;
            }
            set
            {
                base.Set(ref this._enableSecurity, value, nameof(this.EnableSecurity));
            }
        }

        private void ExportConfiguration()
        {
            using (var sandbox = ConfigurationExporter.Export())
            {
                // Both calls run inside the using block, so the sandbox is still open while it is
                // read and is disposed right after.
                Context.Current = ConfigurationReader.Read(sandbox);
                Context.ApplyConfigurationSource(WizardStep.Middle);
            }
        }

        protected override void DoMoveNext()
        {
            Configuration.Enable = EnableSecurity;

            RaiseNavigatingTo(CreateNextStep());
        }

        private NormeRex.Desktop.Dialogs.IWizardStep CreateNextStep()
        {
            if (EnableSecurity)
            {
                return StepFactory.Create<RestoreBackupStep>();
            }

            // Reached only with security disabled.
            if (ProtectedFolder.Exists())
            {
                return StepFactory.Create<ExistingDataStep2>();
            }

            return StepFactory.Create<ApplyConfigurationStepViewModel>();
        }
    }
}
