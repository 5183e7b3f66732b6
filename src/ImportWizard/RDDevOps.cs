/*
 * Provides the import wizard steps that build a new protocol. Every step shares state through
 * Context and Context.Builder. ImportStepBase copies the builder's container data into each step
 * when it activates, and clears it on request. ImportLayoutStep builds a default plate or rack
 * layout and blocks progress when a rack import lacks the rack licence feature. ProtocolNameStep
 * checks the protocol file name against the protocols folder before writing the name and
 * description to the builder. ImportResultStep turns an import result's integrity validation
 * summary into a warning step, a failure step or the handler's own step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using GalaSoft.MvvmLight.CommandWpf;

using NormeRex.PlugIns;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.Data.Assays;
using NormeRex.Data.Import;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.DataImport;
using NormeRex.Desktop.ProtocolWizard;
using NormeRex.Desktop.ProtocolWizard.Views;
using NormeRex.Desktop.ProtocolWizard.ViewModels;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Wizard.Steps;

using ImportMethod = NormeRex.PlugIns.ImportMethod;
using SysPath = System.IO.Path;

namespace ImportWizard {
    /// <summary>
    /// Measurements is computed once at construction. The container properties are null until the
    /// first Activate, reloaded from Context.Builder on every activation, and set back to null by
    /// ResetContainers.
    /// </summary>
    internal abstract class ImportStepBase : ImportWizardStepBase {
        protected ImportStepBase(IDependencyContainer container) : base(container) {
            Measurements = Context.BuildSupportedMeasurements();
        }

        public NormeRex.Data.Layout.LayoutDetails.BaseLayout? Layout { get; protected set; }
        public SupportedMeasurements Measurements { get; }

        public Containers<double> Containers { get; protected set; }
        public FieldContainers FieldContainers { get; protected set; }
        public IEnumerable<string> ContainerIDs { get; protected set; }

        public override void Activate() {
            base.Activate();
            // Reloading on every activation means a step that is revisited shows the builder's
            // current containers, not the ones it saw first.
            LoadBuilderData();
        }

        protected virtual void LoadBuilderData() {
            Containers = Context.Builder.Containers;
            FieldContainers = Context.Builder.FieldContainers;
            ContainerIDs = Context.Builder.ContainerIDs;
        }

        protected virtual void ResetContainers() {
            Containers = null;
            FieldContainers = null;
            ContainerIDs = null;
        }
    }

    internal class ImportLayoutStep : ImportStepBase {
        /// <summary>
        /// Sample type id given to every well or rack entry of the default layout, and matched by
        /// _systemControlSampleType.
        /// </summary>
        private const int SystemControlSampleTypeId = 5;
        private readonly IEnumerable<ImportMethod.MetaData> _importMethodMeta;
        private readonly bool _selectSourceTabDefault;
        private readonly string _defaultActiveExternalLocation;
        private readonly bool _isRackLicenseActive;
        private readonly bool _isRackWizard;
        private readonly RelayCommand _showUpgradeLicensePageCommand;
        public ImportLayoutStep(IDependencyContainer container) : base(container) {
            // On a disposed container the constructor returns early, so Layout, the metadata and
            // the licence flags keep their default values.
            if (IsContainerDisposed) {
                return;
            }

            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;
            // A rack layout uses Context.Width as its row count. A plate layout uses Width by
            // Height wells.
            Layout = Context.Builder.IsRack ? CreateRackLayout(Context.Width) : CreateLayout(Context.Width, Context.Height);
            _importMethodMeta = Context.MetaData;
            // The source tab is offered only when a single file is selected, and the default
            // measurements source is that file's path.
            _selectSourceTabDefault = Context.FileSelection.IsSingle;
            // If reading the path throws, the exception is swallowed and the field stays null
            // rather than empty.
            try {
                _defaultActiveExternalLocation = IsSourceTabAllowed ? Context.FileSelection.GetFirstOrSingle().Path : "";
            } catch (Exception) {
            }

            _showUpgradeLicensePageCommand = new(UpgradeLicense);
            // The licence feature is read once here, so RequiresRackFeatureToContinue does not
            // change for this instance after an upgrade through UpgradeLicenseCommand.
            _isRackLicenseActive = LicenseValidator.HasFeature(Features.RackLayouts);
            _isRackWizard = Context.Builder.IsRack;
        }

        /// <summary>
        /// Static, so every layout built by any instance shares this one SampleType beside
        /// UserLayoutExtensions.UnusedSampleType.
        /// </summary>
        static private readonly SampleType _systemControlSampleType = new() { Id = SystemControlSampleTypeId, Name = "Unknown", Colour = "LimeGreen" };

        public bool UsePlexContainers => Context.Builder.UsePlexContainers;
        /// <summary>
        /// Reads Containers, so it can only be used after Activate has loaded them and before
        /// ResetContainers clears them.
        /// </summary>
        public bool HasMultiplePlates => Containers.Count > 1;
        public IEnumerable<ImportMethod.MetaData> Meta => _importMethodMeta;
        public bool IsSourceTabAllowed => _selectSourceTabDefault;
        public string MeasurementsSource => _defaultActiveExternalLocation;

        public bool IsRackFeatureAvailable => _isRackLicenseActive;
        public bool IsRackImport => _isRackWizard;

        /// <summary>
        /// True only for a rack import without the rack feature. Non-rack imports never need it.
        /// </summary>
        public bool RequiresRackFeatureToContinue {
            get {
                // if it's a rack import then requires the rack module
                if (IsRackImport) {
                    return !IsRackFeatureAvailable;
                }

                // if its not a rack import then we don't care about the rack module
                return false;
            }
        }

        public RelayCommand UpgradeLicenseCommand => _showUpgradeLicensePageCommand;

        private void UpgradeLicense() => LicenseValidator.DisplayUpdateLicensePage();

        private NormeRex.Data.Layout.LayoutDetails.BaseLayout CreateLayout(int width, int height) {
            // One container holds width * height identical entries. For example, a 12 by 8 plate
            // gives 96 entries, all of the system control type.
            var containers = new List<NormeRex.Data.Layout.LayoutDetails.Container> {
                new(Enumerable.Repeat(new NormeRex.Data.Layout.LayoutDetails.SampleInfo(SystemControlSampleTypeId, 1, null), width * height).ToList())
            };

            return new NormeRex.Data.Layout.LayoutDetails.Layout(
                new[] { UserLayoutExtensions.UnusedSampleType, _systemControlSampleType },
                width,
                height,
                containers,
                false
            );
        }

        /// <summary>
        /// The rack layout gets a single RackSampleInfo, whatever the value of numOfRows.
        /// </summary>
        private NormeRex.Data.Layout.LayoutDetails.BaseLayout CreateRackLayout(int numOfRows) {
            return new NormeRex.Data.Layout.LayoutDetails.RackLayout
            (
                new[] { UserLayoutExtensions.UnusedSampleType, _systemControlSampleType },
                numOfRows,
                new List<NormeRex.Data.Layout.LayoutDetails.RackSampleInfo>
                {
                    new(SystemControlSampleTypeId, 1, true)
                }
            );
        }

        /// <summary>
        /// Next is blocked exactly when a rack import lacks the rack licence feature.
        /// </summary>
        protected override bool CanMoveNext() {
            if(RequiresRackFeatureToContinue) {
                return false;
            }
            return true;
        }

        protected override void DoMoveNext() => RaiseNavigatingTo(StepFactory.Create<SampleTypeSelectionStep>());

        /// <summary>
        /// Going back clears the container data. The next Activate reloads it from the builder.
        /// </summary>
        protected override void OnMoveBack() => ResetContainers();
    }

    internal class ProtocolNameStep : ImportWizardStepBase {
        /// <summary>
        /// The limit is checked against the full generated protocol path, not only the typed name.
        /// </summary>
        private const int MaxProtocolNameLength = 260;
        private string _name;
        private string _description;
        private string _validationMessage;
        private readonly bool _disableProtocolNameEdit;
        private readonly TemplatedDestinationViewModel _protocolNameWithTemplateVM;

        public ProtocolNameStep(IDependencyContainer container) : base(container) {
            if (IsContainerDisposed) {
                return;
            }

            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;

            _protocolNameWithTemplateVM = container.Resolve<TemplatedDestinationViewModel>();
            Destination.InitForPackageName();

            // A name requested through the context is fixed and makes the name read-only.
            // Otherwise an import takes the first selected file's name without extension, and any
            // other data origin gets a generated custom name.
            if (string.IsNullOrEmpty(Context.RequestedProtocolName)) {
                var name = Context.DataOrigin == DataOrigin.Import
                    ? SysPath.GetFileNameWithoutExtension(Context.FileSelection.GetFirstOrSingle().Path)
                    : CustomProtocolNames.GetCustomProtocolName(Context);
                _name = name;
            } else {
                _disableProtocolNameEdit = true;
                _name = Context.RequestedProtocolName;
            }

            // ValidationMessage is still null here, so this always runs. _name becomes the file
            // name of the unique path the context generates, or null when the name is blank.
            if (!HasValidationMessage) {
                _name = UpdateValidationState();
            }
            Context.Builder.Name = _name;
            _description = "";
        }

        public string StepCaption => _disableProtocolNameEdit ? "Optionally provide a description for the new protocol." : "Name your protocol and optionally provide a description.";

        public string Name {
            get => _name;
            // Unlike the constructor, the setter keeps the typed text. The unique name returned by
            // UpdateValidationState is discarded and only the message is updated.
            set {
                if (_name == value) {
                    return;
                }

                _name = value;
                Context.Builder.Name = _name;
                RaisePropertyChanged(nameof(Name));

                UpdateValidationState();
            }
        }

        public string Description {
            get => _description;
            set {
                if (_description == value) {
                    return;
                }

                _description = value;
                RaisePropertyChanged(nameof(Description));
            }
        }

        public string ValidationMessage {
            get => _validationMessage;
            // Raising HasValidationMessage and calling UpdateCanMoveNext keeps the Next button in
            // step with each change to the message.
            private set {
                if (_validationMessage == value) {
                    return;
                }

                _validationMessage = value;
                RaisePropertyChanged(nameof(ValidationMessage));
                RaisePropertyChanged(nameof(HasValidationMessage));
                UpdateCanMoveNext();
            }
        }

        public bool DisableProtocolNameEdit => _disableProtocolNameEdit;

        public bool HasValidationMessage => !string.IsNullOrEmpty(ValidationMessage);

        public TemplatedDestinationViewModel Destination => _protocolNameWithTemplateVM;

        /// <summary>
        /// Going back blanks the builder's name and description. DoMoveNext writes them again when
        /// the step is completed.
        /// </summary>
        protected override void OnMoveBack() {
            Context.Builder.Name = "";
            Context.Builder.Description = "";
        }

        /// <summary>
        /// The message is cleared first, so a problem reported earlier disappears once the name is
        /// corrected. A blank name returns null before any path is generated.
        /// </summary>
        private string UpdateValidationState() {
            ValidationMessage = String.Empty;

            if (String.IsNullOrWhiteSpace(this.Name)) {
                ValidationMessage = "The protocol file name is empty. Please enter a name.";
                return null;
            }

            string protocolsFolderPath = AssayData.ProtocolsFolderPath;
            string protocolFilePath;
            // The third argument is true when the context requested a name and null otherwise.
            // Both calls use the protocols folder and the current _name.
            if (!String.IsNullOrEmpty(Context.RequestedProtocolName)) {
                protocolFilePath = Context.GenerateUniqueProtocolPath(protocolsFolderPath, _name, true);
            } else {
                protocolFilePath = Context.GenerateUniqueProtocolPath(protocolsFolderPath, _name, null);
            }

            // A path that is too long sets the message but still returns its file name. For
            // example, a 261-character path blocks Next.
            if (protocolFilePath.Length > MaxProtocolNameLength) {
                ValidationMessage = "The protocol file name is too long. Please select a shorter name and try again.";
            }

            return SysPath.GetFileNameWithoutExtension(protocolFilePath);
        }

        protected override bool CanMoveNext() {
            if (HasValidationMessage) {
                return false;
            }

            return true;
        }

        protected override void DoMoveNext() {
            // Only here is the name trimmed. While the user edits, the builder holds the untrimmed
            // text.
            Context.Builder.Name = Name.Trim();
            Context.Builder.Description = Description;
            RaiseNavigatingTo(Container.Resolve<ProtocolSummaryStep>());
        }

        public void SetResultsNaming(FilePath filePath) {
            Context.ResultsNaming = filePath;
        }

        /// <summary>
        /// The dialog binds to this step, so SetResultsNaming can store its choice in
        /// Context.ResultsNaming. It runs modally over the owner window.
        /// </summary>
        public void ShowResultsNaming(Window owner) {
            var resultsNamingWindow = Container.Resolve<ResultsNamingWindow>();
            resultsNamingWindow.DataContext = this;
            resultsNamingWindow.Owner = owner;
            resultsNamingWindow.ShowDialog();
        }
    }

    internal class ImportResultStep : ImportWizardStepBase {
        protected ImportResultStep(IDependencyContainer container) : base(container) { }

        private IntegrityValidationErrorMessages IVErrorMessages =>
        Container.Resolve<IntegrityValidationErrorMessages>();

        /// <summary>
        /// A missing validation result or summary falls to the default branch and calls the handler
        /// directly. A warning becomes a warning step only while enhanced security is off; with it
        /// on, a warning also goes straight to the handler. An error becomes a failure step and the
        /// handler is never called.
        /// </summary>
        protected IWizardStep CreateNextStep(IImportResult importResult, ImportResultWizardHandler resultHandler)
        {
            var summary = importResult.IntegrityValidationResult?.GetIVSummary(ShouldValidateAllIV());

            switch (summary?.Type)
            {
                case IntegrityValidationSummaryType.Warning
                    when !EnhancedSecurity.IsEnabled:
                    return StepFactory.CreateWarning(IVErrorMessages.GetMessage((string)summary.ErrorMessage), () => resultHandler(importResult));
                case IntegrityValidationSummaryType.Error:
                    return GetResultHandlerStep(summary);
                default:
                    return resultHandler(importResult);
            }
        }

        IFailureStep? GetResultHandlerStep(IIntegrityValidationSummary summary)
        {
            // The failure step shows only the summary's message, with the fix prompt and online
            // button hidden.
            var errorStep = StepFactory.CreateFailure(
                new ErrorDetails(summary.ErrorMessage)
                {
                    HideFixPrompt = true,
                    HideOnlineButton = true
                });

            return errorStep;
        }

        /// <summary>
        /// Full integrity validation applies only under enhanced security, and then only when the
        /// current user may perform ValidateInternalImportIntegrity.
        /// </summary>
        private bool ShouldValidateAllIV()
        {
            if (EnhancedSecurity.IsEnabled)
            {
                return EnhancedSecurity.CanPerformOperation(Operations.ValidateInternalImportIntegrity, false, false);
            }

            return false;
        }
    }
}

namespace NormeRex.Desktop.ProtocolWizard.ViewModels {
    using NormeRex.Desktop.Dialogs;

    /// <summary>
    /// Sets only the wizard title. All other behaviour comes from WizardViewModel.
    /// </summary>
    public class ProtocolWizardViewModel : WizardViewModel {
        public ProtocolWizardViewModel() {
            Title = "New Protocol Wizard";
        }
    }
}
