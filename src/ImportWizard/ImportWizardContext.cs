/*
 * Shared state for the import wizard steps: the import target, metadata configuration, last import
 * result and flags, added to the settings kept by ImportWizardContextBase. RunImport builds a
 * Cells or ParseCells configuration from the current selections and runs the import manager on the
 * file selection. After a successful result, SaveImportConfiguration serialises an Import
 * description into the package. For MIS imports it first copies the script and any satellite
 * assembly in. CreateImportSummary wraps the target, result and first source file.
 */
using System;
using System.IO;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Desktop.DataImport;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
namespace ImportWizard
{
	internal class ImportWizardContext: ImportWizardContextBase
	{
		private readonly PackageContent _package;
		private readonly IAssayConfiguration _assayConfiguration;
		private readonly IImportManager _importManager;
		private readonly ILog _log;
		private IImportTarget _target;
		private Import _predefinedImportSettings;
		private ImportMeta[] _metaConfig;
		private IImportResult _result;
		private bool _keepExistingConfiguration;
		private bool _performCalculation;
		/// <summary>
		/// All four dependencies are required; a null argument throws ArgumentNullException.
		/// </summary>
		public ImportWizardContext(PackageContent packageContent, IAssayConfiguration assayConfiguration, IImportManager importManager, ILog log)
		{
			_package = packageContent ?? throw new ArgumentNullException(nameof(packageContent));
			_assayConfiguration = assayConfiguration ?? throw new ArgumentNullException(nameof(assayConfiguration));
			_importManager = importManager ?? throw new ArgumentNullException(nameof(importManager));
			_log = log ?? throw new ArgumentNullException(nameof(log));
		}

		private PackageContent Package =>
			_package;

		private IAssayConfiguration AssayConfiguration =>
			_assayConfiguration;

		private IImportManager ImportManager =>
			_importManager;

		private ILog Log =>
			_log;

		public IImportTarget Target
		{
			get =>
				_target;
			set =>
				_target = value;
		}

		/// <summary>
		/// Target must be assigned first; with a null target this throws NullReferenceException.
		/// </summary>
		public override DataType TargetDataType =>
			Target.DataType;

		public bool IsTargetMeasurements =>
			TargetDataType == DataType.Measurements;

		public override SupportedMeasurements Measurements =>
			AssayConfiguration.SupportedMeasurements;

		public Import PredefinedImportSettings
		{
			get =>
				_predefinedImportSettings;
			set =>
				_predefinedImportSettings = value;
		}

		public ImportMeta[] MetaConfig
		{
			get =>
				_metaConfig;
			set =>
				_metaConfig = value;
		}

		public IImportResult Result
		{
			get =>
				_result;
			set =>
				_result = value;
		}

		public bool KeepExistingConfiguration
		{
			get =>
				_keepExistingConfiguration;
			set =>
				_keepExistingConfiguration = value;
		}

		public bool PerformCalculation
		{
			get =>
				_performCalculation;
			set =>
				_performCalculation = value;
		}

		public IImportResult RunImport()
		{
			// Uses the target's data type and a configuration built from the current cell and
			// parse settings.
			return ImportManager.Import(FileSelection, CreateImportConfiguration(), Target.DataType, false, false);
		}

		public void SaveImportConfiguration(ImportDataOrigin? origin = null, string path = null)
		{
			var result = Result;
			// Saving needs a successful import, because CreateImport reads the method details from
			// Result.
			if (result == null || !result.Success)
			{
				throw new Exception("Import configuration is not available.");
			}
			Log.Debug("Building an import configuration file.");
			var import = CreateImport();
			// Origin and path are written only when an origin is given; a path on its own is
			// ignored.
			if (origin.HasValue)
			{
				import.Data = new ImportData
				{
					Origin = origin.Value,
					Path = path
				};
			}
			// Example: a target named Assay1 gives the package entry Assay1.import.xml.
			var fileName = Target.ImportTargetName + ".import.xml";
			var content = ModelSerializer.SerializeToString<Import>(import);
			Package.AddOrUpdateProtocolContent(fileName, content);
		}

