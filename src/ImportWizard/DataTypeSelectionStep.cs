/*
 * Wizard step where the user picks which data types to import from the detection technologies in
 * the context settings. Moving next stores the selected measurements on the shared builder. When a
 * combination is selected it hands off to DataTypeConfigurationStep to sort the matrices.
 * Otherwise it applies the same failure, rack-dimensions or import routing that step uses. Moving
 * back clears the builder's measurements.
 */
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;

using IWizardStep = global::NormeRex.Desktop.Dialogs.IWizardStep;

namespace ImportWizard
{
    internal class DataTypeSelectionStep : ImportWizardStepBase
    {
        #region Private Fields

        private readonly DataTypeSelectionViewModel dataTypeSelection;

        #endregion

        #region Construction
        
        public DataTypeSelectionStep(IDependencyContainer container) : base(container)
        {
            // With a disposed container the step returns early, leaving the view model null and
            // neither navigation button enabled.
            if (IsContainerDisposed)
            {
                return;
            }
            dataTypeSelection = new DataTypeSelectionViewModel(
                isExcelSupportedOnly: false, 
                technologies: Context.Settings.DetectionTechnologies
                );

            IsNextButtonAvailable = true;
            IsBackButtonAvailable = true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// IsImport and IsFallback both return Context.IsFallbackImport, so the two always have the
        /// same value.
        /// </summary>
        public bool IsImport
        {
            get
            {
                return Context.IsFallbackImport;
            }
        }

        public bool IsFallback
        {
            get
            {
                return Context.IsFallbackImport;
            }
        }

        public DataTypeSelectionViewModel DataTypeSelection
        {
            get
            {
                return dataTypeSelection;
            }
        }

        #endregion

        #region Protected Methods

        protected override void DoMoveNext()
        {
            // This must be assigned before the next step is created, because
            // DataTypeConfigurationStep reads Measurements[0] in its constructor.
            Context.Builder.Measurements = DataTypeSelection.GetMeasurements();

            RaiseNavigatingTo(
                    DataTypeSelection.IsCombinationSelected
                        ? StepFactory.Create<DataTypeConfigurationStep>()
                        : GetNextStep()
                );
        }

        /// <summary>
        /// Order matters: unsupported measurements fail first, then a missing width asks for rack
        /// dimensions, else the import step is created.
        /// </summary>
        private IWizardStep GetNextStep()
        {
            if (!IsImportAllowed())
            {
                return StepFactory.CreateFailure(Context.GetUnsupportedMeasurementsError());
            }

            if (!Context.HasWidth)
            {
                return StepFactory.Create<RackDimensionsViewModel>();
            }

            return CreateImportStep();
        }

        protected override void OnMoveBack()
        {
            Context.Builder.Measurements = null;
        }
        #endregion
    }
}
