/*
 * Collects the state an import wizard builds up, such as plate size, imported containers, metadata
 * and import configuration, and turns it into a packed protocol file. Services are resolved once
 * in the constructor, and most methods read or change the shared ExportSettings builder.
 * CreateProtocolFile writes the assay XML, container data, run details, optional import
 * configuration, script, results naming and theme into a sandbox folder, packs that folder, and
 * copies the package to the target path. ConfigureImportPluginAsync reads ProtocolFilePath, so it
 * has a path only after a protocol file has been created. ResetImportState clears the
 * import-derived state so a new import can start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using NormeRex;
using NormeRex.Data;
using NormeRex.Data.Assays;
using NormeRex.Data.Import;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.ProtocolWizard;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.External;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Macro;
using NormeRex.PlugIns.Packages;
using Container = NormeRex.PlugIns.IDependencyContainer;
using Features = NormeRex.PlugIns.Licensing.Features;

namespace ImportWizard
{
	internal partial class ProtocolWizardStep : ImportWizardContextBase
	{
		/// <summary>
		/// Fallback limits, used when the settings give no positive limit.
		/// </summary>
		const int DefaultMatrixCountLimit = 10;
		const int DefaultFieldMatrixCountLimit = 5;

		/// <summary>
		/// Subfolder of the per-call sandbox folder where protocol content is assembled before
		/// packing.
		/// </summary>
		const string ProtocolsFolderName = "Protocol";

		/// <summary>
		/// Resolved once in the constructor and read through the private properties below.
		/// </summary>
		readonly Container container;
		readonly ICommonSettings commonSettings;
		readonly ISandbox sandbox;
		readonly IAssayPackageManager assayPackageManager;
		readonly ILicenseFeatures licenseFeatures;
		readonly ISecurityManagerClient enhancedSecurity;
		readonly IProtectedFileOperations fileOperations;
		readonly IConfigurableProcess importPlugin;
		readonly IFileStorage fileStorage;
		readonly ILog log;

		readonly ProtocolWizardSettings wizardSettings;
		/// <summary>
		/// Shared export model resolved from the container; the import state and protocol output
		/// are both built from it.
		/// </summary>
		readonly ExportSettings builder;
		
		/// <summary>
		/// Zero means no plate size has been set yet; ResetImportState sets both values back to
		/// zero.
		/// </summary>
		int width, height;

		bool importPending;

		/// <summary>
		/// When null, ConfigureImportPluginAsync does nothing.
		/// </summary>
		FolderPollConfigurationSource externalConfigurationSource;

		MetaData[] baseMetaData;
		MetaDataData[] certificationMetaData;
		/// <summary>
		/// Null means no import was recorded, and AddDataToArd then adds no user data to the run
		/// details.
		/// </summary>
		ImportMethod? importMethodUsed;
		
		bool launchProtocol;

		string protocolFilePath;
		DataOrigin dataOrigin;

		Import mappingData;
		Dictionary<SampleInfo, double> exampleMeasurements;
		FilePath resultsNaming;

		string requestedProtocolName;

		public ProtocolWizardStep(Container container)
		{
			if (container == null)
			{
				throw new ArgumentNullException(nameof(container));
			}

			this.container = container;

			// commonSettings has to be assigned before the CommonSettings property is read below.
			commonSettings  = container.Resolve<ICommonSettings>();
			sandbox         = container.Resolve<ISandbox>();
			assayPackageManager = container.Resolve<IAssayPackageManager>();
			licenseFeatures     = container.Resolve<ILicenseFeatures>();
			enhancedSecurity    = container.Resolve<ISecurityManagerClient>();
			fileOperations      = container.Resolve<IProtectedFileOperations>();
			importPlugin        = container.Resolve<IConfigurableProcess>();
			fileStorage         = container.Resolve<IFileStorage>();
			log                 = container.Resolve<ILog>();

			// A missing wizard settings object stops construction with FileNotFoundException.
			this.wizardSettings = CommonSettings.ProtocolWizardSettings ?? throw new FileNotFoundException(
				                      "File pws.config.xml is missing or inaccessible.");

			builder = container.Resolve<ExportSettings>();
		}

		private Container Container => container;
		private ICommonSettings CommonSettings => commonSettings;
		private ISandbox Sandbox => sandbox;
		private IAssayPackageManager AssayPackageManager => assayPackageManager;
		private ILicenseFeatures LicenseFeatures => licenseFeatures;
		private ISecurityManagerClient EnhancedSecurity => enhancedSecurity;
		private IProtectedFileOperations FileOperations => fileOperations;
		private IConfigurableProcess ImportPlugin => importPlugin;
		private IFileStorage FileStorage => fileStorage;
		private ILog Log => log;

		public ProtocolWizardSettings Settings => wizardSettings;
		public ExportSettings Builder => builder;

		public override DataType TargetDataType => DataType.Measurements;

		public int Width
		{
			get { return width; } 
			set { width = value; }
		}

		public int Height
		{
			get { return height; } 
			set { height = value; }
		}

		public bool HasWidth => Width > 0;

		public bool IsImportPending
		{
			get { return importPending; } 
			set { importPending = value; }
		}

		public FolderPollConfigurationSource ExternalConfigurationSource
		{
			get { return externalConfigurationSource; }
			set { externalConfigurationSource = value; }
		}

		public MetaData[] BaseMetaData
		{
			get { return baseMetaData; }
			set { baseMetaData = value; }
		}

		/// <summary>
		/// Never null, unlike BaseMetaData.
		/// </summary>
		public MetaData[] MetaData => BaseMetaData ?? Array.Empty<MetaData>();

		public MetaDataData[] CertificationMetaData
		{
			get { return certificationMetaData; }
			set { certificationMetaData = value; }
		}

		public ImportMethod? ImportMethodUsed
		{
			get { return importMethodUsed; }
			set { importMethodUsed = value; }
		}

		public bool ShouldLaunchProtocol
		{
			get { return launchProtocol; }
			set { launchProtocol = value; }
		}

		public string ProtocolFilePath
		{
			get { return protocolFilePath; } 
			// Set only by CreateProtocolFile, after the package has been copied to its target.
			private set { protocolFilePath = value; }
		}
		
		public DataOrigin DataOrigin
		{
			get { return dataOrigin; } 
			set { dataOrigin = value; }
		}

		public Import ImportConfig
		{
			get { return mappingData; } 
			set { mappingData = value; }
		}

		/// <summary>
		/// Rebuilt on each access from the current builder state and plate size.
		/// </summary>
		public override SupportedMeasurements Measurements => BuildSupportedMeasurements();

		public Dictionary<SampleInfo, double> ExampleMeasurements
		{
			get { return exampleMeasurements; }
			set { exampleMeasurements = value; }
		}

		public FilePath ResultsNaming
		{
			get { return resultsNaming; }
			set { resultsNaming = value; }
		}

		public string RequestedProtocolName
		{
			get { return requestedProtocolName; }
			set { requestedProtocolName = value; }
		}

		public SupportedMeasurements BuildSupportedMeasurements()
		{
			// When measurements exist, the supported set is the measurement matrices joined with
			// any field matrices (Union drops duplicates). Otherwise every measurement is allowed
			// for the current size.
			return Builder.Measurements != null
				? new SupportedMeasurements(
					Builder.MeasurementMatrices.Union(Builder.FieldDataMatrices ?? Enumerable.Empty<Matrix>()).ToArray(), 
					Width, 
					Height,
					Builder.UsePlexContainers, 
					Builder.IsRack)
				: SupportedMeasurements.GetUnrestricted(Width, Height, Builder.UsePlexContainers, Builder.IsRack);
		}

		public bool IsNumericalMatrixLimitExceeded()
		{
			// The configured limit counts only when it is marked specified and is positive. For
			// example, a specified limit of 20 with 12 matrices gives false, while no limit with
			// 12 matrices falls back to 10 and gives true. Builder.Measurements must be set.
			int limit = (Settings?.Report?.MatrixLimitSpecified ?? false)
				? Settings.Report.MatrixLimit
				: 0;

			return Builder.Measurements.Length > (limit > 0 ? limit : DefaultMatrixCountLimit);
		}

		public bool IsFieldMatrixLimitExceeded()
		{
			int limit = (Settings?.Report?.FieldLimitSpecified ?? false)
				? Settings.Report.FieldLimit
				: 0;

			// The lifted comparison gives false when there are no field matrices at all.
			return Builder.FieldDataMatrices?.Length > (limit > 0 
				       ? limit 
				       : DefaultFieldMatrixCountLimit);
		}

		public void SaveSettings()
		{
			CommonSettings.Save(Settings, true);
		}

		/// <summary>
		/// Clears the Default flag on every settings sample type first, then sets it on those whose
		/// Id matches a builder sample type. Builder types with no matching settings entry are
		/// ignored, and swapping the two steps would wipe the enabled flags.
		/// </summary>
		public void ResetSampleTypeDefaults()
		{
			DefaultDisabled(Settings.SampleTypes);
			DefaultEnabled(Builder.SampleTypes);

			void DefaultDisabled(ProtocolWizardSettingsSampleType[] types)
			{
				for (int i = 0; i < types.Length; i++)
				{
					var stype = types[i];

					stype.DefaultSpecified = true;
					stype.Default = false;
				}
			}

			void DefaultEnabled(SampleType[] types)
			{
				for (int i = 0; i < types.Length; i++)
				{
					SampleType stype = types[i];
					ProtocolWizardSettingsSampleType current = Settings.SampleTypes.FirstOrDefault(s => s.Id.Equals(stype.Id));

					if (current != null)
					{
						current.DefaultSpecified = true;
						current.Default = true;
					}
				}
			}
		}

		/// <summary>
		/// Throws if the target path or the builder name is empty. Returns the target path once the
		/// package has been copied there.
		/// </summary>
		public string CreateProtocolFile(string targetProtocolPath, IAssayData target, IHasCreationDate automationDetails)
		{
			if (String.IsNullOrEmpty(targetProtocolPath))
			{
				throw new ArgumentException("Argument is null or empty.", nameof(targetProtocolPath));
			}

			if (String.IsNullOrEmpty(Builder.Name))
			{
				throw new Exception("Unable to create a protocol file without a name.");
			}

			// Stored on the builder so they are in place when CreateAssay runs.
			Builder.NumericalMatrixNumberExceedsLimit = IsNumericalMatrixLimitExceeded();
			Builder.FieldMatrixNumberExceedsLimit = IsFieldMatrixLimitExceeded();

			assay assay = Builder.CreateAssay();

			// Named from the target file name without extension, passed through ReduceTo(8). For
			// example, MyProtocol.assay-protocol gives a name built from MyProtocol.
			string assayFileName = $"{Path.GetFileNameWithoutExtension(targetProtocolPath).ReduceTo(8)}.assay.xml";
			string baseTempPath = null;

			try
			{
				// A fresh unique folder under the sandbox root keeps separate calls from sharing
				// files.
				baseTempPath = Path.Combine(Sandbox.Root, ShortGuid.NewGuid().ToString());

				string tempPath = Path.Combine(baseTempPath, ProtocolsFolderName);

				DirectoryInfo tempInfo = Directory.CreateDirectory(tempPath);

				bool x = ModelSerializer.SerializeToFile(assay, Path.Combine(tempPath, assayFileName));
				// Returns the formatted container text, which CreateOtherData uses as the default
				// raw and field data.
				string con = CreateContainers(assay, tempPath);
				string fCon = CreateFieldContainers(assay, tempPath);

				CreateOtherData(assay, con, fCon, tempPath);
				// Import configuration, results naming and theme are optional and each one adds
				// files only when its input is present.
				AddExternalConfiguration(tempPath);
				AddResultsNaming(tempPath);
				AddTheme(tempPath);

				// The package is written in the base folder, outside the Protocol folder that gets
				// packed.
				string ap = Path.Combine(baseTempPath, $"{ShortGuid.NewGuid()}.assay-protocol");

				AssayPackageManager.Pack(tempPath, ap);
				AddAutomationLog(Path.GetFileName(targetProtocolPath), target, automationDetails);

				FileOperations.Copy(ap, targetProtocolPath, false, true);
				ProtocolFilePath = targetProtocolPath;

				return targetProtocolPath;
			}
			finally
			{
				// Runs on success and on failure, so the sandbox folder is removed after the copy
				// or after an error.
				FileStorage.DeleteFolder(baseTempPath);
			}
		}

		private void AddAutomationLog(string protocolName, IAssayData target, IHasCreationDate automationDetails)
		{
			// The source log name comes from the automation creation date formatted with a 12-hour
			// clock. The log is renamed to the protocol file name. A missing log is skipped, and
			// copy or delete errors are only logged.
			var original = Path.Combine(target.ScriptsLogsFolderPath, $"npw-import-{automationDetails.CreationDate:yyyy-MM-dd hh_mm_ss}.script.log");

			if (!File.Exists(original))
			{
				return;
			}

			try
			{
				var newPath = Path.Combine(target.ScriptsLogsFolderPath, $"{protocolName}.script.log");
				File.Copy(original, newPath, true);
				File.Delete(original);
			}
			catch (Exception e)
			{
				Log.Error("Unable to replace log file. " + original, e);
			}
		}

		/// <summary>
		/// Writes the results naming file only when one has been set.
		/// </summary>
		void AddResultsNaming(string tempPath)
		{
			if (ResultsNaming != null)
			{
				string resultsFile = Path.Combine(tempPath, "ResultsNaming.filepath.xml");

				ModelSerializer.SerializeToFile(ResultsNaming, resultsFile);
			}
		}

		void CreateOtherData(assay assay, string containersFile, string fieldContainersFile, string tempPath)
		{
			// The run details are built from the configuration, filled with import data, and saved
			// as default.assayRunDetails.xml.
			AssayRunDetails ard = CreateDefaultArd(assay, containersFile, fieldContainersFile);

			AddDataToArd(ard);

			string ardPath = Path.Combine(tempPath, "default.assayRunDetails.xml");
			ModelSerializer.SerializeToFile(ard, ardPath);
		}

		AssayRunDetails CreateDefaultArd(assay assay, string containersFile, string fieldContainersFile)
		{
			AssayConfiguration cfg = CreateConfiguration(assay, containersFile, fieldContainersFile);

			return new AssayRunDetailsBuilder(cfg, CreateTransformValues(cfg)).Build();
		}

		Dictionary<ITransformParameterHeader, string[]> CreateTransformValues(AssayConfiguration assayConfiguration)
		{
			// Without a sample ID type no transform values are passed. Otherwise a single
			// sample-ID parameter table is built.
			if (Builder.SampleIdType == null)
			{
				return null;
			}

			ParamTableDetails paramTableDetails = ParamTableDetails.CreateSampleIds(Builder.SampleIdType);

			return new TransformParametersBuilder(assayConfiguration).Build(new ITransformParameterHeader[] { paramTableDetails });
		}

		AssayConfiguration CreateConfiguration(assay assay, string containersFile, string fieldContainersFile)
		{
			ConfigParameters parameters = AssayDataHelpers.LoadConfigParameters(assay);

			// Both defaults receive the formatted container text produced by CreateContainers and
			// CreateFieldContainers.
			parameters.DefaultRawData = containersFile;
			parameters.DefaultFieldData = fieldContainersFile;

			return AssayConfiguration.Create(parameters, Measurements, Builder.Containers, containersFile);
		}

		void AddDataToArd(AssayRunDetails ard)
		{
			// User data is filled only when an import method was recorded.
			if (!ImportMethodUsed.HasValue)
			{
				return;
			}

			ard.Assay.UserData.RawData.Meta = CreateRawDataMeta();
			ard.Assay.UserData.Flagged = RunDetailsHelpers.SerializeFlaggedPositions(Builder.Containers);
			ard.Assay.UserData.FlaggedPoints = RunDetailsHelpers.SerializeFlaggedPoints(Builder.Containers);
			ard.Assay.UserData.ContainerIDs = CreateContainerIds();
			ard.Assay.UserData.RawData.CertificationMetaData = CertificationMetaData;
			// Both the value and its Specified flag get the same result, which is true only when
			// enhanced security is on and the operation that requires certification is allowed.
			ard.Assay.UserData.AnalysisOptions.IsImportFileCertified = ard.Assay.UserData.AnalysisOptions.IsImportFileCertifiedSpecified =
				EnhancedSecurity.IsEnabled && EnhancedSecurity.CanPerformOperation(Operations.ImportMeasurementRequiresCertification, false, false);
		}

		AssayRunDetailsAssayUserDataContainer[] CreateContainerIds()
		{
			string[] ids = Builder.ContainerIDs;

			// Null container IDs give a null array.
			return ids?.Select(id => new AssayRunDetailsAssayUserDataContainer
			{
				Name = id
			}).ToArray();
		}

		MetaDataData[] CreateRawDataMeta()
		{
			// Copies the name and value of each metadata entry; null metadata gives an empty
			// array.
			IEnumerable<MetaData> meta = BaseMetaData ?? Enumerable.Empty<MetaData>();

			return meta.Select(d => new MetaDataData { ShortName = d.ShortName, LongName = d.LongName, Value = d.Value }).ToArray();
		}

		public string GenerateUniqueProtocolPath(string protocolFolder, string fileName = null, bool? makeUnique = default)
		{
			// When the caller gives no choice, uniqueness is on only if no file name was passed.
			// For example, GenerateUniqueProtocolPath(folder) makes the builder name unique, while
			// passing "Run1" keeps it as it is.
			makeUnique = makeUnique ?? String.IsNullOrEmpty(fileName);
			string baseName = SanitizeFileName(fileName ?? Builder.Name);

			if (String.IsNullOrEmpty(baseName))
			{
				throw new Exception("Unable to create a protocol file without a name.");
			}

			return FileOperations.Execute(destDir =>
				Paths.GenerateUnique(destDir, 
					baseName, 
					".assay-protocol", 
					makeUnique ?? false), 
				protocolFolder);
		}

		public string SanitizeFileName(string fileName)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException(nameof(fileName));
			}

			// Each invalid file-name character becomes a separator, so " a/b " gives "a-b", and
			// two invalid characters in a row give two dashes.
			return String.Join("-", fileName.Trim().Split(Path.GetInvalidFileNameChars()));
		}

		void AddExternalConfiguration(string tempPath)
		{
			if (ImportConfig == null)
			{
				return;
			}

			// Runs first because it rewrites ScriptFilePath to a package-relative path, and that
			// path must be in the configuration serialized below.
			AddMisScriptFile(tempPath);

			string fileName = $"{Builder.MeasurementsFolderName}.import.xml";
			string full = Path.Combine(tempPath, fileName);

			ModelSerializer.SerializeToFile(ImportConfig, full);
		}

		/// <summary>
		/// Applies only to script imports whose script file exists. It copies the script, plus any
		/// satellite assembly that is found, into an MIS subfolder. On failure the error is logged
		/// and ScriptFilePath keeps its original value, because the reassignment is the last step.
		/// </summary>
		void AddMisScriptFile(string tempPath)
		{
			if (ImportConfig.Method != ImportMethod.Script)
			{
				return;
			}

			string misPath = ImportConfig.ScriptFilePath;

			if (!File.Exists(misPath))
			{
				return;
			}

			const string misFolderName = "MIS";

			string fileName = Path.Combine(misFolderName, Path.GetFileName(misPath));

			try
			{
				string full = Path.Combine(tempPath, fileName);

				string directory = Path.GetDirectoryName(full);

				if (!Directory.Exists(directory))
				{
					DirectoryInfo directoryInfo = Directory.CreateDirectory(directory);
				}

				File.Copy(misPath, full);

				if (ResolveMISSatelliteAssembly(misPath, out string satellite))
				{
					var satelliteFileName = Path.GetFileName(satellite);
					var copyTo = Path.Combine(directory, satelliteFileName);
					File.Copy(satellite, copyTo);
				}

				ImportConfig.ScriptFilePath = fileName;
			}
			catch (Exception e)
			{
				Log.Error($"Unable to add MIS script file {misPath} to a protocol temporary folder ({tempPath}). " +
				          $"Protocol name: {Builder.Name}", e);
			}
		}

		public async Task ConfigureImportPluginAsync()
		{
			if (ExternalConfigurationSource == null)
			{
				return;
			}

			// The configuration is looked up by the created protocol path, and an invalid plugin
			// response is raised as an exception with the plugin's message.
			IProcessConfiguration settings = ExternalConfigurationSource.GetConfiguration(ProtocolFilePath);
			Response response = await ImportPlugin.Configure(settings, false);

			if (!response.IsValid)
			{
				throw new Exception(response.ErrorMessage);
			}
		}

		string CreateContainers(assay a, string tempPath)
		{
			// The text is written to disk only when PrepareFilePath returns a path, but it is
			// returned either way.
			string path = PrepareFilePath(tempPath, Builder.DefaultRawDataPath);

			SupportedMeasurements measurements = new SupportedMeasurements(a);
			string source = Builder.Containers.Format(measurements, false, ExportType.PreciseInvariant, false);

			if (!String.IsNullOrEmpty(path))
			{
				File.WriteAllText(path, source, Encoding.UTF8);
			}

			return source;
		}

		string CreateFieldContainers(assay a, string tempPath)
		{
			// No field containers gives an empty string, which becomes the default field data.
			if (Builder.FieldContainers == null)
			{
				return String.Empty;
			}

			string path = PrepareFilePath(tempPath, Builder.DefaultFieldDataPath);

			SupportedMeasurements measurements = new SupportedMeasurements(a);
			string source = Builder.FieldContainers.Format(measurements, false);

			if (!String.IsNullOrEmpty(path))
			{
				File.WriteAllText(path, source, Encoding.UTF8);
			}

			return source;
		}

		void AddTheme(string baseTempPath)
		{
			// Writes the embedded logo to the builder's logo path only when the
			// ThemeableApplications feature is licensed and that path resolves.
			if (!LicenseFeatures.HasFeature(Features.ThemeableApplications))
			{
				return;
			}

			string iconFile = PrepareFilePath(baseTempPath, Builder.LogoPath);

			if (String.IsNullOrEmpty(iconFile))
			{
				return;
			}

			Assembly assembly = Assembly.GetExecutingAssembly();
			string path = $"{assembly.GetName().Name}.Assets.normerex.png";

			using (Stream resource = assembly.GetManifestResourceStream(path))
			using (FileStream fs = File.Open(iconFile, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				if (resource == null)
				{
					return;
				}

				resource.CopyTo(fs);
			}
		}

		/// <summary>
		/// Returns null when the combined path has no directory part, and otherwise creates the
		/// directory if needed. For example, "tmp\Protocol" with "data\raw.csv" creates
		/// tmp\Protocol\data. A rooted filePath replaces basePath entirely in Path.Combine.
		/// </summary>
		static string PrepareFilePath(string basePath, string filePath)
		{
			string file = Path.Combine(basePath, filePath);
			string directory = Path.GetDirectoryName(file);

			if (String.IsNullOrEmpty(directory))
			{
				return null;
			}

			if (!Directory.Exists(directory))
			{
				DirectoryInfo di = Directory.CreateDirectory(directory);
			}

			return file;
		}

		/// <summary>
		/// Clears the plate size, containers, matrices, metadata and import configuration so a new
		/// import starts empty. CellsReferences belongs to the base context.
		/// </summary>
		public void ResetImportState()
		{
			Width = 0;
			Height = 0;

			Builder.Containers = null;
			Builder.FieldContainers = null;
			Builder.FieldDataMatrices = null;
			Builder.Measurements = null;

			BaseMetaData = null;

			ImportConfig = null;
			ImportMethodUsed = null;
			CellsReferences = null;

			Builder.IsRack = false;

			// Forces a full collection after the references to the imported data have been
			// dropped.
			GC.Collect();
		}

		public void SyncContainerType()
		{
			try
			{
				Settings.ContainerTypeSpecified = true;
				// Rack builders map to the rack container type and all others to microplate.
				// Failures are logged rather than thrown.
				Settings.ContainerType = Builder.IsRack
					? ContainerType.Rack
					: ContainerType.Microplate;
			}
			catch (Exception e)
			{
				Log.Error("Unable to change the wizard settings.", e);
			}
		}
	}
}
