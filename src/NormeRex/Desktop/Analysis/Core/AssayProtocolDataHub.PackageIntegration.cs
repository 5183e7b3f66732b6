/*
 * Turns run-details data into protocol state and exposes the hub's services and settings.
 * LoadLayout checks the run's layout against the assay config and yields the blank layout type
 * that LoadMeasurements and LoadFieldMeasurements take. Those two loaders rename the shared
 * measurement matrices from the run data and then parse the data into containers.
 * BuildInitialProtocolConfiguration builds transform parameter values, run details and tweak
 * sources, and stores each value in headerDataById, which ProcessTransformParameters reads back by
 * header Id. Most service properties resolve from the dependency container on every access; the
 * rest return fields set elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ImportWizard;
using NormeRex.Data;
using NormeRex.Data.Assays;
using NormeRex.Data.HeatmapSettings;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Saam;
using NormeRex.PlugIns.Signatures;
using NormeRex.Scripting.Events;
using NormeRex.Types;

namespace NormeRex.Desktop.Analysis.Core
{
    public sealed partial class AssayProtocolDataHub
    {
        public void InitResultsPackage()
        {
            // Hands the current RunDetails to the package so it can set up its results part for
            // this protocol.
            Package.InitResultsPackageForProtocol(RunDetails);
        }

        private List<ITransformParameterHeader> GetTransformParameterHeaders()
        {
            // Walks Sections in order and flattens the parameters of every section that implements
            // ITransformParameterSection; a new list is built on each call.
            return Sections
                .OfType<ITransformParameterSection>()
                .SelectMany(section => section.GetParameters())
                .ToList();
        }

        /// <summary>
        /// Validates the declared container count against the rack and multiple-container settings,
        /// renames the protocol's matrices from the run data, parses the data bundle, and then
        /// checks that the parsed count matches the declared one.
        /// </summary>
        private void LoadMeasurements(AssayRunDetailsAssayUserData assayUserData, BaseLayout blankLayoutDetails, out Containers<double> containers)
        {
            var rawData = assayUserData.RawData;

            // A null RawData or a null Contents both end here with ArgumentException, not
            // AssayDataInvalidException.
            if (rawData?.Contents == null)
            {
                throw new ArgumentException("AssayRunDetails data is incomplete.");
            }

            var rawDataContent = assayUserData.RawData;
            var dataBundle = rawDataContent.Contents.Value;
            
            var numPlates = rawDataContent.NumPlates;

            // Zero or a negative count is rejected before any parsing.
            if (numPlates < 1)
            {
                throw new AssayDataInvalidException(string.Format(@"The AssayRunDetails declares incorrect number of containers. {0} is not allowed.", numPlates), SeverityCode.Error);
            }

            // Rack mode is checked first, so a rack run with 3 containers fails with the rack
            // message even when multiple containers are allowed.
            if (numPlates > 1)
            {
                // The doubled braces leave a literal {0} after interpolation; for 2 plates this
                // gives "The protocol contains 2 containers of data, however the {0} ...", and
                // string.Format then inserts "rack" or "assay xml".
                var message = $"The protocol contains {numPlates} containers of data, however the {{0}} does not support multiple containers.";

                if (Parameters.RackMode)
                {
                    throw new AssayDataInvalidException(string.Format(message, "rack"), SeverityCode.Error);
                }

                if (!Parameters.IsMultipleContainerModeAllowed)
                {
                    throw new AssayDataInvalidException(string.Format(message, "assay xml"), SeverityCode.Error);
                }
            }

            try
            {
                // Matrix names are changed in place on the shared Measurements, so a rename stays
                // even if parsing later fails.
                foreach (var matrix in Measurements.Matrices)
                {
                    var protocolMatrix = matrix;
                    // Looks up the run data's name by matrix Id; a null MatrixNames list or no
                    // match falls back to the matrix's current name, and the result is unescaped
                    // either way.
                    var rawDataMatrixName = rawDataContent.MatrixNames?.FirstOrDefault(m => m.Id == protocolMatrix.Id)?.Name;
                    var matrixOriginalName = rawDataMatrixName != null ? rawDataMatrixName:matrix.Name;
                    matrix.Name =
                        StringHelpers.UnescapeDataString(matrixOriginalName);
                }

                containers = dataBundle.Parse(Measurements, blankLayoutDetails, null);
            }
            catch (Exception ex)
            {
                // Any exception from the rename loop or the parser surfaces as
                // AssayDataInvalidException, with the original as inner exception.
                throw new AssayDataInvalidException(@"The measurements data was not recognized.", ex);
            }

            // For example, a run that declares 2 containers but parses into 1 is rejected here.
            if (numPlates != containers.Count)
            {
                throw new AssayDataInvalidException(
                    $"The AssayRunDetails declares {numPlates} containers, but contains data for {containers.Count} containers. " +
                    $"These numbers must be equal.", SeverityCode.Error);
            }
        }

        /// <summary>
        /// Works like LoadMeasurements for field data, but checks no container counts and passes
        /// parentPlateTypeId through to the field parser.
        /// </summary>
        private void LoadFieldMeasurements(AssayRunDetailsAssayUserData assayUserData, BaseLayout blankLayoutDetails, out FieldContainers fieldContainers, int parentPlateTypeId)
        {
            var fieldData = assayUserData.FieldData;

            if (fieldData?.Contents == null)
            {
                throw new ArgumentException("AssayRunDetails data is incomplete.");
            }

            var fieldDataBlock = assayUserData.FieldData;
            var rawDataBundle = fieldDataBlock.Contents.Value;

            try
            {
                foreach (var matrix in Measurements.FieldMatrices)
                {

                    var protocolMatrix = matrix;
                    var rawDataMatrixName = fieldDataBlock.MatrixNames?.FirstOrDefault(m => m.Id == protocolMatrix.Id)?.Name;
                    var matrixOriginalName = rawDataMatrixName != null ? rawDataMatrixName:matrix.Name;
                    matrix.Name =
                        StringHelpers.UnescapeDataString(matrixOriginalName);
                }
                fieldContainers = PmcFieldDataParser.Parse(rawDataBundle, Measurements, parentPlateTypeId); 
            }
            catch (Exception ex)
            {
                // Wraps any rename or parse failure the same way the plate loader does.
                throw new AssayDataInvalidException(@"The measurements data was not recognized.", ex);
            }
        }

        private List<MetaData> GetMetaData(AssayRunDetailsAssayUserData assayUserData)
        {
            // Returns null, not an empty list, when the user data, its RawData or its Meta list is
            // null.
            var metaDatas = assayUserData?.RawData?.Meta;

            return metaDatas?.Select(meta => new MetaData(meta.LongName, meta.ShortName, meta.Value)).ToList();
        }

        /// <summary>
        /// Requires a layout whose multiple-container flag matches the config, and turns its user
        /// layout into the blank layout details.
        /// </summary>
        private void LoadLayout(AssayRunDetailsAssayUserDataLayout layout, out BaseLayout blankLayoutDetails)
        {
            if (layout == null)
            {
                throw new ArgumentException("AssayRunDetails data is incomplete.");
            }

            // The flags must be equal in both directions: a multiple layout fails on a
            // single-container config, and the reverse fails too.
            if (Parameters.IsMultipleContainerModeAllowed != layout.IsMultiple)
            {
                throw new AssayDataInvalidException(
                    @"The AssayRunDetails Layout.IsMultiple value does not match the corresponding AssayConfig value.",
                    SeverityCode.Error);
            }
            
            var type = layout.Type;
            blankLayoutDetails = null;
            
            UserLayoutType userLayoutType;
            // All four known types take the same path; any other value throws.
            switch (type)
            {
                case AssayRunDetailsAssayUserDataLayoutType.Default:
                case AssayRunDetailsAssayUserDataLayoutType.Alternate:
                case AssayRunDetailsAssayUserDataLayoutType.User:
                case AssayRunDetailsAssayUserDataLayoutType.TextualStringMatrix:
                {
                    // Either a ready UserLayout object or a non-empty Data string must be present.
                    if (layout.UserLayout == null && string.IsNullOrEmpty(layout.Data))
                    {
                        throw new AssayDataInvalidException(@"RunDetails Layout definition is not valid.", SeverityCode.Error);
                    }

                    // The UserLayout object wins over Data; Data is only read, against the current
                    // layout details, when the object is null.
                    userLayoutType = layout.UserLayout ?? UserLayoutHelpers.GetUserLayout(Layout.LayoutDetails, layout.Data);

                    break;
                }

                default:
                    throw new AssayDataInvalidException(string.Format(@"The AssayRunDetails contains a definition for an unknown layout type '{0}'. Known layout types are Default, Alternate and User.", type), SeverityCode.Error);
            }

            blankLayoutDetails = LayoutDetailsFactory.ToLayoutDetailsBase(userLayoutType);
        }

        /// <summary>
        /// Steps run in order: assay configuration from Parameters and Measurements, transform
        /// parameter values from it, run details from both, then header data and tweak sources.
        /// </summary>
        private AssayRunDetails BuildInitialProtocolConfiguration()
        {
            try
            {
#region assay configuration

                var assayConfiguration = AssayConfiguration.Create(Parameters, Measurements);

#endregion

#region protocol configuration and sample ids

                var tweakParameterValues = BuildTransformParameters(assayConfiguration);

#endregion

#region package assay run details

                var assayRunDetails = BuildRunDetails(assayConfiguration, tweakParameterValues);

#endregion

#region tweaks data

                foreach (var value in tweakParameterValues)
                {
                    // Each header's values are stored under its Id; ProcessTransformParameters
                    // later reads them back through the same Id.
                    headerDataById.SetUnescapedData(value.Key.Id, value.Value);
                }

                // Each tweak combo detail becomes one source: the combo's Id and the option it
                // starts on, its first (as the combo shows it and GetTweakSources reads it back).
                var tweaks = Sections
                    .OfType<TweakComboSection>()
                    .SelectMany(section => section.Combos)
                    .Select(details =>
                        new AssayRunDetailsAssayUserDataSource
                        {
                            Name = details.Id,
                            Value = details.Options[0]
                        })
                    .ToArray();

                // No combos leaves Tweaks null rather than an empty array. A combo with no options
                // throws at Options[0], and the catch below wraps that.
                assayRunDetails.Assay.UserData.Tweaks = tweaks.Any() ? tweaks : null;

#endregion

                return assayRunDetails;
            }
            catch (Exception ex)
            {
                // Any failure in the steps above is reported as AnalysisInitializationException
                // with the cause attached.
                throw new AnalysisInitializationException("Unable to resolve initial protocol configuration.", ex);
            }
        }

        /// <summary>
        /// Collects the same headers as GetTransformParameterHeaders, lazily, and lets the builder
        /// produce values per header from the assay configuration.
        /// </summary>
        private Dictionary<ITransformParameterHeader, string[]> BuildTransformParameters(AssayConfiguration assayConfiguration)
        {
            var tweakParameterValuesBuilder = new TransformParametersBuilder(assayConfiguration);

            var transformParameterSections = Sections.OfType<ITransformParameterSection>();
            var headers = transformParameterSections.SelectMany(section => section.GetParameters());

            return tweakParameterValuesBuilder.Build(headers);
        }

        private AssayRunDetails BuildRunDetails(
            AssayConfiguration assayConfiguration,
            Dictionary<ITransformParameterHeader, string[]> tweakParameterValues)
        {
            return new AssayRunDetailsBuilder(assayConfiguration, tweakParameterValues).Build();
        }

        /// <summary>
        /// For each transform parameter header, loads its table from RunDetails with the layout and
        /// measurement context, then writes the stored header data back with the flag set to true.
        /// </summary>
        private void ProcessTransformParameters(NormeRex.Data.Layout.LayoutDetails.Layout layoutDetails, Containers<double> measurements)
        {
            // The table data builder is ensured before any table is loaded.
            EnsureTableDataBuilder();

            var readerContext = new SampleDataContext(layoutDetails, measurements, Measurements);
            var jsonDataReader = new TableDataReader(RunDetails);

            foreach (var header in GetTransformParameterHeaders())
            {
                LoadParameterTable(header, jsonDataReader, readerContext);
                // The indexer expects an entry for every header Id, which
                // BuildInitialProtocolConfiguration fills.
                WriteTransformParameterData(header, headerDataById[header.Id].Data, true);
            }
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        public static Version AppVersion
        {
            get { return appVersion; }
        }

        /// <summary>
        /// Loads new measurements into protocol.
        /// </summary>
        public void SetMeasurements(Containers<double> containers)
        {
            // Replaces the plate container data in the layout manager, passing false as its flag.
            Layout.UpdatePlateContainer(containers, false);
        }

        /// <summary>
        /// Loads new field measurements into protocol.
        /// </summary>
        public void SetFieldMeasurements(FieldContainers fieldContainers)
        {
            // Passes field containers to the layout manager's field output.
            Layout.UpdateFieldContainerOutput(fieldContainers);
        }

        public static bool GetIs3DSupportedSettingsValue()
        {
            // A missing or unparsable setting gives false; bool.TryParse ignores case and
            // surrounding whitespace, so " True " gives true.
            var value = WizardConfigurationManager.GetValue("Is3DSupported");

            bool result;
            var parsed = bool.TryParse(value, out result);
            return parsed && result;
        }

        public static bool GetIs3DKineticEnabledSettingsValue()
        {
            // Same parsing rule as the 3D setting: anything other than a parsable true gives
            // false.
            var value = WizardConfigurationManager.GetValue("Is3DKineticEnabled");

            bool result;
            var parsed = bool.TryParse(value, out result);
            return parsed && result;
        }

        /// <summary>
        /// Gets the container.
        /// </summary>
        public IDependencyContainer Container { get { return container; } }

        private PackageContent Package { get { return package; } }

        private IAssayData AssayData { get { return assayData; } }

        /// <summary>
        /// Properties built on Container.Resolve ask the container again on every access; nothing
        /// is cached here.
        /// </summary>
        private Reporting Reporting { get { return Container.Resolve<Reporting>(); } }

        private INotificationService PopupNotificationService { get { return notificationService; } }

        private ISecurityManagerClient SecurityManager { get { return Container.Resolve<ISecurityManagerClient>(); } }

        private IElectronicSignatures ElectronicSignatures { get { return Container.Resolve<IElectronicSignatures>(); } }

        private ISaamProvider SaamProvider { get { return Container.Resolve<ISaamProvider>(); } }

        private NormeRex.PlugIns.Configuration.ILocalSettingsProvider LocalSettings { get { return Container.Resolve<NormeRex.PlugIns.Configuration.ILocalSettingsProvider>(); } }

        private IMessageBoxManager MessageBoxManager { get { return Container.Resolve<IMessageBoxManager>(); } }

        private ILicenseValidator LicenseValidator { get { return Container.Resolve<ILicenseValidator>(); } }

        private IProtocolOperationsPermissions ProtocolOperationsPermissions { get { return Container.Resolve<IProtocolOperationsPermissions>(); } }

        private IProtectedFileOperations ProtectedFileOperations { get { return Container.Resolve<IProtectedFileOperations>(); } }

        private ConfigurationAuditor ProtocolOperations { get { return Container.Resolve<ConfigurationAuditor>(); } }

        private CalculationRunner ResolvedServiceTwoProperty { get { return Container.Resolve<CalculationRunner>(); } }

        private IExportWizardSettings ExportWizardSettings { get { return Container.Resolve<IExportWizardSettings>(); } }

        private EventScriptingManager EventScripting { get { return Container.Resolve<EventScriptingManager>(); } }

        private ProtocolTweaksService ResolvedServiceThreeProperty { get { return Container.Resolve<ProtocolTweaksService>(); } }

        private AssayXmlValidator AssayXmlValidator { get { return Container.Resolve<AssayXmlValidator>(); } }

        private IScriptFolderData ScriptFolderData { get { return Container.Resolve<IScriptFolderData>(); } }

        private IFileStorage FileStorage { get { return Container.Resolve<IFileStorage>(); } }

        private ISandbox Sandbox { get { return Container.Resolve<ISandbox>(); } }

        private ILog Log { get { return Container.Resolve<ILog>(); } }

        /// <summary>
        /// The assay content loader backs ConfigXml, Assay, Parameters and Measurements below.
        /// </summary>
        private AssayConfigLoader AssayContent { get { return assayContent; } }

        public string ConfigXml { get { return AssayContent.Xml; } }

        public assay Assay { get { return AssayContent.Assay; } }

        public ConfigParameters Parameters { get { return AssayContent.Parameters; } }

        public SupportedMeasurements Measurements { get { return AssayContent.Measurements; } }

        public HeatmapScaleSettings HeatmapSettings { get { return heatmapScaleSettings; } }

        public IEnumerable<ConfigSectionBase> Sections { get { return configSections; } }

        /// <summary>
        /// Returns the stored section field; nothing is searched on access.
        /// </summary>
        internal TransformParameterSection SampleIdsSection { get { return firstMatchingSection; } }

        public string BindingsConfigurationXml
        {
            get { return bindingsConfigurationXml; }
            set { bindingsConfigurationXml = value; }
        }

        public LayoutManager Layout { get { return layout; } }

        public AnalysisRoutineWrapper Analysis { get { return analysis; } }

        /// <summary>
        /// Null means no override, so SaveChangesToProtocol falls back to the local setting.
        /// </summary>
        public bool? SaveChangesToProtocolOverride
        {
            get { return saveChangesToProtocolOverride; }
            set { saveChangesToProtocolOverride = value; }
        }

        public bool SaveChangesToProtocolConfig
        {
            // Reads and writes go straight through to the local settings provider.
            get { return LocalSettings.SaveChangesToProtocol; }
            set { LocalSettings.SaveChangesToProtocol = value; }
        }

        public bool SaveSampleIDsToProtocolConfig
        {
            get { return LocalSettings.SaveSampleIDsToProtocol; }
            set { LocalSettings.SaveSampleIDsToProtocol = value; }
        }

        /// <summary>
        /// Stores the font in local settings, invalidates reports and then results, asks for a
        /// recalculation, and then tells the property editor context.
        /// </summary>
        public void UpdateFontSettings(string fontName, double fontSize)
        {
            LocalSettings.ReportFontName = fontName;
            LocalSettings.ReportFontSize = fontSize;
            State.InvalidateReports();
            State.InvalidateResults();
            RaisePackageRequiresCalculation();
            Container.Resolve<PropertyEditorExternalContext>().OnFontSettingsChanged();
        }

        public bool SaveChangesToProtocol
        {
            // For example, an override of false with a local setting of true gives false; with a
            // null override the local setting decides.
            get { return SaveChangesToProtocolOverride ?? SaveChangesToProtocolConfig; }
        }
    }
}
