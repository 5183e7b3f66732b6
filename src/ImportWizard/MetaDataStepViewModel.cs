using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;
using NormeRex.PlugIns.ImportMethod;

namespace ImportWizard
{
    /// <summary>
    ///     Represents the configure metadata settings step in the new protocols wizard.
    /// </summary>
    internal class MetaDataStepViewModel : ImportWizardStepBase
    {
        private readonly MetaDataConfigurationViewModel _metaDataConfiguration;

        public MetaDataStepViewModel(IDependencyContainer container)
            : base(container)
        {
            // When the container is already disposed, _metaDataConfiguration stays null and
            // nothing is initialised.
            if (IsContainerDisposed) return;

            _metaDataConfiguration = new MetaDataConfigurationViewModel(SandboxBuilder, Log);

            // ImportConfig may be null, and then Init receives null for the existing metadata
            // cells.
            MetaDataConfiguration.Init(Context.SpreadsheetFile, Context.ImportConfig?.CellsMeta);

            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;
        }

        public MetaDataConfigurationViewModel MetaDataConfiguration => _metaDataConfiguration;

        /// <summary>
        ///     This method will move to the next step after retrieving the current meta settings from the view
        /// and will validate to determine if can navigate to the next step (settings are validated for errors).
        ///     If the settings aren't valid, a message box will pop up with the errors.
        /// </summary>
        protected override void DoMoveNext()
        {
            string message;
            if (!SaveMetaSettings(out message))
            {
                // The wizard stays on this step after the error is shown; the dialog result is not
                // used.
                var result = MessageBoxManager.Show(message, MainWindow.Title, System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
                return;
            }

            RaiseNavigatingTo(GetNextStep());
        }

        private IWizardStep GetNextStep()
        {
            // The dimensions step is skipped once the context already has a width.
            return !Context.HasWidth ? StepFactory.Create<RackDimensionsViewModel>() : StepFactory.Create<SampleTypeSelectionStep>();
        }

        private bool SaveMetaSettings(out string message)
        {
            // The settings are stored even when a message comes back, so the context may hold
            // settings that did not validate.
            Context.CellsMetaSettings = MetaDataConfiguration.GetCurrent(out message);

            // Any non-empty message counts as a failure.
            return string.IsNullOrEmpty(message);
        }
    }
}
