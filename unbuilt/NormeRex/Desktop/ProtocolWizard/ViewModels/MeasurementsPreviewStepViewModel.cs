/*
 * Shows the imported measurements on the wizard's preview step. The constructor reads the
 * builder's containers, field containers, container IDs and rack flag, plus the context's
 * supported measurements and metadata, once; the read-only properties then expose those values for
 * binding. A placeholder layout with a single sample type over the whole plate or rack is built
 * for the preview. The source tab only applies when one raw file was selected. Moving forward
 * opens the protocol creation progress step, but this is blocked when a rack import lacks the rack
 * licence feature, and the upgrade command is offered instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalaSoft.MvvmLight.Command;

using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Data.Pmc;
using static NormeRex.Data.Layout.LayoutDetails;

using NormeRex.Desktop.Dialogs;
using NormeRex.Desktop.Shared;
using NormeRex.ImportMethods;

namespace NormeRex.Desktop.ProtocolWizard.ViewModels
{
    public class MeasurementsPreviewStepViewModel : ProtocolWizardStepViewModelBase
    {
        private readonly Containers<double>             _measurementContainers;
        private readonly FieldContainers                _fieldContainers;
        private readonly SupportedMeasurements          _supportedMeasurements;
        private readonly BaseLayout                     _previewLayout;
        private readonly IEnumerable<MetaData>          _metaData;
        private readonly bool                           _isAbleToExtractMeasurements;
        private readonly string                         _measurementsSource;
        private readonly IEnumerable<string>            _containerIDs;
        private readonly bool                           _isRackImportFeatureAvailable;
        private readonly bool                           _isRackImport;

        private readonly RelayCommand                   _upgradeCommand;

        /// <summary>
        /// Preview-only sample type used by both layouts; its Id of 5 matches the sample id that
        /// CreatePlateLayout and CreateRackLayout pass, so every preview position refers to this
        /// entry.
        /// </summary>
        private static readonly SampleType UnknownSampleType = new SampleType() { Id = 5, Name = "Unknown", Colour = "LimeGreen" };

        public MeasurementsPreviewStepViewModel(ProtocolWizardContext context) : base(context)
        {
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;

            this._measurementContainers = _context.Builder.Containers;
            this._fieldContainers       = _context.Builder.FieldContainers;
            this._supportedMeasurements = context.GenerateSupportedMeasurements();
            this._containerIDs          = _context.Builder.ContainerIDs;

            // Rack layouts are sized by width only, while plate layouts use both width and height
            // from the context.
            this._previewLayout = (_context.Builder.IsRack)
                ? CreateRackLayout(_context.Width)
                : CreatePlateLayout(_context.Width, _context.Height);

            this._metaData              = _context.GenerateMetaData();
            // A multiple-file selection has no single source path to show, so the source tab is
            // turned off.
            this._isAbleToExtractMeasurements = !_context.RawFilesSelection.IsMultipleFileSelection;

            // IsSourceTabAllowed reads _isAbleToExtractMeasurements, so it must be assigned first.
            // If reading SingleFilePath throws, the exception is swallowed and _measurementsSource
            // stays null rather than "".
            try {
                this._measurementsSource        = (IsSourceTabAllowed) ? _context.RawFilesSelection.SingleFilePath : "";
            }
            catch (Exception) {
                // ignore
            }

            // The can-execute predicate is evaluated only when the command is queried, which is
            // after the constructor has set the rack fields below.
            this.NextCommand = new RelayCommand(ExecuteForwardCommand, () => !RequiresRackFeatureToContinue);
            this._upgradeCommand = LicenseManagementViewModel.Instance.UpgradeLicenseCommand;

            this._isRackImportFeatureAvailable  = MADLicense.Instance.CurrentLicenseHasFeature(Feature.RackImport);
            this._isRackImport                  = _context.Builder.IsRack;
        }

        private BaseLayout CreatePlateLayout(int width, int height)
        {
            // One container holding width * height entries, all referencing the same SampleInfo
            // instance; a 12 x 8 plate gives 96 entries.
            var containers = new List<Container>() { new Container(Enumerable.Repeat(new SampleInfo(5/*Unknown*/, 1, null), width * height).ToList()) };
            return new Layout(new[] { UserLayoutExtensions.UnusedSampleType, UnknownSampleType }, width, height, containers, false);
        }

        private BaseLayout CreateRackLayout(int width)
        {
            // A single rack sample entry with the fill flag set stands for the whole rack in the
            // preview.
            var samples = new List<RackSampleInfo>() { new RackSampleInfo(5/*Unknown*/, 1/*Left*/, true/*fill*/) };
            return new RackLayout(new[] { UserLayoutExtensions.UnusedSampleType, UnknownSampleType }, width, samples);
        }

        private void ExecuteForwardCommand()
        {
            RaiseNavigatingTo(new ProtocolCreationProgressStepViewModel(_context, false));
        }

        #region viewmodel properties

        public bool                     UsePlexContainers           { get { return _context.Builder.UsePlexContainers; } }
        public Containers<double>       Containers                  { get { return _measurementContainers; } }
        public FieldContainers          FieldContainers             { get { return _fieldContainers; } }
        public SupportedMeasurements    Measurements                { get { return _supportedMeasurements; } }
        /// <summary>
        /// Each container is one plate, so two or more containers count as multiple plates.
        /// </summary>
        public bool                     HasMultiplePlates           { get { return Containers.Count > 1; } }
        public BaseLayout               Layout                      { get { return _previewLayout; } }
        public IEnumerable<MetaData>    Meta                        { get { return _metaData; } }
        public bool                     IsSourceTabAllowed          { get { return _isAbleToExtractMeasurements; } }
        public string                   MeasurementsSource          { get { return _measurementsSource; } }
        public IEnumerable<string>      ContainerIDs                { get { return _containerIDs; } }

        public bool                     IsRackFeatureAvailable      { get { return _isRackImportFeatureAvailable; } }
        public bool                     IsRackImport                { get { return _isRackImport; } }
        /// <summary>
        /// Only a rack import without the RackImport feature blocks Next. For example, a rack
        /// import with the feature gives false, a rack import without it gives true, and a plate
        /// import always gives false.
        /// </summary>
        public bool                     RequiresRackFeatureToContinue { get { return (IsRackImport) ? !IsRackFeatureAvailable : false; } }

        public RelayCommand             UpgradeLicenseCommand       { get { return _upgradeCommand; } }
        #endregion
    }
}
