/*
 * Drives the cell-selection step of a wizard: on Next it takes the selection from the base class,
 * stops if validation fails, stores the chosen cell references on a shared context resolved from
 * the dependency container, and then picks the following step. On Back it clears those references
 * so that a later pass does not start with an old selection. Settings hands the same context
 * instance to the base class, so the base class and this class read and write one shared object.
 */
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;

namespace ImportWizard
{
    /// <summary>
    ///     This view model represents a step in the new protocol wizard that selects the cells holding the measurements.
    /// </summary>
    internal class CellsSelectionStepViewModel : MeasurementsCellsStepViewModelBase
    {
        private readonly ProtocolWizardStep _context;
         
        public CellsSelectionStepViewModel(IDependencyContainer container)
            : base(container)
        {
            _context = Container.Resolve<ProtocolWizardStep>();
        }
        
        protected override string WizardTitle
        {
            get { return "New Protocol Wizard"; }
        }

        protected override ImportWizardContextBase Settings
        {
            get { return Context; }
        }

        private ProtocolWizardStep Context
        {
            get { return _context; }
        }

        protected override void OnMoveBack()
        {
            base.OnMoveBack();

            Context.CellsReferences = null;
        }

        protected override void DoMoveNext()
        {
            var selection = GetSelection();

            // When validation fails, the method returns without touching the context or
            // navigating, so the user stays on this step.
            if (!ValidateSelection(selection)) return;

            AcceptCellReferences(selection);

            RaiseNavigatingTo(GetNextStep());
        }

        private void AcceptCellReferences(CellsReferences cellsReferences)
        {
            Context.IsImportPending = true;
            Context.CellsReferences = cellsReferences;
        }

        private IWizardStep GetNextStep()
        {
            IWizardStep availableStep;

            // Order matters: the metadata step wins when IsConfigureMetaImport is set; otherwise a
            // missing width sends the user to rack dimensions before sample-type selection.
            if (IsConfigureMetaImport)
            {
                availableStep = StepFactory.Create<MetaDataStepViewModel>();
            }
            else if (!Context.HasWidth)
            {
                availableStep = StepFactory.Create<RackDimensionsViewModel>();
            }
            else
            {
                availableStep = StepFactory.Create<SampleTypeSelectionStep>(); 
            }

            return availableStep;
        }
    }
}
