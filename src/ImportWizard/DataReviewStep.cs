/*
 * Wizard step that holds the measurement and field-data containers for review before the protocol
 * is named. The constructor takes the layout and supported measurements from the shared context.
 * Depending on what the builder reports, it asks a resolved SimulatedMeasurementBuilder for
 * containers. Error flags raised by the pad view and the field view combine into HasErrors, which
 * gates the Next button. Moving next runs the end-event executor, writes both container sets back
 * to the builder and navigates to the protocol name step; moving back runs only the executor.
 */
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Common.Desktop.ApplicationHelpers;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.ProtocolWizard;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;
using NormeRex.PlugIns.ImportMethod;
using System.Runtime.CompilerServices;

namespace ImportWizard
{
    //***********************************************************

    internal class DataReviewStep : ImportWizardStepBase
    {
        private readonly InnerEventExecutor _endEventExecutor;
        private readonly BaseLayout _layout;
        private readonly SupportedMeasurements _measurements;
        private Containers<double> _containers;
        private FieldContainers _fieldContainers;
        private bool _padViewHasErrors;
        private bool _fieldViewHasErrors;

        //-----------------------------------------------------------

        public DataReviewStep(IDependencyContainer container)
            : base(container)
        {
            // A disposed container stops construction here, so the readonly fields stay null and
            // the button flags keep their base defaults.
            if (IsContainerDisposed) return;

            _endEventExecutor = new InnerEventExecutor();

            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;

            // Layout and measurements are read once here; later changes to the builder or context
            // are not seen by this step.
            _layout = Context.Builder.Layout;
            _measurements = Context.BuildSupportedMeasurements();

            if (Context.Builder.HasMeasurements)
            {
                // Containers stays null when the builder reports no measurements, which the
                // plate-count properties below tolerate.
                Containers = container.Resolve<SimulatedMeasurementBuilder>().CreateContainers();
            }

            if (Context.Builder.HasFieldDataMatrices)
            {
                // The field containers are sized from the position count of the measurement
                // containers built in the block above, so this block depends on that one running
                // first.
                FieldContainers = container
                    .Resolve<SimulatedMeasurementBuilder>()
                    .CreateFieldContainers(Containers.NumPositions);
            }
        }

        //-----------------------------------------------------------

        public InnerEventExecutor EndEventExecutor
        {
            get { return _endEventExecutor; }
        }

        //-----------------------------------------------------------

        public bool UsePlexContainers
        {
            get { return Context.Builder.UsePlexContainers; }
        }

        //-----------------------------------------------------------

        public BaseLayout Layout
        {
            get { return _layout; }
        }

        //-----------------------------------------------------------

        public SupportedMeasurements Measurements
        {
            get { return _measurements; }
        }

        //-----------------------------------------------------------

        public Containers<double> Containers
        {
            get
            {
                return _containers;
            }
            set
            {
                _containers = value;
            }
        }

        //-----------------------------------------------------------

        public FieldContainers FieldContainers
        {
            get
            {
                return _fieldContainers;
            }
            set
            {
                _fieldContainers = value;
            }
        }

        //-----------------------------------------------------------

        public bool IsFieldDataReadOnly
        {
            get
            {
                // Evaluated on every read rather than cached; it is true whenever the security
                // check refuses the EditFieldData operation.
                return !EnhancedSecurity.CanPerformOperation(Operations.EditFieldData, false, false);
            }
        }

        //-----------------------------------------------------------

        public bool HasMultiplePlates
        {
            // Null-conditional lifting makes a missing container set compare as null > 1, which is
            // false; for example, Count 2 gives true and Count 1 gives false.
            get { return Containers?.Count > 1; }
        }

        //-----------------------------------------------------------

        public bool HasMultipleFieldPlates
        {
            get { return FieldContainers?.Count > 1; }
        }

        //-----------------------------------------------------------

        public bool HasPadViewErrors
        {
            get
            {
                return _padViewHasErrors;
            }
            set
            {
                // Skipping unchanged values avoids repeated notifications and repeated
                // re-evaluation of the Next button.
                if (_padViewHasErrors == value) return;

                _padViewHasErrors = value;
                NotifyErrorsChanged("HasPadViewErrors");
            }
        }

        //-----------------------------------------------------------

        public bool HasFieldErrors
        {
            get
            {
                return _fieldViewHasErrors;
            }
            set
            {
                if (_fieldViewHasErrors == value) return;

                _fieldViewHasErrors = value;
                NotifyErrorsChanged("HasFieldErrors");
            }
        }

        //-----------------------------------------------------------

        private void NotifyErrorsChanged(string propertyName)
        {
            // HasErrors is computed rather than stored, so it must be announced explicitly
            // alongside the specific flag. UpdateCanMoveNext then re-reads CanMoveNext so the Next
            // button follows the new error state.
            RaisePropertyChanged(propertyName);
            RaisePropertyChanged("HasErrors");
            UpdateCanMoveNext();
        }

        //-----------------------------------------------------------

        public bool HasErrors
        {
            get
            {
                // Pad view and field view errors are both counted here.
                return HasPadViewErrors || HasFieldErrors;
            }
        }

        //-----------------------------------------------------------

        public string Advice
        {
            get
            {
                // Generated and any unrecognised origin share the same default advice text.
                switch (Context.DataOrigin)
                {
                    case DataOrigin.Import:
                        return "Review the imported data:";
                    case DataOrigin.Manual:
                        return "Provide your measurement data following the format illustrated by the example data.";
                    case DataOrigin.Generated:
                    default:
                        return "Review the example measurement data and make any changes that you require:";
                }
            }
        }

        //-----------------------------------------------------------

        protected override bool CanMoveNext()
        {
            // Next is blocked while either view reports an error, for example a pad view error
            // with no field errors.
            return !HasErrors;
        }

        //-----------------------------------------------------------

        protected override void DoMoveNext()
        {
            // The executor runs on both forward and backward navigation. Only forward navigation
            // also publishes the containers.
            EndEventExecutor.Execute();
            // Assigns the same container objects to the builder, including null when none were
            // created, so the builder holds whatever state the review views left them in.
            Context.Builder.Containers = Containers;
            Context.Builder.FieldContainers = FieldContainers;
            RaiseNavigatingTo(StepFactory.Create<ProtocolNameStep>());
        }

        //-----------------------------------------------------------

        protected override void OnMoveBack()
        {
            EndEventExecutor.Execute();
        }
    }
}
