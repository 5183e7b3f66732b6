/*
 * Loads an assay protocol package into an editable in-memory model and writes edits back to disk.
 * Initialize parses the package's assay XML, rejects non-MTA protocols, and loads the config
 * parameters into the shared LayoutManager. It then reads the run-details file, or builds default
 * run details, and pushes layout, raw data, field data, metadata and flags into LayoutManager.
 * SetMtaConfig validates a new MTA config, splices it into the assay XML and writes that file, and
 * SaveRunDetails writes run details unless they were generated. SaveProtocol packs the unpacked
 * folder into the package source file and copies that over the original protocol path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Serialization;

using NormeRex.Data;
using NormeRex.Data.Assays;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence;
using NormeRex.Data.Persistence.Helpers;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Security;

using MemoryStream = System.IO.MemoryStream;

namespace NormeRex.Desktop.QuickProtocolEditor.Core
{
    /// <summary>
    /// Dispose disposes the package protocol passed to the constructor, so that object's lifetime
    /// ends with this hub.
    /// </summary>
    public class QuickProtocolEditorDataHub : IDisposable
    {
        /// <summary>
        /// The path the protocol was opened from; it gives GetProtocolName its result and is the
        /// final copy target in SaveProtocol.
        /// </summary>
        private readonly string _originalProtocolPath;
        private readonly IDependencyContainer _container;
        private readonly LayoutManager _layoutManager;
        private readonly IAssayPackageProtocol _packageProtocol;
        /// <summary>
        /// Loaded in Initialize; read by CheckLayout's IsMultiple match, CheckRawData's
        /// container-count rules and CreateNewRunDetails.
        /// </summary>
        private ConfigParameters _parameters;
        /// <summary>
        /// Set only when the package had no run-details file path and defaults were built;
        /// SaveRunDetails then writes nothing and IsCanUpdateScfSections is false.
        /// </summary>
        private bool _isDefaultRunDetails;
        private SupportedMeasurements _measurements;
        private assaySection[] _scfSections;
        /// <summary>
        /// Current assay XML text, which SetMtaConfig replaces before writing it; GetMtaConfig
        /// always parses this string.
        /// </summary>
        private string _assayConfigXml;
        private AssayRunDetails _runDetails;

        public QuickProtocolEditorDataHub(IDependencyContainer container, IAssayPackageProtocol packageProtocol,
                                          string originalProtocolPath)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            _container = container;
            // LayoutManager is resolved once and kept, while the other services below are resolved
            // again on every property access, so all layout updates land on this one instance.
            _layoutManager = Container.Resolve<LayoutManager>();
            _originalProtocolPath = originalProtocolPath;
            _packageProtocol = packageProtocol;

            // Initialize runs inside the constructor, so an unparsable or non-MTA protocol, or bad
            // run details, makes construction throw.
            Initialize();
        }

        private IDependencyContainer Container
        {
            get { return _container; }
        }

        private ISecurityManagerClient SecurityManagerClient
        {
            get { return Container.Resolve<ISecurityManagerClient>(); }
        }

        private IAssayPackageManager AssayPackageManager
        {
            get { return Container.Resolve<IAssayPackageManager>(); }
        }

        private ISandbox Sandbox
        {
            get { return Container.Resolve<ISandbox>(); }
        }

        private IProtectedFileOperations ProtectedFileOperations
        {
            get { return Container.Resolve<IProtectedFileOperations>(); }
        }

        private IFileStorage FileStorage
        {
            get { return Container.Resolve<IFileStorage>(); }
        }

        private ILog Logger
        {
            get { return Container.Resolve<ILog>(); }
        }

        public LayoutManager LayoutManager
        {
            get { return _layoutManager; }
        }

        private IAssayPackageProtocol ProtocolPackage
        {
            get { return _packageProtocol; }
        }

        private ConfigParameters Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        private bool IsDefaultRunDetails
        {
            get { return _isDefaultRunDetails; }
            set { _isDefaultRunDetails = value; }
        }

        public SupportedMeasurements Measurements
        {
            get { return _measurements; }

            private set { _measurements = value; }
        }

        public assaySection[] ScfSections
        {
            get { return _scfSections; }
            set { _scfSections = value; }
        }

        public bool IsCanUpdateScfSections
        {
            // True only for run details read from a file plus at least one Static section;
            // comparing ScfSections?.Any() with true turns a null array into false.
            get { return RunDetails != null && !IsDefaultRunDetails && ScfSections?.Any() == true; }
        }

        public string AssayConfigXml
        {
            get { return _assayConfigXml; }

            private set { _assayConfigXml = value; }
        }

        public AssayRunDetails RunDetails
        {
            get { return _runDetails; }

            private set { _runDetails = value; }
        }

        private void Initialize()
        {
            // The XML is captured as text once; later edits work on this string, not on the
            // package's XML object.
            AssayConfigXml = ProtocolPackage.AssayXml.OuterXml;
            
            assay assayConfigInstance;
            try
            {
                assayConfigInstance = ModelSerializer.DeserializeString<assay>(AssayConfigXml);
            }
            catch (Exception ex)
            {
                // Any deserialization failure is logged and rethrown wrapped under the same
                // message.
                Logger.Error("Document structure is invalid.", ex);
                throw new Exception("Document structure is invalid.", ex);
            }

            // The MTA check runs on the raw string, after the XML has been shown to deserialize.
            if (!MTAHelper.GetIsPluginMTA(AssayConfigXml))
            {
                throw new NotSupportedException("Non-MTA protocols are not supported.");
            }

            // Sections without a ParamTable are dropped because the null-conditional comparison
            // yields false.
            ScfSections = assayConfigInstance.sections.Where(c => c.ParamTable?.DataType == assaySectionParamTableDataType.Static).ToArray();
            
            Parameters = AssayDataHelpers.LoadConfigParameters(assayConfigInstance, ProtocolPackage);

            // This configures LayoutManager before CheckLayout reads LayoutManager.LayoutDetails
            // to turn a layout data string into a user layout.
            LayoutManager.ApplyConfiguration(Parameters);

            Measurements = new SupportedMeasurements(assayConfigInstance);


            // A null or empty run-details path means the package has none, so defaults are built
            // from Parameters and Measurements instead.
            if (!String.IsNullOrEmpty(ProtocolPackage.AssayRunDetailsFilePath))
            {
                RunDetails = ModelSerializer.DeserializeFile<AssayRunDetails>(ProtocolPackage.AssayRunDetailsFilePath);
                // CheckRunDetails sets RunDetails again from runDetails.CreateCopy(), so the value
                // assigned here is replaced.
                CheckRunDetails(RunDetails);
            }
            else
            {
                RunDetails = CreateNewRunDetails();
                CheckRunDetails(RunDetails);
                // The default flag is set only after the generated run details pass
                // CheckRunDetails.
                IsDefaultRunDetails = true;
            }
        }

        private AssayRunDetails CreateNewRunDetails()
        {
            var conf = AssayConfiguration.Create(Parameters, Measurements);
            // The builder gets an empty map, so no transform parameter values are supplied.
            return new AssayRunDetailsBuilder(conf, new Dictionary<ITransformParameterHeader, string[]>()).Build();
        }

        /// <summary>
        /// Validates run details and loads them into LayoutManager. Pieces the run details lack
        /// (layout, raw containers, field containers) are rebuilt from the user data, and rawData
        /// and fieldData may stay null when the config declares no matrices. Loading order is plate
        /// containers, field containers, current layout, then flagged positions and points.
        /// </summary>
        private void CheckRunDetails(AssayRunDetails runDetails)
        {
            if (runDetails == null)
            {
                throw new ArgumentNullException("runDetails");
            }

            if (runDetails.Assay?.UserData == null)
            {
                throw new ArgumentException("AssayRunDetails data is incomplete.");
            }

            AssayRunDetailsAssayUserData userData = runDetails.Assay.UserData;

            // An explicit Layout is used as is; only when it is null is one built from the user
            // data.
            BaseLayout designDefinedLayout = runDetails.Layout;
            if (designDefinedLayout == null)
            {
                CheckLayout(userData.Layout, out designDefinedLayout);
            }

            Containers<double> rawData = runDetails.Containers;
            // Raw data is parsed only when it is missing and the config declares matrices;
            // otherwise a null rawData goes to UpdatePlateContainer as is.
            if (rawData == null && Measurements.Matrices.Length > 0)
            {
                CheckRawData(userData, designDefinedLayout, out rawData);
            }

            FieldContainers fieldData = runDetails.FieldContainers;
            if (fieldData == null && Measurements.FieldMatrices.Length > 0)
            {
                // When no raw containers exist, -1 is passed as the plate position count.
                CheckFieldData(userData, designDefinedLayout,
                               out fieldData, rawData?.NumPositions ?? -1);
            }

            var metaData = GetImportMethodData(userData);

            // From here on, flagged positions and points are read from the stored RunDetails
            // rather than from the argument.
            RunDetails = runDetails.CreateCopy();

            LayoutManager.UpdatePlateContainer(rawData, false, Measurements, metaData, true);

            if (fieldData != null)
            {
                LayoutManager.UpdateFieldContainerOutput(fieldData);
            }

            LayoutManager.UpdateCurrentLayout(designDefinedLayout);

            LayoutManager.PopulateFlaggedPositions(RunDetails?.GetFlaggedPositions());
            LayoutManager.PopulateFlaggedPoints(RunDetails?.GetFlaggedPointsReferences());
        }

        /// <summary>
        /// Builds a BaseLayout from the user-data layout. It throws when the layout is missing or
        /// when its IsMultiple differs from Parameters.IsMultipleContainerModeAllowed. All four
        /// known layout types take the same path, and any other type throws.
        /// </summary>
        private void CheckLayout(AssayRunDetailsAssayUserDataLayout userDataLayout, out BaseLayout baseLayout)
        {
            if (userDataLayout == null)
            {
                throw new ArgumentException("AssayRunDetails data is incomplete.");
            }

            if (Parameters.IsMultipleContainerModeAllowed != userDataLayout.IsMultiple)
            {
                throw new AssayDataInvalidException("The AssayRunDetails Layout.IsMultiple value does not match the corresponding AssayConfig value.");
            }

            AssayRunDetailsAssayUserDataLayoutType layoutType = userDataLayout.Type;

            baseLayout = null;
            UserLayoutType userLayout;

            switch (layoutType)
            {
                case AssayRunDetailsAssayUserDataLayoutType.Default:
                case AssayRunDetailsAssayUserDataLayoutType.Alternate:
                case AssayRunDetailsAssayUserDataLayoutType.User:
                case AssayRunDetailsAssayUserDataLayoutType.TextualStringMatrix:
                    {
                        // At least one source is required: a UserLayout object or a non-empty Data
                        // string.
                        if (userDataLayout.UserLayout == null &&
                            String.IsNullOrEmpty(userDataLayout.Data))
                        {
                            throw new AssayDataInvalidException("RunDetails Layout definition is not valid.");
                        }
                        // The UserLayout object wins over Data; for example, a null UserLayout
                        // with a non-empty Data string is parsed against
                        // LayoutManager.LayoutDetails.
                        userLayout = userDataLayout.UserLayout ?? UserLayoutHelpers.GetUserLayout(LayoutManager.LayoutDetails, userDataLayout.Data);
                    }
                    break;
                default:
                    throw new AssayDataInvalidException("The AssayRunDetails contains a definition for an unknown layout type '{0}'. Known layout types are Default, Alternate and User.");
            }

            baseLayout = LayoutDetailsFactory.ToLayoutDetailsBase(userLayout);
        }

        /// <summary>
        /// Parses the raw data string into plate containers. It first checks the declared container
        /// count against rack and multiple-container rules, then checks the parsed count against
        /// the declared one.
        /// </summary>
        private void CheckRawData(AssayRunDetailsAssayUserData userData, BaseLayout baseLayout, out Containers<double> containers)
        {
            if (userData.RawData?.Contents == null)
            {
                throw new ArgumentException("AssayRunDetails data is incomplete.");
            }

            AssayRunDetailsAssayUserDataRawData rawData = userData.RawData;
            string rawRawData = rawData.Contents.Value;

            int numContainers = rawData.NumPlates;

            // Zero or negative plate counts are rejected before any parsing.
            if (numContainers < 1)
            {
                throw new AssayDataInvalidException($"The AssayRunDetails declares incorrect number of containers. {numContainers} is not allowed.");
            }

            // Example: NumPlates 3 with RackMode set throws with "rack" even if multiple
            // containers are allowed, because the rack check comes first.
            if (numContainers > 1)
            {
                // The doubled braces leave a literal {0} in the interpolated text for
                // string.Format to fill below.
                string message = $"The protocol contains {numContainers} containers of data, however the {{0}} does not support multiple containers.";

                if (Parameters.RackMode)
                {
                    throw new AssayDataInvalidException(string.Format(message, "rack"));
                }

                if (!Parameters.IsMultipleContainerModeAllowed)
                {
                    throw new AssayDataInvalidException(string.Format(message, "assay xml"));
                }
            }

            try
            {
                //Pull the matric names from the config and update them on the protocol data.
                foreach (var matrix in Measurements.Matrices)
                {
                    // The id is copied to a local so the lambda compares against this matrix's id.
                    // Names stored in the protocol data, unescaped, replace the config names on
                    // the shared Measurements, and the config name stays when no id matches.
                    var curId = matrix.Id;
                    matrix.Name = StringHelpers.UnescapeDataString(
                        rawData.MatrixNames?.FirstOrDefault(m => m.Id == curId)?.Name ??
                        matrix.Name);
                }

                // Failures from the name loop and from parsing both surface as the same
                // AssayDataInvalidException with the inner cause.
                containers = rawRawData.Parse(Measurements, baseLayout);
            }
            catch (Exception ex)
            {
                throw new AssayDataInvalidException("The measurements data was not recognized.", ex);
            }

            // Example: NumPlates 2 with data parsed into 1 container throws here.
            if (numContainers != containers.Count)
            {
                throw new AssayDataInvalidException("The AssayRunDetails declares " + numContainers + " containers, but contains data for " + containers.Count + " containers. " +
                                                    "These numbers must be equal.");
            }
        }

        /// <summary>
        /// Parses field data into field containers after the same matrix-name update as
        /// CheckRawData. There is no container-count check here, and platePositions is -1 when no
        /// raw containers were available.
        /// </summary>
        private void CheckFieldData(AssayRunDetailsAssayUserData userData, BaseLayout baseLayout, out FieldContainers fieldOutput,
                                    int platePositions)
        {
            if (userData.FieldData?.Contents == null)
            {
                throw new ArgumentException("AssayRunDetails data is incomplete.");
            }

            AssayRunDetailsAssayUserDataFieldData fieldData = userData.FieldData;
            string rawFieldData = fieldData.Contents.Value;
            
            try
            {
                //Pull the matric names from the config and update them on the protocol data.
                foreach (var matrix in Measurements.FieldMatrices)
                {
                    var curId = matrix.Id;
                    matrix.Name = StringHelpers.UnescapeDataString(
                        fieldData.MatrixNames?.FirstOrDefault(m => m.Id == curId)?.Name ??
                        matrix.Name);
                }

                fieldOutput = PmcFieldDataParser.Parse(rawFieldData, Measurements, platePositions);
            }
            catch (Exception ex)
            {
                throw new AssayDataInvalidException("The measurements data was not recognized.", ex);
            }
        }

        private static List<MetaData> GetImportMethodData(AssayRunDetailsAssayUserData userData)
        {
            // Missing user data, raw data or meta gives an empty list rather than null.
            var header = userData?.RawData?.Meta ?? new MetaDataData[0];

            return
                header
                .Select(m => new MetaData(m.LongName, m.ShortName, m.Value))
                .ToList();
        }

        public string GetProtocolName()
        {
            // Example: a path ending in Assay1.pkg gives "Assay1".
            return Path.GetFileNameWithoutExtension(_originalProtocolPath);
        }

        public MatrixTransformAnalysis GetMtaConfig()
        {
            return MTAHelper.GetMTAConfig(AssayConfigXml);
        }

        public void SetMtaConfig(MatrixTransformAnalysis mtaConfig)
        {
            if (mtaConfig == null)
            {
                throw new ArgumentNullException("mtaConfig");
            }
            
            // The validator takes the string by ref, so the spliced XML is the string as it stands
            // after validation.
            string mtaString = ModelSerializer.SerializeToString(mtaConfig);
            string mtaError;
            if (!MatrixTransformAnalysisValidator.ValidateString(ref mtaString, out mtaError))
            {
                throw new ArgumentException(mtaError);
            }

            // The in-memory XML is replaced before the write, so if the write throws, GetMtaConfig
            // already returns the new config.
            AssayConfigXml = ReplaceMTAConfigExecutableElement(AssayConfigXml, mtaString);

            WriteAssayConfigXml(AssayConfigXml);
        }

        public void SaveRunDetails()
        {
            // Generated defaults are never written, so a package without a run-details file does
            // not gain one.
            if (IsDefaultRunDetails)
            {
                return;
            }
            
            string runDetailsXml = ModelSerializer.SerializeToString(RunDetails);

            File.WriteAllText(ProtocolPackage.AssayRunDetailsFilePath, runDetailsXml);
        }

        private string ReplaceMTAConfigExecutableElement(string origAssayConfigXml, string newMtaConfigXml)
        {
            XDocument origXDoc = XDocument.Parse(origAssayConfigXml);
            XDocument newMtaDoc = XDocument.Parse(newMtaConfigXml);

            // Removes the xmlns:xsi and xmlns:xsd declarations from the serialized root, so the
            // inserted element does not carry them into the assay XML.
            newMtaDoc.Root?.Attribute(XName.Get("xsi", XNamespace.Xmlns.NamespaceName))?.Remove();
            newMtaDoc.Root?.Attribute(XName.Get("xsd", XNamespace.Xmlns.NamespaceName))?.Remove();

            // Every child of assay/PlugIn is replaced by the new MTA root. If either element is
            // missing, the null-conditionals make this a no-op and the XML comes back unchanged
            // apart from formatting.
            origXDoc
                .Element("assay")?
                .Element("PlugIn")?.ReplaceNodes(newMtaDoc.Root);

            // XDocument.ToString omits any XML declaration from the returned text.
            return origXDoc.ToString();
        }

        private void WriteAssayConfigXml(string assayConfigXml)
        {
            File.WriteAllText(ProtocolPackage.AssayXmlFilePath, assayConfigXml);
        }

        public bool IsProtocolAvailableForEdit()
        {
            // GetMtaConfig reparses AssayConfigXml on each call, so this reflects the last
            // SetMtaConfig.
            var mtaConfig = GetMtaConfig();
            
            // A protocol is editable when it has a standard curve fit transform or at least one macro.
            return
                (mtaConfig?.Transforms?.Transform?.Any(t => t.ClassName == defaultMacroBase.classes.XRegression) == true) ||
                (mtaConfig?.Macros?.Any()) == true;
        }

        public void SaveProtocol()
        {
            // When the operation is not permitted, the method returns without packing or copying
            // anything.
            if (!SecurityManagerClient.CanPerformOperation(NormeRex.Desktop.Security.Operations.SaveProtocol, true))
            {
                return;
            }
            // The package is first packed into its own source file, which is then copied over the
            // original protocol path.
            PackProtocol(ProtocolPackage.SourceFilePath);
            ProcessLockedFileCopy(ProtocolPackage.SourceFilePath, _originalProtocolPath, true);
        }

        private void PackProtocol(string saveFilePath)
        {
            string packFilesDir = ProtocolPackage.UnPackedFolder;
            Logger.Debug("Packing assay-protocol at \"" + packFilesDir + "\" to \"" + saveFilePath + "\".");

            // Packing goes to a sandbox path with the same extension, so the destination is
            // overwritten only after Pack finishes.
            string tempPath = Sandbox.GeneratePath(Path.GetExtension(saveFilePath));

            try
            {
                AssayPackageManager.Pack(packFilesDir, tempPath);

                ProtectedFileOperations.Copy(tempPath, saveFilePath, true, true);

                // The temp file is deleted only on success; on failure it is left in place.
                FileStorage.DeleteFile(tempPath);
            }
            catch (Exception e)
            {
                // Packing failures are logged and rethrown, so SaveProtocol does not reach the
                // copy step.
                Logger.Error("Failed to pack a protocol package to " + saveFilePath + ".", e);
                throw;
            }
        }

        private void ProcessLockedFileCopy(string sourceFilePath, string destFilePath, bool overwrite = false)
        {
            Logger.Debug("ProcessLockedFileCopy from \"" + sourceFilePath + "\" to \"" + destFilePath + "\".");

            // A missing source file makes the copy a silent no-op.
            if (!File.Exists(sourceFilePath))
            {
                return;
            }

            // The read-only test runs through ProtectedFileOperations.Execute; a destination that
            // does not exist counts as not read-only.
            if (ProtectedFileOperations.Execute(IsFileReadOnly, destFilePath))
            {
                throw new IOException("The target file is readonly.");
            }

            // The copy is done while holding a mutex named after the destination file name, so
            // other holders of that same-named mutex are excluded during the copy.
            using (new ProcessWideMutex(-1, Path.GetFileName(destFilePath)))
            {
                ProtectedFileOperations.Copy(sourceFilePath, destFilePath, overwrite, cleanAttributes: true);
            }
        }

        private bool IsFileReadOnly(string filePath)
        {
            return File.Exists(filePath) && FileStorage.IsReadOnly(filePath);
        }

        public void Dispose()
        {
            // The null-conditional call tolerates a null package protocol, which the constructor
            // does not reject.
            ProtocolPackage?.Dispose();
        }
    }
}
