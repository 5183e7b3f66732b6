/*
 * Keeps an opened assay package, either a protocol or a results package, as unpacked working
 * folders inside a sandbox, and saves, versions and repacks them. The public constructor resolves
 * a relative path against the entry assembly's folder, copies the file into the sandbox, migrates
 * and unpacks it, then sets Protocol or Results; opening results also loads the protocol stored in
 * the results' NUV or latest version. A current version folder (CVF) under the sandbox root is the
 * staging area: run details and the repacked protocol are written there, and
 * AppendCalculatedVersion or CopyCVFContentToNUV copy it into a numbered or NUV version folder.
 * Edits clear the two persisted flags and saves set them, every Protocol assignment is handed to
 * the observable behind Subscribe, and PackagePathsUpdated fires when package paths change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using NormeRex;
using NormeRex.Data;
using NormeRex.Desktop.Migration;
using NormeRex.Desktop.Performance;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Packages;

namespace NormeRex.Desktop.Analysis.Package
{
	/// <summary>
	/// Dispose and the finalizer both dispose the Results and Protocol packages; the _disposed flag
	/// makes a second Dispose call do nothing.
	/// </summary>
	public class PackageContent : MarshalByRefObject, IAssayPackageContent, NormeRex.PlugIns.IObservable<IAssayPackageProtocol>, IDisposable, IAssayPackageOperations
	{
		private const string cvf = "CVF";
		private const string templatesFolderName = "Templates";
		private bool _disposed;
		private readonly IDependencyContainer _container;
		private readonly ISandbox _sandbox;
		private readonly IAssayPackageManager _assayPackageManager;
		private readonly IProtectedFileOperations _fileOperations;
		private readonly ISecurityManagerClient _enhancedSecurity;
		private readonly PerformanceMetricCollector _performanceMetricCollector;
		private readonly AssayPackageMigrator _packageMigrator;
		private readonly IFileStorage _fileStorage;
		private readonly IFileSystem _fileSystem;
		private readonly IRecentItems _recentItems;
		private readonly ILog _log;
		/// <summary>
		/// Backs Subscribe; the Protocol setter passes each new protocol to it through
		/// TrackProtocol.
		/// </summary>
		private readonly Observable<IAssayPackageProtocol> _observable = new Observable<IAssayPackageProtocol>();
		/// <summary>
		/// Set only when the opened file itself was a protocol; LoadResultsPackage reloads the
		/// protocol from the results only while this is false.
		/// </summary>
		private bool _isOpenedAsProtocol;
		private bool _isProtocolPackagePersisted;
		private IAssayPackageProtocol _protocol;
		private string _originalProtocolPath;
		private bool _isResultsPackagePersisted;
		private IAssayPackageResults _results;
		private string _originalResultsPath;
		/// <summary>
		/// Fixed path Templates\Template.docx under the sandbox root, used as the working copy of
		/// the protocol's report template.
		/// </summary>
		private readonly string _reportTemplateDocxTemporaryPath;
		/// <summary>
		/// Sandbox root plus "CVF"; the staging folder that version folders are filled from.
		/// </summary>
		private readonly string _currentVersionFolder;
		/// <summary>
		/// Cached results file path; GetResultsFilePath fills it when empty, and saving or opening
		/// results sets it to the real file path.
		/// </summary>
		private string _estimatedResultsPath;
		public event EventHandler PackagePathsUpdated;

		/// <summary>
		/// Order matters: the path is resolved and checked before anything is copied, and the
		/// package must be unpacked before ProcessLoadedAssayPackage decides whether it is a
		/// protocol or results.
		/// </summary>
		public PackageContent(IDependencyContainer container, string sourceFilePath) : this(container)
		{
			sourceFilePath = VerifySourceFilePathFormat(sourceFilePath);

			ValidateFileExists(sourceFilePath);

			IAssayPackage assayPackage = LoadAssayPackage(sourceFilePath);

			ProcessLoadedAssayPackage(assayPackage, sourceFilePath);

			_reportTemplateDocxTemporaryPath = GetTempReportTemplateFilePath();
		}

		/// <summary>
		/// Resolves every service once from the container; Container and Sandbox are used here, so
		/// the resolved fields are assigned before the public constructor's body runs.
		/// </summary>
		private PackageContent(IDependencyContainer container)
		{
			IDependencyContainer parsedContainer = (container);
			if (container == null)

				throw new ArgumentNullException(nameof(container));

			_container = parsedContainer;
			_sandbox = Container.Resolve<ISandbox>();
			_assayPackageManager = Container.Resolve<IAssayPackageManager>();
			_fileOperations = Container.Resolve<IProtectedFileOperations>();
			_enhancedSecurity = Container.Resolve<ISecurityManagerClient>();
			_performanceMetricCollector = Container.Resolve<PerformanceMetricCollector>();
			_packageMigrator = Container.Resolve<AssayPackageMigrator>();
			_currentVersionFolder = Path.Combine(Sandbox.Root, cvf);
			_fileStorage = Container.Resolve<IFileStorage>();
			_fileSystem = Container.Resolve<IFileSystem>();
			_recentItems = Container.Resolve<IRecentItems>();
			_log = Container.Resolve<ILog>();
		}

		#region Properties

		/// <summary>
		/// Resolved on each access rather than stored in a field.
		/// </summary>
		private IResultsNamingProvider ResultsNamingProvider => Container.Resolve<IResultsNamingProvider>();
		private Observable<IAssayPackageProtocol> ObservableProtocol => _observable;
		private IDependencyContainer Container => _container;
		private ISandbox Sandbox => _sandbox;
		private IAssayPackageManager AssayPackageManager => _assayPackageManager;
		private IProtectedFileOperations FileOperations => _fileOperations;
		private ISecurityManagerClient EnhancedSecurity => _enhancedSecurity;
		private PerformanceMetricCollector PerformanceMetricCollector => _performanceMetricCollector;
		private AssayPackageMigrator PackageMigrator => _packageMigrator;
		private IFileStorage FileStorage => _fileStorage;
		private IFileSystem FileSystem => _fileSystem;
		private IRecentItems RecentItems => _recentItems;
		private ILog Log => _log;
		public bool IsOpenedAsProtocol
		{
			get => _isOpenedAsProtocol;
			private set => _isOpenedAsProtocol = value;
		}

		public bool IsProtocolPackagePersisted
		{
			get => _isProtocolPackagePersisted;
			private set => _isProtocolPackagePersisted = value;
		}

		public IAssayPackageProtocol Protocol
		{
			get => _protocol;
			private set
			{
				_protocol = value;
				TrackProtocol(_protocol);
			}
		}

		public string OriginalProtocolPath
		{
			get => _originalProtocolPath;
			private set => _originalProtocolPath = value;
		}

		public bool IsResultsPackagePersisted
		{
			get => _isResultsPackagePersisted;
			private set => _isResultsPackagePersisted = value;
		}

		public IAssayPackageResults Results
		{
			get => _results;
			private set => _results = value;
		}

		public string OriginalResultsPath
		{
			get => _originalResultsPath;
			private set => _originalResultsPath = value;
		}

		public string ReportTemplateDocxTemporaryPath => _reportTemplateDocxTemporaryPath;

		/// <summary>
		/// Falls back in turn: the original protocol file name, then the protocol file of the
		/// latest results version, then that of the NUV version; Path.GetFileName returns null for
		/// a null path, which triggers each fallback, and "" is returned when no NUV exists.
		/// </summary>
		public string ProtocolName
		{
			get
			{
				string name = Path.GetFileName(OriginalProtocolPath);
				if (name == null)
				{
					name = Path.GetFileName(Results.Latest?.AssayProtocolFilePath);
					if (name == null)
					{
						if (!Results.NUV.Exists)
							return "";
						name = Path.GetFileName(Results.NUV.AssayProtocolFilePath);
					}
				}
				return name;
			}
		}

		public string CurrentVersionFolder => _currentVersionFolder;

		private string EstimatedResultsPath
		{
			get => _estimatedResultsPath;
			set => _estimatedResultsPath = value;
		}

		#endregion Properties

		#region Methods

		private void OnPackagePathsUpdated()
		{
			EventHandler handler = PackagePathsUpdated;

			if (handler == null)
				return;

			handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Checks the file the user opened or saved to when known, otherwise the sandbox copy the
		/// protocol was unpacked from.
		/// </summary>
		public bool IsProtocolReadonly()
		{
			string assayProtocolFilePath = OriginalProtocolPath ?? Protocol.SourceFilePath;
			return FileOperations.IsReadOnly(assayProtocolFilePath);
		}

		private string GetTempReportTemplateFilePath()
		{
			return Path.Combine(Sandbox.Root, templatesFolderName, "Template.docx");
		}

		/// <summary>
		/// A relative path is joined to the entry assembly's folder, so "pkg\a.assay-protocol" with
		/// the program in C:\App becomes C:\App\pkg\a.assay-protocol; a rooted path is returned
		/// unchanged.
		/// </summary>
		private string VerifySourceFilePathFormat(string sourceFilePath)
		{
			if (Path.IsPathRooted(sourceFilePath) == false)
			{
				sourceFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) ?? "", sourceFilePath);
			}

			return sourceFilePath;
		}

		private void ValidateFileExists(string sourceFilePath)
		{
			if (FileOperations.FileExists(sourceFilePath) == false)
			{
				throw new AnalysisInitializationException($"Assay package file does not exist at \"{sourceFilePath}\"");
			}
		}

		/// <summary>
		/// A NotImplementedException from unpacking becomes a NotSupportedException; any other
		/// failure is logged and wrapped in an AnalysisInitializationException with the original as
		/// inner exception.
		/// </summary>
		private IAssayPackage LoadAssayPackage(string sourceFilePath)
		{
			try
			{
				return ExtractAssayPackage(sourceFilePath);
			}
			catch (NotImplementedException exc)
			{
				Log.Error("Failed to unpack the assay package.", exc);
				throw new NotSupportedException("The package type is not supported.");
			}
			catch (Exception exc)
			{
				Log.Error($"Failed to unpack the assay package {sourceFilePath}.", exc);
				throw new AnalysisInitializationException($"Unable to load the package file {sourceFilePath}.", exc);
			}
		}

		/// <summary>
		/// Migration and unpacking work on the path returned by CopyToTemp, not on sourceFilePath;
		/// migration time is recorded under the "PackageMigration" metric.
		/// </summary>
		private IAssayPackage ExtractAssayPackage(string sourceFilePath)
		{
			string temporaryPath = FileOperations.CopyToTemp(sourceFilePath, Sandbox);
			Log.Debug($"UnPacking all files from: \"{sourceFilePath}\"");

            using (PerformanceMetricCollector.Start("PackageMigration"))
				PackageMigrator.Migrate(temporaryPath);

			return AssayPackageManager.UnPack(temporaryPath);
		}

		/// <summary>
		/// A package that is both kinds is treated as a protocol because that test runs first; a
		/// package of neither kind is rejected.
		/// </summary>
		private void ProcessLoadedAssayPackage(IAssayPackage package, string sourceFilePath)
		{
			IAssayPackageProtocol protocol = package as IAssayPackageProtocol;
			if (protocol != null)
			{
				InitializeProtocol(protocol, sourceFilePath);
				return;
			}
			IAssayPackageResults results = package as IAssayPackageResults;
			if (results != null)
			{
				InitializeResults(results, sourceFilePath);
				return;
			}

			throw new NotSupportedException("The given assay package type is not supported.");
		}

		private void InitializeProtocol(IAssayPackageProtocol protocol, string sourceFilePath)
		{
			Protocol = protocol;
			OriginalProtocolPath = sourceFilePath;
			IsOpenedAsProtocol = true;
			IsProtocolPackagePersisted = true;
		}

		/// <summary>
		/// The results are validated before they are stored, so an invalid package leaves Results
		/// null and the flags unset.
		/// </summary>
		private void InitializeResults(IAssayPackageResults results, string sourceFilePath)
		{
			results.Validate();

			Results = results;
			IsResultsPackagePersisted = true;

			LoadCurrentVersionProtocolFromResults();
			InitializeOriginalResultsPath(sourceFilePath);
		}

		/// <summary>
		/// Prefers the not-yet-versioned (NUV) version's protocol over the latest numbered one, and
		/// unpacks a sandbox copy of it.
		/// </summary>
		private void LoadCurrentVersionProtocolFromResults()
		{
			string originalPath = Results.NUV.Exists ? Results.NUV.AssayProtocolFilePath : Results.Latest.AssayProtocolFilePath;
			string temporaryPath = FileOperations.CopyToTemp(originalPath, Sandbox);
			LoadAssayProtocolFrom(temporaryPath);
		}

		/// <summary>
		/// Unpacks the file and returns it only when it is of the requested package type; the
		/// exception message names the type actually found.
		/// </summary>
		private TPackage AsExpectedAssayPackageType<TPackage>(string assayPackageFilePath)
			where TPackage : IAssayPackage
		{
			IAssayPackage package = AssayPackageManager.UnPack(assayPackageFilePath);
			if (package is TPackage result)
			{
				return result;
			}
			throw new AnalysisInitializationException($"The package type {package?.GetType()} is invalid. " +
				$"Expected package type is {typeof(TPackage)}");
		}

		/// <summary>
		/// The path is read before disposing, because Results is set to null before the file is
		/// deleted.
		/// </summary>
		public void DeleteResultsPackage()
		{
			string path = Results?.SourceFilePath;
			Results?.Dispose();
			Results = null;
			FileStorage.DeleteFile(path);
		}

		private void InitializeOriginalResultsPath(string originalFilePath)
		{
			OriginalResultsPath = originalFilePath;

			EstimatedResultsPath = originalFilePath;
		}

		public IDisposable Subscribe(NormeRex.PlugIns.IObserver<IAssayPackageProtocol> observer)
		{
			return ObservableProtocol.Subscribe(observer);
		}

		private void TrackProtocol(IAssayPackageProtocol protocol)
		{
			ObservableProtocol.Track(protocol);
		}

		// Use C# destructor syntax for finalization code.
		~PackageContent()
		{
			if (_disposed) return;

			DisposePackages();
		}

		public void Dispose()
		{
			if (_disposed == false)
			{
				// Take the object off the finalization queue
				// to prevent it from being finalized.
				GC.SuppressFinalize(this);

				DisposePackages();

				_disposed = true;
			}
		}

		private void DisposePackages()
		{
			Results?.Dispose();
			Protocol?.Dispose();
		}

		/// <summary>
		/// Keeps only the version whose folder name equals versionIndex, deletes all other version
		/// folders and renames the kept one to "1". Example: folders 1, 2 and 3 with versionIndex 3
		/// delete 1 and 2 and move 3 to 1. An unknown index only logs an error and returns, after
		/// the first audit entry has already been written.
		/// </summary>
		public void PurgeResultsVersion(int versionIndex)
		{
			EnhancedSecurity.AddAuditTrailEntryOperation(Operations.Purge);
			var foundVersion = Results.Versions.FirstOrDefault(v => Path.GetFileName(v.Path)?.Equals(versionIndex.ToString()) == true);
			if (foundVersion == null) {Log.Error($"Cannot locate version {versionIndex} folder.");return;}
			// A failure deleting one version is logged and the loop goes on with the rest.
			foreach (IAssayPackageResultsVersion version in Results.Versions.Where(v => ! v.Equals(foundVersion)))
			{ 
				try
				{
					DeleteResultsVersion(version.Path);
				}
				catch (Exception exc)
				{
					Log.Error("Failed to purge assay results version at: " + version.Path + ".", exc);
				}
			}
			string pathLatest = Path.GetDirectoryName(foundVersion.Path);
			if (pathLatest != null)
			{
				if (!Path.GetFileName(foundVersion.Path).Equals("1"))
				{
					Directory.Move(foundVersion.Path, Path.Combine(pathLatest, "1"));
				}
			}
			EnhancedSecurity.AddAuditTrailEntryOperation(Operations.Purge, $"Results purged {versionIndex}");
			IsResultsPackagePersisted = false;
		}

		/// <summary>
		/// Keeps the first versionIndex versions in version order and deletes the rest; for
		/// versions 1 to 4 and versionIndex 2, versions 3 and 4 are deleted.
		/// </summary>
		public void RollbackResultsVersion(int versionIndex)
		{
			EnhancedSecurity.AddAuditTrailEntryOperation(Operations.RollBack);
			// Paths are taken in version number order, so "2" comes before "10" and
			// Skip(versionIndex) keeps the lowest-numbered ones.
			List<string> paths = Results.Versions.OrderBy(v => v.Version).Select(v => v.Path).ToList();
			foreach (string path in paths.Skip(versionIndex))
			{
				try
				{
					DeleteResultsVersion(path);
				}
				catch (Exception exc)
				{
					Log.Error($"Failed to delete assay results version {path}.", exc);
				}
			}
			EnhancedSecurity.AddAuditTrailEntryOperation(Operations.RollBack, $"Results rolled back to version {versionIndex}");
			IsResultsPackagePersisted = false;
		}

		/// <summary>
		/// The folder is renamed to "_" plus its name before the recursive delete, so if the delete
		/// stops part way the leftover no longer carries a numeric version name.
		/// </summary>
		private void DeleteResultsVersion(string resultsVersionFolderPath)
		{
			if (Directory.Exists(resultsVersionFolderPath) == false)
				return;

			string resultsVersionFolderName = Path.GetFileName(resultsVersionFolderPath);
			string newFolderPath = Path.Combine(Path.GetDirectoryName(resultsVersionFolderPath), $"_{resultsVersionFolderName}");
			Directory.Move(resultsVersionFolderPath, newFolderPath);
			Directory.Delete(newFolderPath, true);
		}

		/// <summary>
		/// Defaults to the latest version and does nothing when there is none. The protocol file is
		/// copied under the name default.assay-protocol and the run details file keeps its own
		/// name; missing source files are skipped.
		/// </summary>
		public void PopulateVersionFolder(string path, IAssayPackageResultsVersion version = null)
		{
			Log.Debug("PopulateVersionFolder(targetPath: " + path + ", version: " + version?.Path + ")");
			if (version == null) version = Results.Latest;
			if (version == null) return;
			if (Directory.Exists(path) == false)
			{
				Log.Debug("Creating " + Path.GetFileName(path) + " folder at \"" + path + "\".");
				Directory.CreateDirectory(path);
			}

			// Compared case-insensitively, so populating a version folder from itself copies
			// nothing.
			if (string.Equals(path, version.Path, StringComparison.OrdinalIgnoreCase))
			{
				Log.Debug("Source and destination folders are the same. Populate operation is considered complete.");
				return;
			}
			Log.Debug("Copying latest version files to " + Path.GetFileName(path) + " folder:" + path + ".");
			CopyFileToFolderTarget(version.AssayProtocolFilePath, path, "default.assay-protocol");
			CopyFileToFolderTarget(version.AssayRunDetailsFilePath, path);
		}

		/// <summary>
		/// Replaces Protocol with the package at CVF\default.assay-protocol; any failure is
		/// rethrown as an AssayPackageIOException by InformAboutPackageModificationError.
		/// </summary>
		public void LoadCurrentVersionProtocol()
		{
			try
			{
				string cvfDefaultAssayProtocolFilePath = Path.Combine(CurrentVersionFolder, "default.assay-protocol");

				LoadAssayProtocolFrom(cvfDefaultAssayProtocolFilePath);

				IsProtocolPackagePersisted = true;

				Log.Debug("Protocol updated successfully.");
			}
			catch (Exception exc)
			{
				InformAboutPackageModificationError(true, exc);
			}
		}

		/// <summary>
		/// ExportAssayProtocolTo throws on failure, so the original path and the persisted flag
		/// change only after a successful export.
		/// </summary>
		public void SaveAssayProtocolTo(string targetFilePath)
		{
			ExportAssayProtocolTo(targetFilePath);

			ChangeOriginalProtocolPath(targetFilePath);

			IsProtocolPackagePersisted = true;
		}

		/// <summary>
		/// Repacks the protocol into its own sandbox source file, merging in the results' Content
		/// and Assemblies folders, then copies that file to the target.
		/// </summary>
		public void ExportAssayProtocolTo(string targetFilePath)
		{
			try
			{
				UpdateProtocol(Protocol.SourceFilePath, true, true);

				Log.Debug($"Copying assay-protocol from \"{Protocol.SourceFilePath}\" to \"{targetFilePath}\".");

				// Checked before the copy so only a newly created target is added to the recent
				// items.
				if (!File.Exists(targetFilePath))
					RecentItems.Add(targetFilePath, ItemType.Protocol);

				PreserveLastWriteTimestamp(Protocol.SourceFilePath, targetFilePath);

				Log.Debug("Protocol saved successfully.");

				EnhancedSecurity.AddAuditTrailEntryOperation(Operations.SaveProtocol, "Assay Protocol Saved: " + targetFilePath);
			}
			catch (Exception exc)
			{
				InformAboutPackageModificationError(true, exc);
			}
		}

		/// <summary>
		/// Throws an ArgumentException when no results file has been saved or opened yet, since
		/// OriginalResultsPath is then null or empty.
		/// </summary>
		public void SaveAssayResults()
		{
			SaveAssayResultsTo(OriginalResultsPath);
		}

		/// <summary>
		/// A null Results or an unrooted target throws straight away; errors raised while writing
		/// are rethrown as an AssayPackageIOException.
		/// </summary>
		public void SaveAssayResultsTo(string targetFilePath)
		{
			if (Results == null)
				throw new InvalidOperationException("Results package was not initialized.");
			if (string.IsNullOrEmpty(targetFilePath) || Path.IsPathRooted(targetFilePath) == false)
				throw new ArgumentException("The target path must be a valid rooted local system path.");

			try
			{
				WriteResults(targetFilePath);
				RecentItems.Add(targetFilePath, ItemType.Results);
				IsResultsPackagePersisted = true;
				EnhancedSecurity.AddAuditTrailEntryOperation(Operations.SaveResults, "Assay Results Saved: " + targetFilePath);
				// Runs last so the package is reloaded from the newly written target only after
				// the save and audit entry succeeded.
				OnResultsTargetFilePathChanged(targetFilePath);
			}
			catch (Exception exc)
			{
				InformAboutPackageModificationError(false, exc);
			}
		}

		/// <summary>
		/// Packs the unpacked folder back into the sandbox source file, then copies that file to
		/// the target.
		/// </summary>
		private void WriteResults(string targetFilePath)
		{
			Log.Debug($"Packing folder \"{Results.UnPackedFolder}\" into \"{targetFilePath}\"");

			AssayPackageManager.Pack(Results.UnPackedFolder, Results.SourceFilePath);
			// NOTE: Do not dispose source package nor target file (possible write blocking)
			string originalFilePath = Results.SourceFilePath;
			PreserveLastWriteTimestamp(originalFilePath, targetFilePath);
		}

		/// <summary>
		/// Reloads the protocol from its freshly packed sandbox file before switching the original
		/// path and raising PackagePathsUpdated.
		/// </summary>
		private void ChangeOriginalProtocolPath(string targetFilePath)
		{
			LoadAssayProtocolFrom(Protocol.SourceFilePath);

			Log.Debug($"Original protocol file path is changing from \"{OriginalProtocolPath}\" to \"{targetFilePath}\".");

			OriginalProtocolPath = targetFilePath;

			OnPackagePathsUpdated();
		}

		/// <summary>
		/// The new package is unpacked and type-checked before the old one is disposed, so a failed
		/// load leaves the current Protocol in place.
		/// </summary>
		private void LoadAssayProtocolFrom(string targetFilePath)
		{
			IAssayPackageProtocol protocol = AsExpectedAssayPackageType<IAssayPackageProtocol>(targetFilePath);
			Protocol?.Dispose();
			Protocol = protocol;
		}

		/// <summary>
		/// Uses case-sensitive ordinal equality, so a path differing only in letter case is treated
		/// as a new target and reloaded.
		/// </summary>
		private void OnResultsTargetFilePathChanged(string newFilePath)
		{
			if (string.Equals(newFilePath, OriginalResultsPath))
			{
				Log.Debug("Original results file path remains the same (re-target request ignored).");
				return;
			}
			LoadResultsPackage(newFilePath);
			string previousFilePath = OriginalResultsPath;
			InitializeOriginalResultsPath(newFilePath);
			Log.Debug("Results package changed.");
			Log.Debug($"Original results file path changed from \"{previousFilePath}\" to \"{newFilePath}\".");
		}

		/// <summary>
		/// Builds a first results package from the current protocol inside a nested sandbox that is
		/// disposed at the end. The version folder is "1" when the report file exists and "nuv"
		/// otherwise, including when reportFilePath is null. The packed file is loaded, which
		/// unpacks a copy, and then deleted, and the CVF is filled from the new latest version.
		/// </summary>
		public void InitResultsPackageForProtocol(AssayRunDetails runDetails, string reportFilePath = null, IEnumerable<string> reportSideFiles = null)
		{
			using (ISandbox tempSandbox = CreateTempSandbox())
			{
				string subFolderName = File.Exists(reportFilePath) == false ? "nuv" : "1";
				string versionFolderPath = Path.Combine(tempSandbox.Root, subFolderName);

				DirectoryInfo subDirectory = Directory.CreateDirectory(versionFolderPath);

				runDetails.Assay.ProtocolOriginalFileName = ProtocolName;

				// The protocol name is shortened by ConvertToShortProtocolFileName before it
				// becomes the file name inside the version folder.
				string assayProtocolFilePath = Path.Combine(versionFolderPath, ConvertToShortProtocolFileName(ProtocolName));

				// Packs without merging results content and without updating the report template.
				UpdateProtocol(assayProtocolFilePath, false, true);

				SaveAssayRunDetailsTo(runDetails, versionFolderPath);

				WriteReportXmlFile(reportFilePath, reportSideFiles, versionFolderPath);

				// Each of the protocol's Content and Assemblies folders is merged into the sandbox
				// root and then removed from the protocol folder through FileStorage.DeleteFolder.
				CopyAllFilesToNewFolder(Protocol.UnPackedFolder, tempSandbox.Root);

				string resultsPackageSourceFilePath = Sandbox.GeneratePath(".assay-results");

				AssayPackageManager.Pack(tempSandbox.Root, resultsPackageSourceFilePath);

				LoadResultsPackage(resultsPackageSourceFilePath);

				FileStorage.DeleteFile(resultsPackageSourceFilePath);

				PopulateVersionFolder(CurrentVersionFolder);
			}
		}

		private ISandbox CreateTempSandbox()
		{
			return Sandbox.CreateNested();
		}

		/// <summary>
		/// Only the Content and Assemblies subfolders are handled; each keeps its own folder name
		/// under the target.
		/// </summary>
		private void CopyAllFilesToNewFolder(string sourceFolderPath, string targetFolderPath)
		{
			string[] folders = { "Content", "Assemblies" };
			foreach (string folderName in folders)
			{
				string source = Path.Combine(sourceFolderPath, folderName);
				CopyAllFilesWithSubfolders(source, targetFolderPath);
			}
		}

		private void CopyAllFilesWithSubfolders(string folderPath, string targetFolderPath)
		{
			if (Directory.Exists(folderPath) == false)
				return;

			MergeFolders(folderPath, targetFolderPath);
			FileStorage.DeleteFolder(folderPath);
		}

		/// <summary>
		/// With filesOnly a missing source is ignored; with forceCopyFiles false an existing target
		/// file is kept rather than overwritten.
		/// </summary>
		private void MergeFolders(string source, string targetPath, bool filesOnly = false, bool forceCopyFiles = true)
		{
			if (filesOnly)
			{
				if (!Directory.Exists(source))
					return;
			}
			string sourceRoot = Path.GetDirectoryName(source) ?? "";
			foreach (string file in Directory.EnumerateFiles(source, "*", SearchOption.AllDirectories))
			{
				if (File.Exists(file) == false)
					continue;
				// The relative path is cut using the length of the source folder's parent, so the
				// source folder's own name is kept in the relative path.
				string relativeFilePath = file.Substring(sourceRoot.Length + 1);
				// Example: source C:\p\Content has root C:\p, so C:\p\Content\a\b.txt becomes
				// relative Content\a\b.txt and lands at target\Content\a\b.txt.
				string newFilePath = Path.Combine(targetPath, relativeFilePath);
				string newFolderPath = Path.GetDirectoryName(newFilePath);
				if (string.IsNullOrEmpty(newFolderPath) == false)
				{
					if (Directory.Exists(newFilePath) == false)
						Directory.CreateDirectory(newFolderPath);
				}
				// Do not override files if last modify timestamp is newer (do not pass update time stamp as argument)
				if (forceCopyFiles || File.Exists(newFilePath) == false)
					File.Copy(file, newFilePath, forceCopyFiles);
			}
		}

		/// <summary>
		/// Unpacks a sandbox copy of the file, disposes the previous Results, merges the protocol's
		/// drop-in files into the new results, validates and raises PackagePathsUpdated.
		/// </summary>
		private void LoadResultsPackage(string resultsFilePath)
		{
			Log.Debug("Unpacking results \"" + resultsFilePath + "\" to a new folder.");

			string temporaryResultsPath = FileOperations.CopyToTemp(resultsFilePath, Sandbox);
			IAssayPackage assayPackage = AssayPackageManager.UnPack(temporaryResultsPath);

			Log.Debug($"Unpacked to a folder \"{assayPackage.UnPackedFolder}\"");

			if (Results != null)
			{
				Log.Debug($"Folder \"{Results.UnPackedFolder}\" with results will be deleted.");
				Results.Dispose();
			}

			Results = assayPackage as IAssayPackageResults;

			CopyDropinContent();

			Results.Validate();

			OnPackagePathsUpdated();

			// Protocol copying for completeness (backwards compatibility)
			if (IsOpenedAsProtocol == false)
				LoadCurrentVersionProtocolFromResults();
		}

		/// <summary>
		/// Adds the protocol's Content and Assemblies files to the results folder without
		/// overwriting files the results already contain.
		/// </summary>
		private void CopyDropinContent()
		{
			if (Results == null)
				return;

			MergeFolders(Protocol.ContentFolder, Results.UnPackedFolder, true, false);
			MergeFolders(Protocol.AssembliesFolder, Results.UnPackedFolder, true, false);
		}

		/// <summary>
		/// Creates the next free numbered version folder, fills it from NUV when present or else
		/// from the latest version, adds the report files, copies the CVF files over them and
		/// removes the NUV folder.
		/// </summary>
		public void AppendCalculatedVersion(string reportXmlFilePath, IEnumerable<string> reportSideFiles)
		{
			Log.Debug("Saving new results version with report \"" + reportXmlFilePath + "\"");

			// Example: with NumberVersions 2 the folder "3" is used, or "4" if "3" already exists.
			string destination = GetDestinationFolderPath(Results.UnPackedFolder, Results.NumberVersions);
			Log.Debug("Moving files from CVF to version:" + destination);

			if (Results.NUV.Exists)
				PopulateVersionFolder(destination, Results.NUV);
			else
				PopulateVersionFolder(destination);

			Log.Debug("Writing report files to the calculated version.");
			WriteReportXmlFile(reportXmlFilePath, reportSideFiles, destination);

			CopyCVFContentToVersionFolder(destination);

			DeleteNUVFolder();

			IsResultsPackagePersisted = false;
		}

		/// <summary>
		/// Writes the serialized naming model into the protocol as ResultsNaming.filepath.xml,
		/// which marks the protocol unsaved.
		/// </summary>
		public void UpdateResultsNaming(FilePath destination)
		{
			var serializedConfigModel = ModelSerializer.SerializeToString(destination);
			AddOrUpdateProtocolContent("ResultsNaming.filepath.xml", serializedConfigModel);
			EnhancedSecurity.AddAuditTrailEntryOperation(Operations.EditResultsNaming, $"Results Naming edited: {destination}");

			if (!string.IsNullOrEmpty(OriginalResultsPath))
				return;

			// If there is still no original results path because the results were never saved,
			// then clear the path so then GetResultsFilePath() will recalculate the path.
			EstimatedResultsPath = null;
		}

		/// <summary>
		/// Returns the cached path when set; otherwise asks the naming provider. On failure it logs
		/// and returns an empty string without caching, so the next call tries again.
		/// </summary>
		public string GetResultsFilePath(bool ignoreResultsNamingErrors = false)
		{
			if (string.IsNullOrEmpty(EstimatedResultsPath))
			{
				try
				{
					EstimatedResultsPath = ResultsNamingProvider.EvaluateResultsPath(".assay-results", ignoreResultsNamingErrors);
				}
				catch(Exception exc)
				{
					Log.Error("Failed to generate results filename. Details:" + Environment.NewLine, exc);
					return string.Empty;
				}
			}

			return EstimatedResultsPath;
		}

		/// <summary>
		/// Each protocol or results edit below clears the matching persisted flag so the package is
		/// known to need saving.
		/// </summary>
		public void AddOrUpdateProtocolContent(string targetFilePath, string content)
		{
			Protocol.AddOrUpdateFile(targetFilePath, content);

			IsProtocolPackagePersisted = false;
		}

		public void AddOrUpdateProtocolContent(string targetFilePath, byte[] content)
		{
			Protocol.AddOrUpdateFile(targetFilePath, content);

			IsProtocolPackagePersisted = false;
		}

		public void DeleteProtocolContent(string targetFilePath)
		{
			Protocol.DeleteFile(targetFilePath);

			IsProtocolPackagePersisted = false;
		}

		public void DeleteResultsContent(string targetFilePath)
		{
			Results.DeleteFile(targetFilePath);
			IsResultsPackagePersisted = false;
		}

		public void DeleteXslTransform(string xsltName)
		{
			DeleteDependentAssemblyFile(Protocol.XslTransformFilePaths, xsltName);
		}

		public void DeleteExportPlugin(string xsltName)
		{
			DeleteDependentAssemblyFile(Protocol.ExportPluginFilePaths, xsltName);
		}

		/// <summary>
		/// Removes only the first path whose file name matches exactly (case-sensitive); no match
		/// does nothing.
		/// </summary>
		private void DeleteDependentAssemblyFile(IEnumerable<string> filePaths, string xsltName)
		{
			Log.Debug($"Deleting {xsltName} from the protocol if exists.");
			string protocolContentFilePath = filePaths.FirstOrDefault(i => Path.GetFileName(i).Equals(xsltName));
			if (protocolContentFilePath == null) return;
			DeleteProtocolContent(protocolContentFilePath);
			Log.Debug($"File \"{xsltName}\" deleted.");
		}

		/// <summary>
		/// With softCheck a missing Results package is skipped quietly. Otherwise the CVF is filled
		/// from the latest version, the protocol is repacked into CVF\default.assay-protocol
		/// without merging results content, and the run details are written beside it.
		/// </summary>
		public void UpdateCurrentVersionFolder(AssayRunDetails runDetails, bool softCheck = false, bool updateTemplate = true)
		{
			if (softCheck)
			{
				if (Results == null)
				{
					Log.Debug("Results are not available, CurrentVersionFolder will not be updated.");
					return;
				}
			}
			PopulateVersionFolder(CurrentVersionFolder);
			UpdateProtocol(Path.Combine(CurrentVersionFolder, "default.assay-protocol"), false, updateTemplate);
			SaveAssayRunDetailsTo(runDetails, CurrentVersionFolder);
			IsResultsPackagePersisted = false;

			// REMARK: Manual GC triggered here, reduces out of memory risk
			// because potentially heavy allocated drop-in files are no
			// more referenced after this call.
			GC.Collect();
		}

		public void CopyCVFContentToNUV()
		{
			CopyCVFContentToVersionFolder(Results.NUV.Path);
		}

		/// <summary>
		/// The destination is populated first, then only top-level CVF files are copied over it; a
		/// failed copy is logged and the rest continue.
		/// </summary>
		private void CopyCVFContentToVersionFolder(string destination)
		{
			Log.Debug($"CopyCVFContentToVersionFolder for \"{destination}\"");

			PopulateVersionFolder(destination);

			if (!Directory.Exists(CurrentVersionFolder))
			{
				Log.Warn($"CVF Folder {destination} does not exist.");
				return;
			}

			string[] files = Directory.GetFiles(CurrentVersionFolder);
			if (files.Length < 1)
			{
				Log.Warn($"CVF Folder {destination} does not contain files.");
				return;
			}
			foreach (string path in files)
			{
				try
				{
					string fileName = Path.GetFileName(path);
					File.Copy(path, Path.Combine(destination, fileName), true);
				}
				catch(Exception)
				{
					Log.Error($"Failed to copy {path} from CVF to {destination}.");
				}
			}
		}

		/// <summary>
		/// With waitThreadToComplete the results' Content and Assemblies are merged into the
		/// protocol folder before packing. Without it those two folders are moved to a nested
		/// sandbox, so the packed file leaves them out, and the finally block moves them back even
		/// if packing fails. Packing goes to a sandbox file that is then copied to filePath; errors
		/// are logged and rethrown.
		/// </summary>
		private void UpdateProtocol(string filePath, bool waitThreadToComplete, bool updateTemplate = true)
		{
			if (updateTemplate)
			{
				UpdateReportTemplateFile();
			}

			string unpackedFolder = Protocol.UnPackedFolder;

			Log.Debug($"Packing assay-protocol at \"{unpackedFolder}\" to \"{filePath}\".");
			string temporaryFilePath = Sandbox.GeneratePath(Path.GetExtension(filePath));
			try
			{
				if (waitThreadToComplete)
				{
					if (Results != null)
					{
						MergeFolders(Results.ContentFolder, unpackedFolder, true, true);
						MergeFolders(Results.AssembliesFolder, unpackedFolder, true, true);
					}
				}
				ISandbox tempSandbox = null;
				if (!waitThreadToComplete)
				{
					tempSandbox = CreateTempSandbox();
					CopyAllFilesToNewFolder(unpackedFolder, tempSandbox.Root);
				}
				try
				{
					AssayPackageManager.Pack(unpackedFolder, temporaryFilePath);
				}
				finally
				{
					if (!waitThreadToComplete)
					{
						CopyAllFilesToNewFolder(tempSandbox.Root, unpackedFolder);
					}
				}
				FileOperations.Copy(temporaryFilePath, filePath, true, true);
				FileStorage.DeleteFile(temporaryFilePath);
			}
			catch (Exception exception)
			{
				Log.Error($"Failed to pack a protocol package to {filePath}", exception);
				throw;
			}
		}

		/// <summary>
		/// The XSLT file is copied into the protocol folder under targetFileName only when it
		/// exists; copy errors are logged, not thrown.
		/// </summary>
		public void UpdateXsltTransformFile(string xsltTransformFilePath, string targetFileName)
		{
			string targetFilePath = Path.Combine(Protocol.UnPackedFolder, targetFileName);
			Log.Debug($"UpdateXsltTransformFile from \"{xsltTransformFilePath}\" to \"{targetFilePath}\"");
			try
			{
				if (File.Exists(xsltTransformFilePath))
				{
					Log.Debug("UpdateXsltTransformFile source file exists and will be copied.");
					PreserveLastWriteTimestamp(xsltTransformFilePath, targetFilePath);
				}
			}
			catch (Exception exc)
			{
				Log.Error("Failed to update report template file.", exc);
			}
		}

		/// <summary>
		/// Same as UpdateXsltTransformFile for an export plug-in file: copied only if present,
		/// errors logged only.
		/// </summary>
		public void UpdateExportPluginFile(string exportPluginFilePath, string targetFileName)
		{
			string targetFilePath = Path.Combine(Protocol.UnPackedFolder, targetFileName);
			Log.Debug($"UpdateExportPluginFile from \"{exportPluginFilePath}\" to \"{targetFilePath}\"");
			try
			{
				if (File.Exists(exportPluginFilePath))
				{
					Log.Debug("UpdateExportPluginFile source file exists and will be copied.");
					PreserveLastWriteTimestamp(exportPluginFilePath, targetFilePath);
				}
			}
			catch (Exception exc)
			{
				Log.Error("Failed to update report template file.", exc);
			}
		}

		/// <summary>
		/// Copies the working template into the protocol's template path; a missing working copy
		/// means no change, and errors are logged, not thrown.
		/// </summary>
		public void UpdateReportTemplateFile()
		{
			Log.Debug($"UpdateReportTemplateFile from \"{ReportTemplateDocxTemporaryPath}\" to \"{Protocol.ReportTemplateDocxPath}\"");
			try
			{
				if (File.Exists(ReportTemplateDocxTemporaryPath) == false)
				{
					Log.Debug("The source file does not exist.");
					return;
				}
				Log.Debug("UpdateReportTemplateFile source file exists and will be copied.");
				PreserveLastWriteTimestamp(ReportTemplateDocxTemporaryPath, Protocol.ReportTemplateDocxPath);
			}
			catch (Exception exc)
			{
				Log.Error("Failed to update report template file.", exc);
			}
		}

		/// <summary>
		/// Refreshes the working template from the protocol, creating its folder if needed; when
		/// the protocol has no template the working copy is deleted so UpdateReportTemplateFile
		/// will not copy a stale one back. Returns false only when an exception occurred.
		/// </summary>
		public bool TryUpdateReportTemplateTemporaryFile()
		{
			try
			{
				if (File.Exists(Protocol.ReportTemplateDocxPath))
				{
					string directoryPath = Path.GetDirectoryName(ReportTemplateDocxTemporaryPath);
					if (!string.IsNullOrEmpty(directoryPath))
					{
						if (Directory.Exists(directoryPath) == false)
							Directory.CreateDirectory(directoryPath);
					}
					File.Copy(Protocol.ReportTemplateDocxPath, ReportTemplateDocxTemporaryPath, true);
				}
				else if (File.Exists(ReportTemplateDocxTemporaryPath))
				{
					File.Delete(ReportTemplateDocxTemporaryPath);
				}

				return true;
			}
			catch (Exception exc)
			{
				Log.Error("Failed to update report template file.", exc);
				return false;
			}
		}

		/// <summary>
		/// Counts up from initialNumberFolders + 1 until a folder name that does not exist yet is
		/// found.
		/// </summary>
		private static string GetDestinationFolderPath(string parentFolderPath, uint initialNumberFolders)
		{
			uint numberFolders = initialNumberFolders;
			string destination;
			do
			{
				numberFolders++;
				destination = Path.Combine(parentFolderPath, numberFolders.ToString());
			} while (Directory.Exists(destination));
			return destination;
		}

		/// <summary>
		/// Prefers the NUV run details, then the latest version's, and uses the protocol's own when
		/// no results are loaded.
		/// </summary>
		public string GetActualRunDetailsPath(int? fromVersion = null)
		{
			if (Results != null)
			{
				if (Results.NUV.Exists)
					return Results.NUV.AssayRunDetailsFilePath;
				return Results.Latest.AssayRunDetailsFilePath;
			}
			return Protocol.AssayRunDetailsFilePath;
		}

		private void WriteReportXmlFile(string reportXmlFilePath, IEnumerable<string> reportSideFiles, string folderPath)
		{
			CopyFileToFolderTarget(reportXmlFilePath, folderPath);
			if (reportSideFiles != null)
			{
				foreach (string path in reportSideFiles)
				{
					CopyFileToFolderTarget(path, folderPath);
				}
			}
		}

		/// <summary>
		/// The file name without extension goes through ReduceTo(8), with "a" used if that yields
		/// null, and ".assay-protocol" is appended.
		/// </summary>
		private static string ConvertToShortProtocolFileName(string fullName)
		{
			string name = Path.GetFileNameWithoutExtension(fullName)?.ReduceTo(8);
			return (name ?? "a") + ".assay-protocol";
		}

		private void CopyFileToFolderTarget(string filePath, string folderPath, string newFileName = null)
		{
			Log.Debug($"Copying file \"{filePath}\" into \"{folderPath}\"");
			if (File.Exists(filePath) == false)
				return;
			string name = newFileName ?? Path.GetFileName(filePath);
			string destinationPath = Path.Combine(folderPath, name);
			File.Copy(filePath, destinationPath, true);
		}

		private void PreserveLastWriteTimestamp(string sourceFilePath, string targetFilePath)
		{
			IFile sourceFile = FileSystem.GetFile(sourceFilePath);
			IFile targetFile = FileSystem.GetFile(targetFilePath);
			PreserveLastWriteTimestamp(sourceFile, targetFile);
		}

		/// <summary>
		/// A missing source does nothing, a read-only existing target throws an IOException, and
		/// the copy runs inside a ProcessWideMutex named after the target file.
		/// </summary>
		private void PreserveLastWriteTimestamp(IFile sourceFile, IFile targetFile)
		{
			Log.Debug($"ProcessLockedFileCopy from \"{sourceFile}\" to \"{targetFile}\"");
			if (!FileOperations.Exists(sourceFile))
				return;

			if (FileOperations.Execute(f => f.Exists() && f.IsReadOnly, targetFile))
				throw new IOException("The target file is readonly.");

			using (new ProcessWideMutex(-1, targetFile.Name))
			{
				FileOperations.Copy(sourceFile, targetFile);
			}
		}

		/// <summary>
		/// Always writes default.assay-run details as default.assayRunDetails.xml in the given
		/// folder, overwriting the previous one.
		/// </summary>
		private void SaveAssayRunDetailsTo(AssayRunDetails assayRunDetails, string folderPath)
		{
			Log.Debug("SaveRunDetailsToFolder to \"" + folderPath + "\"");
			string savePath = Path.Combine(folderPath, "default.assayRunDetails.xml");
			bool saved = ModelSerializer.SerializeToFile(assayRunDetails, savePath);
		}

		/// <summary>
		/// A failed delete is logged and not thrown, so callers such as AppendCalculatedVersion
		/// continue.
		/// </summary>
		public void DeleteNUVFolder()
		{
			Log.Debug("Deleting NUV folder.");
			if (Results.NUV.Exists)
			{
				try
				{
					Directory.Delete(Results.NUV.Path, true);
					Log.Debug("NUV folder deleted at " + Results.NUV.Path + ".");
				}
				catch (Exception exc)
				{
					Log.Error("Failed to delete NUV folder.", exc);
				}
			}
		}

		/// <summary>
		/// Never returns: always throws an AssayPackageIOException naming "protocol" or "results"
		/// with the original exception as cause.
		/// </summary>
		private void InformAboutPackageModificationError(bool isProtocol, Exception cause)
		{
			string source = isProtocol ? "protocol" : "results";
			throw new AssayPackageIOException($"The {source} file cannot be modified. Changes were not saved.",
				source.ToTitleCase(), cause);
		}

		#endregion Methods
	}
}
