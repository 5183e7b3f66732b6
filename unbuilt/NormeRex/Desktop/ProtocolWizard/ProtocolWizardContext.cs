using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using NormeRex.Common;
using NormeRex.Common.Desktop.Configuration;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Licensing;
using NormeRex.Desktop.Shared;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.ImportMethods;

namespace NormeRex.Desktop.ProtocolWizard
{
    /// <summary>
    /// Value container for parameters gathered by the Protocol Setup Wizard.
    /// <para/>
    /// See <see cref="ProtocolBuilder"/> for parameters that are subject to being user-modified within the protocol.
    /// </summary>
    public class ProtocolWizardContext
    {
        private const int NumericalMatrixLimit = 10;
        private const int FieldMatrixLimit = 5;
        private const string ProtocolTempFolderName = "Protocol";
        private const string SettingsFileName = "pws.config.xml";
        private const string ProtocolFileExtension = ".assay-protocol";

        private readonly ProtocolWizardSettings _settings;
        private readonly ProtocolBuilder _builder = new ProtocolBuilder();

        private int _width;
        private int _height;
        private bool _dimensionsSet;
        private bool _isExcelFileImport;
        private bool _isFallbackImport;
        private ImportFilesSelection _rawFilesSelection;
        private FutureImportIntegrationSummary _folderPollSnippetSettings;
        private ImportMeta[] _cellsMeta;
        private MetaData[] _customMetaData;
        private MetaData[] _baseMetaData;
        private ImportMethod? _importMethodUsed;
        private bool _launchProtocol;
        private string _protocolFilePath;

        private DataOrigin _dataOrigin;
        private Import _importConfig;
        private ImportParseSettings _parseSettings;
        private string _cellsReference;
        private int _selectedCells;
        private Dictionary<SampleInfo, double> _exampleMeasurements;
        private FilePath _resultsNaming;
        private string _protocolName;

        /// <summary>
        /// Initializes a new <see cref="ProtocolWizardContext"/> instance.
        /// </summary>
        public ProtocolWizardContext()
        {
            _settings = ReadSettings();
        }

        /// <summary>
        /// Gets the wizard settings.
        /// </summary>
        public ProtocolWizardSettings Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// Gets the wizard protocol builder.
        /// </summary>
        public ProtocolBuilder Builder
        {
            get { return _builder; }
        }

        /// <summary>
        /// Gets or sets the defined dimensions width value.
        /// <para/>
        /// NOTE until data is imported, width may have a 0 value.
        /// </summary>
        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }

        /// <summary>
        /// Gets or sets the defined dimensions height value.
        /// <para/>
        /// NOTE until data is imported, height may have a 0 value.
        /// </summary>
        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// Gets or set a value indicating whether the protocol's <see cref="Width"/> and <see cref="Height"/> have been set.
        /// </summary>
        public bool IsDimensionsSet
        {
            get { return _dimensionsSet; }
            set { _dimensionsSet = value; }
        }

        /// <summary>
        /// Gets or set a value indicating whether the measurement import is from an Excel file.
        /// </summary>
        public bool IsExcelFileImport
        {
            get { return _isExcelFileImport; }
            set { _isExcelFileImport = value; }
        }

        /// <summary>
        /// Gets or set a value indicating whether the measurement import is from an Excel file with multiple sheet.
        /// </summary>
        public bool IsFallbackImport
        {
            get { return _isFallbackImport; }
            set { _isFallbackImport = value; }
        }

        /// <summary>
        /// Gets or sets the selected files for importing measurements.
        /// </summary>
        public ImportFilesSelection RawFilesSelection
        {
            get { return _rawFilesSelection; }
            set { _rawFilesSelection = value; }
        }

        /// <summary>
        /// Gets or sets the integration settings for the Folder Poll Analysis.
        /// </summary>
        public FutureImportIntegrationSummary FolderPollSnippetSettings
        {
            get { return _folderPollSnippetSettings; }
            set { _folderPollSnippetSettings = value; }
        }

