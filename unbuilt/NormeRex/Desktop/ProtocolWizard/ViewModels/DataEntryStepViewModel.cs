using System.Linq.Expressions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Common.Desktop.ApplicationHelpers;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.ProtocolWizard.Helpers;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Shared;
using NormeRex.Data;

namespace NormeRex.Desktop.ProtocolWizard.ViewModels
{
    /// <summary>
    /// Class encapsulating view for entering manually an Assay shape and values for the Protocol Wizard.
    /// </summary>
    public class DataEntryStepViewModel : ProtocolWizardStepViewModelBase
    {
        #region Private fields

        private readonly InnerEventExecutor endEventExecutor;
        private readonly BaseLayout layout;
        private readonly SupportedMeasurements innerMeasurements;
        private Containers<double> containers;
        private FieldContainers fieldContainers;
        private bool hasErrors;
        /// <summary>
        /// The edit permission is read once, when the step is built, so a change in the user's
        /// rights only shows on a new instance of the step.
        /// </summary>
        private bool isFieldDataReadonly = !EnhancedSecurity.CanPerformOperation(Security.Operations.EditFieldData);

        #endregion

        #region Public properties
        /// <summary>
        /// Gets an object executing a collection of events at the end of this step operations.
        /// </summary>
        public InnerEventExecutor EndEventExecutor
        {
            get { return endEventExecutor; }
        }

        public bool UsePlexContainers { get { return _context.Builder.UsePlexContainers; } }

        /// <summary>
        /// Gets a dynamic layout.
        /// </summary>
        public BaseLayout Layout
        {
            get { return layout; }
        }

        /// <summary>
        /// Gets a collection of measurements.
        /// </summary>
        public SupportedMeasurements Measurements
        {
            get { return innerMeasurements; }
        }

        /// <summary>
        /// Gets or sets the experiment containers.
        /// </summary>
        public Containers<double> Containers
        {
            get { return containers; }
            set { containers = value; }
        }

        /// <summary>
        /// Gets or sets the field data for the experiment containers.
        /// </summary>
        public FieldContainers FieldContainers
        {
            get { return fieldContainers; }
            set { fieldContainers = value; }
        }

        /// <summary>
        /// Gets a value inidicating if field data can be edited.
        /// </summary>
        public bool IsFieldDataReadOnly
        {
            get { return isFieldDataReadonly; }
            set { isFieldDataReadonly = value; }
        }

        public bool HasMultiplePlates
        {
            // A null collection compares as false here, so a step without numerical data never
            // reports multiple plates.
            get { return (Containers?.Count > 1); }
        }

        public bool HasMultipleFieldPlates
        {
            // As above, a null field collection counts as a single plate set rather than throwing.
            get { return (FieldContainers?.Count > 1); }
        }

        /// <summary>
        /// Value indicating if the measurements required to continue assay wizard process have been introduced.
        /// </summary>
        public bool HasErrors
        {
            get { return hasErrors; }
            set
            {
                // Returning early keeps the Next button from being re-queried when the value has
                // not changed.
                if (hasErrors == value)
                    return;

                hasErrors = value;
                RaisePropertyChanged(() => HasErrors);
                // Next is enabled only while HasErrors is false, so its state must be re-evaluated
                // every time this flag flips.
                NextCommand.RaiseCanExecuteChanged();
            }
        }

        public string Advice
        {
            get
            {
                // Any origin other than Imported or Manual, including Sample, gets the
                // example-data wording.
                switch (_context.DataOrigin)
                {
                    case DataOrigin.Imported:
                        return "Review the imported data:";
                    case DataOrigin.Manual:
                        return "Provide your measurement data following the format illustrated by the example data.";
                    default:
                        return "Review the example measurement data and make any changes that you require:";
                }
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of <see cref="DataEntryStepViewModel"/> class.
        /// </summary>
        /// <param name="context">
        /// The wizard context.
        /// </param>
        public DataEntryStepViewModel(ProtocolWizardContext context)
            : base(context)
        {
            // Create inner event executor.
            endEventExecutor = new InnerEventExecutor();

            // Setup Back and Next buttons
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;

            // Setup commands
            NextCommand = new RelayCommand(NextCommandExecute, () => !HasErrors);

            // Get layout
            layout = context.Builder.Layout;

            // Generate initial supported measurements.
            innerMeasurements = context.GenerateSupportedMeasurements();

            // Field data and numerical data are set up independently; an assay may have either,
            // both or neither, and the matching property stays null when its matrix is absent.
            if (context.Builder.HasFieldDataAssayMatrix)
            {
                // Generate empty default field containers.
                var randomData = new RandomMeasurementsGenerator(context);
                FieldContainers = randomData.GenerateEmptyFieldData();
            }
            if (context.Builder.HasNumericalAssayMatrix)
            {
                // Generate random default containers.
                var randomData = new RandomMeasurementsGenerator(context);
                // Numerical containers start filled with generated values so the user has example
                // data to edit, unlike field containers, which start empty.
                Containers = randomData.GenerateRandomData();
            }
        }
        #endregion

        #region Internal methods

        private void NextCommandExecute()
        {
            // The end events run before the containers are read, so any pending edits they apply
            // are included in what goes into the builder.
            EndEventExecutor.Execute();

            // Put user data into builder.
            _context.Builder.Containers = Containers;
            // Both collections are copied over even when null, which clears any containers left in
            // the builder from an earlier pass.
            _context.Builder.FieldContainers = FieldContainers;

            // Navigate.
            RaiseNavigatingTo(new ProtocolNameStepViewModel(_context));
        }

        protected override void BackCommandExecute()
        {
            // The end events also run on Back so that leaving the step in either direction applies
            // the same closing work.
            EndEventExecutor.Execute();
            base.BackCommandExecute();
        }

        #endregion
    }
}
