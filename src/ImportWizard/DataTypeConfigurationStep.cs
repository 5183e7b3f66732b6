/*
 * Wizard step that lets the user split the import builder's measurement matrices into numeric
 * measurements and field data. The constructor builds its view model from the first measurement's
 * technology and hooks UpdateCanMoveNext to the view model's CollectionChanged. Next is allowed
 * only while at least one matrix is numeric. Moving next overwrites the builder's measurements and
 * field matrices, saves detection-technology settings, then routes onward. Moving back clears both
 * builder arrays.
 */
using System.Linq;
using NormeRex.Data;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;

using IWizardStep = global::NormeRex.Desktop.Dialogs.IWizardStep;

namespace ImportWizard
{
    internal class DataTypeConfigurationStep : ImportWizardStepBase
    {
        #region Private Fields

        private readonly DataTypeConfigurationViewModel dataTypeConfiguration;

        #endregion

        #region Public Properties

        public DataTypeConfigurationViewModel DataTypeConfiguration
        {
            get
            {
                return dataTypeConfiguration;
            }
        }

        #endregion

        #region Constructor

        public DataTypeConfigurationStep(IDependencyContainer container) : base(container)
        {
            // With a disposed container the constructor stops here, so the view model stays null
            // and no handler is attached.
            if (IsContainerDisposed)
            {
                return;
            }

            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;

            // Index 0 means the builder must already hold at least one measurement, which the
            // previous step assigns; an empty collection would throw here.
            dataTypeConfiguration = new DataTypeConfigurationViewModel(
                container, Context.Builder.Measurements[0].Technology);
            DataTypeConfiguration.CollectionChanged += UpdateCanMoveNext;
        }

        #endregion

        #region Navigation
        
        protected override bool CanMoveNext()
        {
            return DataTypeConfiguration.Matrices.Any(m => m.Matrix.IsNumeric());
        }

        protected override void DoMoveNext()
        {
            // Measurements is replaced by only the numeric matrices, so the field-data matrices
            // live solely in FieldDataMatrices from here on.
            Context.Builder.Measurements = DataTypeConfiguration.GetNumericMatrices().ToArray();
            Context.Builder.FieldDataMatrices = DataTypeConfiguration.GetFieldMatrices().ToArray();

            DataTypeConfiguration.SaveNewDetectionTechnologySettings();

            RaiseNavigatingTo(GetNextStep());
        }

        /// <summary>
        /// Checks run in order: unsupported measurements go to a failure step, a missing width goes
        /// to rack dimensions, and only then to the import step.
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
            Context.Builder.FieldDataMatrices = null;          
        }
        #endregion
    }
}
