/*
 * Lets the user pick where the new protocol's measurement data comes from, then routes the wizard
 * to match. Three choice flags (import, direct input, no data) clear the other two when one is set
 * true, and import starts selected. The constructor reads the license to decide whether multiplex
 * protocols are allowed, and the Next command stays disabled while a multiplex assay is requested
 * without that feature. On Next, the choice is written into the shared context and the wizard
 * moves to file selection for imports, or to the data type step otherwise.
 */
using System.Linq.Expressions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Shared;

namespace NormeRex.Desktop.ProtocolWizard.ViewModels
{
    /// <summary>
    /// Class encapsulating the "Data original selector" view for the Protocol Wizard.
    /// </summary>
    public class DataOriginStepViewModel : ProtocolWizardStepViewModelBase
    {
        private bool measurementsImport = true;
        private bool directInput;
        private bool noData;
        private readonly bool isImportFeatureAvailable;
        private readonly bool isProFeatureAvailable;

        /// <summary>
        /// The UpgradeLicense command.
        /// </summary>
        private readonly RelayCommand upgradeLicenseCommand;

        /// <summary>
        /// Initializes a new instance of <see cref="DataOriginStepViewModel"/> class.
        /// </summary>
        /// <param name="context">
        /// The wizard context.
        /// </param>
        public DataOriginStepViewModel(ProtocolWizardContext context)
            : base(context)
        {
            IsBackButtonAvailable = false;
            IsFinishButtonAvailable = false;
            IsNextButtonAvailable = true;

            isProFeatureAvailable = MADLicense.Instance.CurrentLicenseHasFeature(MADLicenseFeatures.PROAssayFeatures);
            // True when the license lacks PROAssayFeatures, whatever ImportData says; with
            // PROAssayFeatures present, it follows the ImportData feature.
            isImportFeatureAvailable = !isProFeatureAvailable || MADLicense.Instance.CurrentLicenseHasFeature(MADLicenseFeatures.ImportData);

            // With IsMultiplexAssay false, Next is always enabled; with it true, Next is enabled
            // only if IsMultiplexFeatureAvailable.
            NextCommand = new RelayCommand(NextCommandExecute, () => IsMultiplexAssay ? IsMultiplexFeatureAvailable: true);
            upgradeLicenseCommand = LicenseManagementViewModel.Instance.UpgradeLicenseCommand;
        }

        #region Public properties
        public bool MeasurementsImport
        {
            get { return measurementsImport; }
            set
            {
                if (measurementsImport == value)
                    return;

                measurementsImport = value;

                RaisePropertyChanged(() => MeasurementsImport);

                // Only a true value clears the other flags, so all three can end up false. The
                // sibling setters do not loop back, because setting them to false stops before
                // this branch.
                if (value)
                {
                    NoData = false;
                    DirectInput = false;
                }
            }
        }

        public bool DirectInput
        {
            get { return directInput; }
            set
            {
                if (directInput == value)
                    return;

                directInput = value;

                RaisePropertyChanged(() => DirectInput);

                if (value)
                {
                    MeasurementsImport = false;
                    NoData = false;
                }
            }
        }

        public bool NoData
        {
            get { return noData; }
            set
            {
                if (noData == value)
                    return;

                noData = value;

                RaisePropertyChanged(() => NoData);

                if (value)
                {
                    MeasurementsImport = false;
                    DirectInput = false;
                }
            }
        }

        public bool IsMultiplexAssay
        {
            // Backed by LocalSettingsProvider rather than a field, so the getter reports whatever
            // that provider currently holds.
            get { return LocalSettingsProvider.ShouldCreateMultiplexProtocol; }
            set
            {
                LocalSettingsProvider.ShouldCreateMultiplexProtocol = value;
                RaisePropertyChanged(() => IsMultiplexAssay);
                // The Next command's guard reads this value, so it must be re-evaluated after each
                // change.
                this.NextCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsMultiplexFeatureAvailable
        {
            get { return this.isImportFeatureAvailable; }
        }

        public bool IsProFeatureAvailable
        {
            get { return this.isProFeatureAvailable; }
        }

        /// <summary>
        /// Gets the UpgradeLicense command.
        /// </summary>
        public RelayCommand UpgradeLicenseCommand
        {
            get { return this.upgradeLicenseCommand; }
        }

        #endregion

        #region private methods
        private void NextCommandExecute()
        {
            // Multiplex containers are used only when the feature is licensed; otherwise the flag
            // is false even if IsMultiplexAssay is set.
            _context.Builder.UsePlexContainers = IsMultiplexFeatureAvailable ? IsMultiplexAssay : false;
            // Import takes priority, then direct input as Manual; any other state, including all
            // flags false, becomes Sample.
            _context.DataOrigin = MeasurementsImport ? DataOrigin.Imported : directInput ? DataOrigin.Manual : DataOrigin.Sample;

            // Only the import choice goes through file selection; Manual and Sample both go
            // straight to the data type step.
            if (MeasurementsImport)
                RaiseNavigatingTo(new DataFilesStepViewModel(_context));
            else
                RaiseNavigatingTo(new DataTypeStepViewModel(_context));
        }
        #endregion
    }
}