        /// <summary>
        /// Gets or sets the measurement import meta-data from the Excel sheets.
        /// </summary>
        public ImportMeta[] CellsMeta
        {
            get { return _cellsMeta; }
            set { _cellsMeta = value;}
        }

        /// <summary>
        /// Gets or sets the custom meta-data extracted from the Excel sheets.
        /// </summary>
        public MetaData[] CustomMetaData
        {
            get { return _customMetaData; }
            set { _customMetaData = value; }
        }

        /// <summary>
        /// Gets or sets the base meta-data extracted from the Excel sheets. 
        /// </summary>
        public MetaData[] BaseMetaData
        {
            get { return _baseMetaData; }
            set { _baseMetaData = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="ImportMethod"/> used to import the measurements.
        /// </summary>
        public ImportMethod? ImportMethodUsed
        {
            get { return _importMethodUsed; }
            set { _importMethodUsed = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the new protocol should be launched in the software.
        /// </summary>
        public bool ShouldLaunchProtocol
        {
            get { return _launchProtocol; }
            set { _launchProtocol = value; }
        }

        /// <summary>
        /// Gets the target path for the generated Protocol file.
        /// </summary>
        public string ProtocolFilePath
        {
            get { return _protocolFilePath; }
            private set { _protocolFilePath = value; }
        }

        /// <summary>
        /// Gets or sets the origin of the protocol dimensions and structure.
        /// </summary>
        public DataOrigin DataOrigin
        {
            get { return _dataOrigin; }
            set { _dataOrigin = value; }
        }

        /// <summary>
        /// Gets or sets the wizard data import configuration.
        /// </summary>
        public Import ImportConfig
        {
            get { return _importConfig; }
            set { _importConfig = value; }
        }

        /// <summary>
        /// Gets or sets the parse settings to use if DataOrigin is 'Spreadsheet'.
        /// <para/>
        /// Should not be read when DataOrigin is not 'Spreadsheet'.
        /// </summary>
        public ImportParseSettings ParseSettings
        {
            get { return _parseSettings; }
            set { _parseSettings = value; }
        }

        /// <summary>
        /// Gets or sets the cells reference to assign to cell attributes.
        /// </summary>
        public string CellsReference
        {
            get { return _cellsReference; }
            set { _cellsReference = value; }
        }

        /// <summary>
        /// Gets the defined number of selected cells.
        /// </summary>
        public int SelectedCellsCount
        {
            get { return _selectedCells; }
            set { _selectedCells = value; }
        }

        /// <summary>
        /// Gets or sets the pre-generated sample measurements to use as example.
        /// 
        /// Note: This information is not expected to be serialized with the assay. It is a temporary storage location for the measurements
        /// to be imported at a later stage (after the dimensions are set) and their usage should be eliminated before refactoring assay 
        /// structures in a future release.
        /// </summary>
        public Dictionary<SampleInfo, double> ExampleMeasurements
        {
            get { return _exampleMeasurements; }
            set { _exampleMeasurements = value; }
        }

        /// <summary>
        /// Gets or sets the protocol output files naming configuration.
        /// </summary>
        public FilePath ResultsNaming
        {
            get { return _resultsNaming; }
            set { _resultsNaming = value; }
        }

        /// <summary>
        /// Gets or sets the protocol name requested by the user.
        /// </summary>
        public string RequestedProtocolName
        {
            get { return _protocolName; }
            set { _protocolName = value; }
        }

        private ProtocolWizardSettings ReadSettings()
        {
            try
            {
                var settingsFilePath = Path.Combine(AdminData.SettingsFolderPath, SettingsFileName);
                // A null result, for a missing or unreadable file, is turned into an exception so
                // the wizard never runs with null settings.
                var settings = EnhancedSecurity.ImpersonateAssayDataFunction(s => NormeRexObjectSerializer.DeserializeFile<ProtocolWizardSettings>(s, false), settingsFilePath);

                if (settings == null)
                {
                    throw new FileNotFoundException(string.Format("File {0} is missing or inaccessible.", SettingsFileName), settingsFilePath);
                }

                return settings;
            }
            catch (ApplicationUserMessageException)
            {
                throw;
            }
            catch(Exception e)
            {
                Logger.Write.Error(string.Format("Unable to read file {0}.", SettingsFileName), e);
                throw new ApplicationUserMessageException("New protocol wizard could not be started. Please contact support for more information.", e);
            }
        }

        /// <summary>
        /// Gets the <see cref="SupportedMeasurements"/> for the <see cref="Width"/> and <see cref="Height"/> and supported measurements defined in the <see cref="Builder"/>.
        /// </summary>
        public SupportedMeasurements GenerateSupportedMeasurements()
        {
            // Without measurements the builder is unrestricted for the current size. Otherwise
            // matrix and field matrices are merged with Union, so a matrix present in both lists
            // is counted once.
            return Builder.Measurements != null
                ? new SupportedMeasurements(Builder.Matrices.Union(Builder.FieldDataMatrices ?? Enumerable.Empty<assayMatrix>()).ToArray(), Width, Height, Builder.UsePlexContainers, Builder.IsRack)
                : SupportedMeasurements.GetUnrestricted(Width, Height, Builder.UsePlexContainers, Builder.IsRack);
        }

        /// <summary>
        /// Gets a value indicating whether the number of numeric matrices exceeds the Report.MatrixLimit setting.
        /// </summary>
        public bool GetNumericalMatrixNumberExceedsLimit()
        {
            // A configured limit counts only when its Specified flag is set and the value is
            // positive; otherwise the built-in limit applies. For example, MatrixLimit 0 or
            // unspecified gives a limit of 10, so 11 measurements exceed it.
            var numericalMatrixLimit = Settings?.Report?.MatrixLimitSpecified == true ? Settings.Report.MatrixLimit : 0;
            // When Measurements is null the lifted comparison yields false, so no measurements
            // never count as exceeding the limit.
            return Builder.Measurements?.Length > ( numericalMatrixLimit > 0 ? numericalMatrixLimit : NumericalMatrixLimit);
        }

        /// <summary>
        /// Gets a value indicating whether the number of field matrices exceeds the Report.FieldLimit setting.
        /// </summary>
        public bool GetFieldMatrixNumberExceedsLimit()
        {
            // Same rule as the numerical limit, with a fallback of 5; null field matrices never
            // exceed it.
            var fieldMatrixLimit = Settings?.Report?.FieldLimitSpecified == true ? Settings.Report.FieldLimit : 0;
            return Builder.FieldDataMatrices?.Length > ( fieldMatrixLimit > 0 ? fieldMatrixLimit : FieldMatrixLimit);
        }

        /// <summary>
        /// Attempts to save the settings file, eating up and logging any exceptions that occur.
        /// </summary>
        public void UpdateUserSettings()
        {
            // Failures are logged and swallowed, so a settings save problem never stops the
            // wizard.
            try
            {
                var settingsFilePath = Path.Combine(AdminData.SettingsFolderPath, SettingsFileName);
                var result = EnhancedSecurity.ImpersonateSerialize(settingsFilePath, Settings);
            }
            catch (Exception e)
            {
                Logger.Write.Error("Unable to save the wizard settings file.", e);
            }
        }

        /// <summary>
        /// Updates the <see cref="ProtocolWizardSettings"/> to use the most recent sample type selections. 
        /// <para>Any selected sample types will be set to be the default option moving forward for all future protocols, 
        /// while any previously selected sample types will be removed entirely
        /// </para>
        /// </summary>
        public void UpdateSampleTypesSelection()
        {
            // Every stored sample type loses its default flag first; only those matching a current
            // selection get it back, so earlier selections stop being defaults. Selected types
            // missing from the settings are not added.
            foreach (var previousSampleType in Settings.SampleTypes)
            {
                previousSampleType.DefaultSpecified = true;
                previousSampleType.Default = false;
            }

            for (var i = 0; i < Builder.SampleTypes.Length; i++)
            {
                var selectedSampleType = Builder.SampleTypes[i];
                var sampleTypeSetting =
                    Settings.SampleTypes.FirstOrDefault(st =>
                                                            st.Id == selectedSampleType.Id);

                // Check to see whether the user selected sample type is listed in the the user settings
                if (sampleTypeSetting != null)
                {
                    sampleTypeSetting.DefaultSpecified = true;
                    sampleTypeSetting.Default = true;
                }
            }
        }

        /// <summary>
        /// Serializes and then packages into .assay-protocol an assay built by <see cref="Builder"/> to a specified file path.
        /// <para/>
        /// Sets the value of <see cref="ProtocolFilePath"/> if the function completes with no exceptions.
        /// </summary>
        /// <param name="targetProtocolPath">Full path of the protocol (.assay-protocol) file to create. The function returns this path.</param>
        public string SaveToFolder(string targetProtocolPath)
        {
            if (string.IsNullOrEmpty(targetProtocolPath))
            {
                throw new ArgumentException("Argument is null or empty.", nameof(targetProtocolPath));
            }
            if (string.IsNullOrEmpty(Builder.Name))
            {
                throw new Exception("Unable to create a protocol file without a name.");
            }

            // The limit flags must be copied onto the builder before Build() runs, so the built
            // assay reflects the current matrix counts; setting them afterwards would not affect
            // this assay.
            Builder.NumericalMatrixNumberExceedsLimit = GetNumericalMatrixNumberExceedsLimit();
            Builder.FieldMatrixNumberExceedsLimit = GetFieldMatrixNumberExceedsLimit();
            var assay = Builder.Build();

            var assayFile = Path.GetFileNameWithoutExtension(targetProtocolPath).ReduceTo(16) + ".assay.xml";
            // Starts empty so the finally block has a value even when building the temporary path
            // throws.
            var assayPackTempDir = string.Empty;

            try
            {
                assayPackTempDir = Path.Combine(FilePathHelper.Instance.TemporaryInstanceDirectory, ShortGuid.NewGuid().ToString());
                var assayTempDir = Path.Combine(assayPackTempDir, ProtocolTempFolderName);

                var assayPackFolder = Directory.CreateDirectory(assayTempDir);

                // The serialized assay is written as a trimmed copy of the target file name, not
                // the full name: "MyVeryLongProtocolName.assay-protocol" gives a 16-character stem
                // plus ".assay.xml", assuming ReduceTo keeps at most 16 characters.
                var result = NormeRexObjectSerializer.SerializeToFile(assay, Path.Combine(assayTempDir, assayFile));

                // Reference data and field results are written before the run details because
                // their returned text is embedded in the default run details as raw data for the
                // builder's default paths.
                var referenceData = WriteReferenceData(assay, assayTempDir);
                var fieldResultsData = WriteFieldResults(assay, assayTempDir);
                // Run details, naming, import setup and logo must all sit in the temporary folder
                // before Pack runs, since the package is made from that folder's contents at that
                // moment.
                WriteAssayRunDetails(assay, referenceData, fieldResultsData, assayTempDir);
                WriteDefaultResultsNaming(assayTempDir);
                WriteReferenceMeasurements(assayTempDir);
                WriteLogo(assayTempDir);

                // The package gets a random name inside its own random temporary folder, so two
                // saves never collide; only the final copy uses the caller's path.
                var assayPackName = $"{ShortGuid.NewGuid()}{ProtocolFileExtension}";
                var packPath = Path.Combine(assayPackTempDir, assayPackName);
                AssayPackageManager.AssayPackageManager.Pack(assayTempDir, packPath);

                // ProtocolFilePath is set only after the copy succeeds, so a failed save leaves
                // the previous value and ConfigureFolderPollIntegration never points at a file
                // that was not written.
                EnhancedSecurity.ProtectedFileCopy(packPath, targetProtocolPath, false, true);
                ProtocolFilePath = targetProtocolPath;
                return targetProtocolPath;
            }
            finally
            {
                // Runs on success and failure alike. If the failure happened before the temporary
                // path was assigned, the path is still the empty string.
                FilePathHelper.DeleteTemporaryFolder(assayPackTempDir);
            }
        }

        private void WriteDefaultResultsNaming(string assayPackTempDir)
        {
            if (ResultsNaming != null)
            {
                var targetResultsNaming = Path.Combine(assayPackTempDir, "ResultsNaming.filepath.xml");
                var serializationResult = NormeRexObjectSerializer.SerializeToFile(ResultsNaming, targetResultsNaming);
            }
        }

        private void WriteAssayRunDetails(assay assay, string referenceData, string fieldResultsData, string assayPackTempDir)
        {
            var configParameters = AssayDataHelpers.LoadConfigParameters(assay, 
                new List<LayoutRawData>{new LayoutRawData(Builder.RawDataDefaultPath, referenceData)},
                new List<LayoutRawData>{new LayoutRawData(Builder.RawDataDefaultPath, fieldResultsData)});

            var sampleIdParameter = ParamTableDetailsExtensions.GenerateSampleIDsParamTableDetails();
            var supportedMeasurements = GenerateSupportedMeasurements();
            var sampleParameters = new [] 
            {
                sampleIdParameter
            };

            Dictionary<ITransformParameterHeader, string[]> headersMapping;
            var assayRunDetails = AssayDataHelpers.InitializeDefaultRunDetails(configParameters, supportedMeasurements, sampleParameters, out headersMapping).CreateCopy();

            // Meta data and flagged positions are only known after an import; without one the
            // default run details keep whatever InitializeDefaultRunDetails produced.
            if (ImportMethodUsed != null)
            {
                assayRunDetails.Assay.UserData.RawData.Meta = GetAllMetaData().Select(m => new AssayRunDetailsAssayUserDataRawDataData{ShortName = m.ShortName, LongName = m.LongName, Value = m.Value}).ToArray();
                
                assayRunDetails.Assay.UserData.Flagged = RunDetailsHelpers.SerializeFlaggedPositions(Builder.Containers);
                assayRunDetails.Assay.UserData.FlaggedPoints = RunDetailsHelpers.SerializeFlaggedPoints(Builder.Containers);
            }

            NormeRexObjectSerializer.SerializeToFile(assayRunDetails,
                Path.Combine(assayPackTempDir, string.Format("default{0}", ".assayRunDetails.xml")));
        }

        /// <summary>
        /// Generates a file name for the protocol file that prevents any file name conflict in the target folder.
        /// </summary>
        /// <param name="targetFolder">Folder where the new protocol will be saved.</param>
        /// <param name="customName">Optional name for the protocol file. If not specified, then protocol name will be used.</param>
        /// <param name="allowNoIndex">If true, then the first name attempt will be with custom name (without appended index).</param>
        /// <returns>Returns the full file path of the protocol in the target folder.</returns>
        public string GenerateTargetProtocolPath(string targetFolder, string customName = null, bool? allowNoIndex = null)
        {
            // When allowNoIndex is omitted, a file named after the builder's name may be tried
            // without an index, while a custom name always gets an index.
            allowNoIndex = allowNoIndex ?? string.IsNullOrEmpty(customName);
            var fileName = GetSafeFileName((customName ?? Builder.Name));
            // A name that is empty, or only whitespace that trims to nothing, cannot produce a
            // file.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new Exception("Unable to create a protocol file without a name.");
            }

            return EnhancedSecurity.ImpersonateAssayDataFunction(s => FilePathHelper.GenerateUniqueFileNameInFolder(s, fileName, ProtocolFileExtension, allowNoIndex.GetValueOrDefault(false)), targetFolder);
        }

        /// <summary>
        /// Returns a string that takes the argument fileName and replaces any disallowed symbols with a '-'.
        /// </summary>
        /// <param name="fileName">String used to build the file name</param>
        public string GetSafeFileName(string fileName)
        {
            if (fileName == null) throw new ArgumentNullException(nameof(fileName));

            // Each invalid character becomes a split point and is replaced by "-": "a/b:c" turns
            // into "a-b-c". Leading and trailing whitespace is trimmed before that.
            return string.Join("-", ( fileName ).Trim().Split(Path.GetInvalidFileNameChars()));
        }

        private void WriteReferenceMeasurements(string assayPackTempDir)
        {
            // Without an import config there is neither an import file nor an MIS script in the
            // package.
            if (ImportConfig == null)
            {
                return;
            }

            // The script must be copied first, because the copy rewrites
            // ImportConfig.ScriptFilePath and the import config is serialized after it with that
            // path.
            CopyImportScript(assayPackTempDir);

            string fileName = $"{Builder.MeasurementsSectionName}.import.xml";
            var path = Path.Combine(assayPackTempDir, fileName);

            var result = NormeRexObjectSerializer.SerializeToFile(ImportConfig, path);
        }

        private void CopyImportScript(string assayPackTempDir)
        {
            // Only the MIS import method carries a script file; every other method leaves the
            // package without a MIS folder.
            if (ImportConfig.Method != ImportMethod.MIS)
            {
                return;
            }

            var scriptFilePath = ImportConfig.ScriptFilePath;
            // A missing script file is skipped without logging, and the protocol is still saved
            // without it.
            if (!File.Exists(scriptFilePath))
            {
                return;
            }

            var relativeScriptPath = Path.Combine("MIS", Path.GetFileName(scriptFilePath));
            try
            {
                var targetScriptPath = Path.Combine(assayPackTempDir, relativeScriptPath);
                var targetDir = Path.GetDirectoryName(targetScriptPath);
                if (!Directory.Exists(targetDir))
                {
                    var dirInfo = Directory.CreateDirectory(targetDir);
                }

                // File.Copy without overwrite throws if the target exists; each save uses a fresh
                // temporary folder, so this cannot happen twice within one save.
                File.Copy(scriptFilePath, targetScriptPath);

                string satelliteAssemblyPath;
                // The satellite assembly, when one resolves, is placed next to the script in the
                // same MIS folder.
                if (ImportMethodHelper.ResolveMISSatelliteAssembly(scriptFilePath, out satelliteAssemblyPath))
                {
                    File.Copy(satelliteAssemblyPath, Path.Combine(targetDir, Path.GetFileName(satelliteAssemblyPath)));
                }

                // The import config is rewritten to the package-relative path only after both
                // copies succeed. When a copy fails the error is only logged, and the config keeps
                // the original absolute path.
                ImportConfig.ScriptFilePath = relativeScriptPath;
            }
            catch (Exception e)
            {
                Logger.Write.Error(string.Format("Unable to add MIS script file {0} to a protocol temporary folder ", scriptFilePath)
                    + string.Format("({0}). Protocol name: {1}", assayPackTempDir, Builder.Name), e);
            }
        }

        /// <summary>
        /// Creates the folder poll snippet for the saved protocol and configures the folder poll analysis.
        /// </summary>
        public async Task ConfigureFolderPollIntegration()
        {
            if (FolderPollSnippetSettings == null)
            {
                return;
            }

            string errorMessage;
            var configurator = FolderPollIntegration.TryInitializePlugin(out errorMessage);
            if (configurator == null)
            {
                throw new Exception(errorMessage);
            }

            // This needs ProtocolFilePath, so it must run after a successful SaveToFolder.
            var snippetFilePath = FolderPollIntegration.CreateSnippetFile(FolderPollSnippetSettings, ProtocolFilePath, configurator, out errorMessage);
            if (string.IsNullOrEmpty(snippetFilePath))
            {
                throw new Exception(errorMessage);
            }

            // Plugin, snippet or validation failures each throw with the message returned by the
            // integration.
            var validationResult = await FolderPollIntegration.ConfigureFolderPoll(snippetFilePath, false);
            if (!validationResult.IsValid)
            {
                throw new Exception(validationResult.ErrorMessage);
            }
        }

        private string WriteReferenceData(assay assay, string assayPackTempDir)
        {
            var referenceFilePath = GetFullFilePath(assayPackTempDir, Builder.RawDataDefaultPath);

            var supportedMeasurements = new SupportedMeasurements(assay);
            var referenceData = Builder.Containers.Format(supportedMeasurements, false, ExportType.Reference);
            // A path with no directory part yields null from GetFullFilePath, and the text is
            // returned without being written.
            if (!String.IsNullOrEmpty(referenceFilePath))
            {
                File.WriteAllText(referenceFilePath, referenceData, Encoding.UTF8);
            }
            return referenceData;
        }

        private string WriteFieldResults(assay assay, string assayPackTempDir)
        {
            // With no field containers, the run details get an empty string as field raw data.
            if (Builder.FieldContainers == null)
            {
                return string.Empty;
            }

            var electricFieldFilePath = GetFullFilePath(assayPackTempDir, Builder.FieldDataDefaultPath);

            var supportedMeasurements = new SupportedMeasurements(assay);
            var electricData = Builder.FieldContainers.Format(supportedMeasurements,sanitizeInfinity: false);
            if (!String.IsNullOrEmpty(electricFieldFilePath))
            {
                File.WriteAllText(electricFieldFilePath, electricData, Encoding.UTF8);
            }
            
            return electricData;
        }

        private void WriteLogo(string assayPackTempDir)
        {
            // The logo is packaged only when the current license has the alternate logo feature.
            if (!MADLicense.Instance.CurrentLicenseHasFeature(LvcLicenseFeature.AltLogo))
            {
                return;
            }

            string logoPath = GetFullFilePath(assayPackTempDir, Builder.LogoDefaultPath);
            if (String.IsNullOrEmpty(logoPath))
            {
                return;
            }


            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            var assemblyName = assembly.GetName().Name;
            var resourceName = $"{assemblyName}.Assets.normerex.png";

            // The target file is created before the resource null check, so a missing resource
            // leaves an empty logo file in the package.
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (var fileStream = System.IO.File.Open(logoPath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                if (stream == null)
                {
                    return;
                }

                stream.CopyTo(fileStream);
            }            
        }

        private static string GetFullFilePath(string directory, string filePath)
        {
            // Creates any missing subfolders named by the relative default path, so
            // File.WriteAllText does not fail on a missing directory.
            var fullPath = Path.Combine(directory, filePath);
            var dirName = Path.GetDirectoryName(fullPath);
            if (string.IsNullOrEmpty(dirName))
            {
                return null;
            }

            if (! Directory.Exists(dirName))
            {
                var dirInfo = Directory.CreateDirectory(dirName);
            }
            return fullPath;
        }

        /// <summary>
        /// Resets the width and height, and sets the data fields related to the imported data to their 
        /// default null states.
        /// </summary>
        public void ClearImportedData()
        {
            // Resets everything an import filled in, so a new import starts from zero dimensions
            // and no containers. DataOrigin, parse settings, custom meta data and dimension flags
            // are kept.
            Width = 0;
            Height = 0;

            Builder.Containers = null;
            Builder.FieldContainers = null;
            Builder.FieldDataMatrices = null;
            Builder.Measurements = null;
            BaseMetaData = null;

            ImportConfig = null;
            ImportMethodUsed = null;

            CellsReference = null;
            SelectedCellsCount = 0;

            IsExcelFileImport = false;

            Builder.IsRack = false;
        }

        /// <summary>
        /// Updates the <see cref="ProtocolWizardSettings"/> to use the selected container type.
        /// </summary>
        public void SetContainerTypeSettings()
        {
            try
            {
                Settings.ContainerTypeSpecified = true;
                // A rack maps to the Multiple container type and anything else to Single. This
                // only changes the in-memory settings; UpdateUserSettings writes them to disk.
                Settings.ContainerType = !Builder.IsRack ? ContainerType.Single : ContainerType.Multiple;
            }
            catch (Exception e)
            {
                Logger.Write.Error("Unable to change the wizard settings.", e);
            }
        }

        internal IEnumerable<MetaData> GetAllMetaData()
        {
            IEnumerable<MetaData> baseMetaData = BaseMetaData ?? Enumerable.Empty<MetaData>();
            // Union drops duplicate entries, and base meta data is listed ahead of custom meta
            // data.
            return baseMetaData.Union(CustomMetaData ?? Enumerable.Empty<MetaData>());
        }
    }
}