		private Import CreateImport()
		{
			var import = new Import
			{
				Description = Result.ImportedMethodDescription,
				Method = Result.ImportedMethod,
				Implementation = Result.ImportedMethodImplementation,
				ScriptFilePath = Result.ScriptFilePath,
				CellsReference = CellsRange,
				CellsReferences = CellsReferences,
				CellsMeta = MetaConfig,
				ParseSettings = ParseSettings,
				ListParseSettings = ListParseSettings
			};
			// For MIS imports, the script path is replaced by its path inside the package, so the
			// saved configuration points at the packaged copy.
			if (Result.ImportedMethod == ImportMethod.MIS)
			{
				import.ScriptFilePath = AddScriptToPackage();
			}
			return import;
		}

		private string AddScriptToPackage()
		{
			var scriptFilePath = Result.ScriptFilePath;
			// A missing script file is logged and its original path kept, so saving still
			// completes.
			if (!File.Exists(scriptFilePath))
			{
				Log.Error("MIS import completed successfully, but a script file path is not valid (\"" + scriptFilePath + "\").");
				return scriptFilePath;
			}
			// Example: a script at C:\scripts\s1.mis is stored as MIS\s1.mis.
			var packagePath = Path.Combine("MIS", Path.GetFileName(scriptFilePath));
			try
			{
				var script = File.ReadAllText(scriptFilePath);
				Package.AddOrUpdateProtocolContent(packagePath, script);
				string assemblyPath = null;
				// When ResolveMISSatelliteAssembly reports an assembly path, its bytes are stored
				// next to the script in the MIS folder.
				if (ResolveMISSatelliteAssembly(scriptFilePath, out assemblyPath))
				{
					var assembly = File.ReadAllBytes(assemblyPath);
					var assemblyPackagePath = Path.Combine("MIS", Path.GetFileName(assemblyPath));
					Package.AddOrUpdateProtocolContent(assemblyPackagePath, assembly);
				}
				return packagePath;
			}
			catch (Exception ex)
			{
				Log.Error("Unable to add MIS script file " + scriptFilePath + " to a protocol " + Package.GetOriginalPath(), ex);
				return scriptFilePath;
			}
		}

		public ImportConfiguration CreateImportConfiguration()
		{
			// When IsExcelFileImport is true the Cells method is used; otherwise ParseCells, which
			// also uses the parse settings.
			var method = IsExcelFileImport ? ImportMethod.Cells : ImportMethod.ParseCells;
			var settings = CreateMethodSettings(method);
			return new ImportConfiguration(method, settings, false);
		}

		private ImportMethodSettings CreateMethodSettings(ImportMethod method)
		{
			switch (method)
			{
				case ImportMethod.Cells:
					// A CellsReferences selection takes precedence; without it the single
					// CellsRange form is used.
					return CellsReferences != null
						? ImportMethodSettings.Cells(CellsReferences, MetaConfig)
						: ImportMethodSettings.CellsLegacy(CellsRange, MetaConfig);
				case ImportMethod.ParseCells:
					return CellsReferences != null
						? ImportMethodSettings.ParseCells(ParseSettings, CellsReferences, MetaConfig)
						: ImportMethodSettings.ParseCellsLegacy(ParseSettings, CellsRange, MetaConfig);
				default:
					// Not reached from CreateImportConfiguration, which passes only Cells or
					// ParseCells.
					return ImportMethodSettings.Default;
			}
		}

		public IImportSummary CreateImportSummary()
		{
			// Only the first or single selected file is reported as the summary source.
			var sourceFile = FileSelection.GetFirstOrSingle();
			return new ImportSummary2(Target, Result, sourceFile);
		}

		/// <summary>
		/// Method and Measurements read from the stored result on each access, so a null result
		/// throws there.
		/// </summary>
		private class ImportSummary2: IImportSummary
		{
			private readonly IImportResult _importResult;
			private readonly IFile _sourceFile;
			private readonly IImportTarget _target;
			public ImportSummary2(IImportTarget target, IImportResult importResult, IFile sourceFile)
			{
				_target = target;
				_importResult = importResult;
				_sourceFile = sourceFile;
			}

			private IImportResult ImportResult =>
				_importResult;

			public IFile SourceFile =>
				_sourceFile;

			public IImportTarget Target =>
				_target;

			public ImportMethod Method =>
				ImportResult.ImportedMethod;

			public SupportedMeasurements Measurements =>
				ImportResult.Measurements;
		}
	}
}
