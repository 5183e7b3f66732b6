using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;
using NormeRex.PlugIns.ImportMethod;

namespace ImportWizard
{

    /// <summary>
    ///     This view model represents a step in the new protocol wizard to configure the methods import configuration or
    ///     navigation.
    /// </summary>
    internal class ParseCellsStepViewModel : ParseCellsSettingsStepViewModelBase
    {
        /// <summary>
        /// Resolved from the container so the parser settings land in the shared wizard context.
        /// </summary>
        private readonly ProtocolWizardStep _context;

        public ParseCellsStepViewModel(IDependencyContainer container)
            : base(container)
        {
            _context = Container.Resolve<ProtocolWizardStep>();
        }

        private ProtocolWizardStep Context
        {
            get { return _context; }
        }

        protected override ImportWizardContextBase Settings
        {
            get { return Context; }
        }

        /// <summary>
        /// After the parser settings, the wizard always goes on to cell selection.
        /// </summary>
        protected override IWizardStep GetNextStep()
        {
            return StepFactory.Create<CellsSelectionStepViewModel>();
        }
    }
}
