/*
 * First import-wizard step, where the user picks one of three mutually exclusive data sources and
 * whether to build a multiplex assay. License checks in the constructor fix which features are
 * offered, and a relay command opens the license update page. Setting any source flag to true
 * clears the other two. The multiplex choice lives in ExplorerSettings and re-evaluates
 * CanMoveNext. Moving next turns the choices into the context's DataOrigin and plex-container
 * flag, then goes to file selection for an import or to data-type selection otherwise.
 */
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.ProtocolWizard;
using NormeRex.Desktop.ProtocolWizard.ViewModels;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Licensing;
using System.Runtime.CompilerServices;


namespace ImportWizard
{
    //-----------------------------------------------------------

    internal class DataSourceStep : ImportWizardStepBase
    {
        /// <summary>
        /// Import is the initial choice; the other two source flags start false.
        /// </summary>
        private bool _measurementsImport = true;
        private bool _directInput;
        private bool _noData;
        private readonly bool _multiplexLicenseRestriction;
        private readonly bool _isProFeatureAvailable;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand _upgradeCommand;

        //-----------------------------------------------------------

        public DataSourceStep(IDependencyContainer container)
            : base(container)
        {
            if (IsContainerDisposed) return;

            IsBackButtonAvailable = false;
            IsFinishButtonAvailable = false;
            IsNextButtonAvailable = true;

            _isProFeatureAvailable = LicenseValidator.HasFeature(Features.Pro);
            // True when Pro is missing or when Multiplex is licensed. For example, without Pro
            // this is true whatever the Multiplex feature says, while Pro without Multiplex gives
            // false.
            _multiplexLicenseRestriction = !IsProFeatureAvailable
                                           || LicenseValidator.HasFeature(Features.Multiplex);
            _upgradeCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(DisplayLicensePage);
        }

        //-----------------------------------------------------------

        public bool MeasurementsImport
        {
            get { return _measurementsImport; }
            set
            {
                if (_measurementsImport == value) return;

                _measurementsImport = value;

                RaisePropertyChanged(() => MeasurementsImport);

                // Clearing a flag leaves the others alone, so all three can end up false. Setting
                // one true clears the other two; those setters receive false and stop at their own
                // guard, so the cascade goes only one level deep.
                if (value == false) return;

                NoData = false;
                DirectInput = false;
            }
        }

        //.........................

        public bool DirectInput
        {
            get { return _directInput; }
            set
            {
                if (_directInput == value) return;

                _directInput = value;

                RaisePropertyChanged(() => DirectInput);

                if (value == false) return;

                MeasurementsImport = false;
                NoData = false;
            }
        }

        //.........................

        public bool NoData
        {
            get { return _noData; }
            set
            {
                if (_noData == value) return;

                _noData = value;

                RaisePropertyChanged(() => NoData);

                if (value == false) return;

                MeasurementsImport = false;
                DirectInput = false;
            }
        }

        //.........................

        public bool IsMultiplexAssay
        {
            get { return ExplorerSettings.ShouldCreateMultiplexProtocol; }
            set
            {
                // There is no equality guard, so every assignment writes the setting, raises a
                // notification and re-evaluates Next. Because the value is kept in
                // ExplorerSettings, it can already be true before the user touches it.
                ExplorerSettings.ShouldCreateMultiplexProtocol = value;
                RaisePropertyChanged(nameof(IsMultiplexAssay));
                UpdateCanMoveNext();
            }
        }

        //-----------------------------------------------------------

        public bool IsMultiplexFeatureAvailable
        {
            get { return _multiplexLicenseRestriction; }
        }

        //-----------------------------------------------------------

        public bool IsProFeatureAvailable
        {
            get { return _isProFeatureAvailable; }
        }

        //-----------------------------------------------------------

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand UpgradeLicenseCommand
        {
            get { return _upgradeCommand; }
        }

        //-----------------------------------------------------------

        private void DisplayLicensePage()
        {
            LicenseValidator.DisplayUpdateLicensePage();
        }

        //-----------------------------------------------------------

        protected override bool CanMoveNext()
        {
            // Next is refused only when multiplex is requested but not available. For example,
            // IsMultiplexAssay true with availability false blocks it; any other combination
            // allows it.
            var selectionIsInvalid = IsMultiplexAssay && !IsMultiplexFeatureAvailable;
            return !selectionIsInvalid;
        }

        //-----------------------------------------------------------

        protected override void DoMoveNext()
        {
            // Plex containers are used only when multiplex is both chosen and available.
            Context.Builder.UsePlexContainers = IsMultiplexFeatureAvailable && IsMultiplexAssay;

            // The flags are checked in priority order. The all-false state, reachable by clearing
            // a flag, maps to Generated.
            Context.DataOrigin = MeasurementsImport ? DataOrigin.Import :
                                            DirectInput ? DataOrigin.Manual :
                                            /* else */    DataOrigin.Generated;

            RaiseNavigatingTo(CreateNextStep());
        }

        //-----------------------------------------------------------

        private IWizardStep CreateNextStep()
        {
            // Manual and generated origins both lead to DataTypeSelectionStep; only an import goes
            // to file selection.
            return MeasurementsImport ? Container.Resolve<FileSelectionStep>() : Container.Resolve<DataTypeSelectionStep>();
        }
    }
}
