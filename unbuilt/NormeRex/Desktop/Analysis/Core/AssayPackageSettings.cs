using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeRex.AssayPackageManager;
using NormeRex.Common;
using NormeRex.Common.Desktop;
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Security.Common;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Shared;
using log4net;


namespace NormeRex.Desktop.Analysis.Core
{
	/// <summary>
	/// Settings associated with an open protocol or results within the Analysis Window
	/// </summary>
	public class AssayPackageSettings : IDisposable
	{
		#region Public Fields

		/// <summary>
		/// Information on latest data - these settings are public to speed up retrieval and reuse it
		/// during actual assay run.
		/// </summary>
		public class LatestPackageSettings
		{
			#region Public Properties

			public string AssayXml { get; set; }

			#endregion Public Properties
		}

		private bool _disposed;

		private readonly LatestPackageSettings _latestPackageSettings = new LatestPackageSettings();

		#endregion Public Fields

		#region Constructors

		private AssayPackageSettings(bool isOpenedAsProtocol)
		{
			// The package that was opened from its own file starts as persisted; the other one
			// starts as not persisted.
			IsOpenedAsProtocol = isOpenedAsProtocol;
			IsProtocolPackagePersisted = isOpenedAsProtocol;
			IsResultsPackagePersisted = !isOpenedAsProtocol;
		}

		#endregion Constructors

		#region Public Properties

		/// <summary>
		/// Gets or sets a value indicating whether Assay was opened as protocol or results.
		/// </summary>
		public bool IsOpenedAsProtocol { get; private set; }

		/// <summary>
		/// Gets a currently loaded protocol package.
		/// </summary>
		public IAssayPackage ProtocolPackage { get; private set; }

		/// <summary>
		/// Gets a value indicating whether loaded protocol package was persisted to its file after modification.
		/// </summary>
		public bool IsProtocolPackagePersisted { get; private set; }

		/// <summary>
		/// Gets a currently loaded protocol
		/// </summary>
		public IAssayPackageProtocol Protocol { get; private set; }

		/// <summary>
		/// Gets a original protocol file path.
		/// </summary>
		public string OriginalProtocolPath { get; private set; }

		/// <summary>
		/// Gets a original results package.
		/// </summary>
		public IAssayPackage ResultsPackage { get; private set; }

		/// <summary>
		/// Gets a value indicating whether loaded results package was persisted to its file after modification.
		/// </summary>
		public bool IsResultsPackagePersisted { get; private set; }

		/// <summary>
		/// Gets a currently loaded results
		/// </summary>
		public IAssayPackageResults Results { get; set; }

		/// <summary>
		/// Gets a original results file path.
		/// </summary>
		public string OriginalResultsPath { get; private set; }

		/// <summary>
		/// Gets latest configuration.
		/// </summary>
		public LatestPackageSettings LatestCalculatedOrSaved
		{
			get { return _latestPackageSettings; }
		}

		/// <summary>
		/// Gets path to folder where Current Version Folder data are stored.
		/// </summary>
		public string CurrentVersionFolder
		{
			// The folder is under the temporary instance directory and is not part of any package
			// until copied into a version folder.
			get { return Path.Combine(FilePathHelper.Instance.TemporaryInstanceDirectory, "CVF"); }
		}

		/// <summary>
		/// Gets a value indicating whether opened protocol package file is read-only.
		/// </summary>
		public bool IsProtocolReadonly
		{
			get
			{
				// Opened as results, there is no original protocol path, so the unpacked package's
				// source file is checked.
				string originalProtocolPath = OriginalProtocolPath ?? ProtocolPackage.SourceFilePath;
				var fi = new FileInfo(originalProtocolPath);
				return fi.IsReadOnly;
			}
		}

		/// <summary>
		/// Gets a name of loaded assay protocol.
		/// </summary>
		public string ProtocolName
		{
			get
			{
				// The name is taken from the original protocol path, then from the latest version,
				// then from NUV; it is an empty string if none exists. Path.GetFileName(null)
				// returns null, which drives the fallbacks.
				string runProtocolName = Path.GetFileName(OriginalProtocolPath);

				if (runProtocolName == null)
				{
					IAssayPackageResultsVersion latest = Results.Latest;
					runProtocolName = Path.GetFileName(latest == null ? null : latest.AssayProtocolFilePath);

					if (runProtocolName == null)
					{
						if (!Results.NUV.Exists)
						{
							return string.Empty;
						}

						runProtocolName = Path.GetFileName(Results.NUV.AssayProtocolFilePath);
					}
				}

				return runProtocolName;
			}
		}

		public bool ResultsNamingConfigUpdated { get; set; }

		#endregion Public Properties

		~AssayPackageSettings()
		{
			Dispose();
		}

		#region Public Methods

		public static AssayPackageSettings RecognizePackage(IAssayPackage package, string sourceFilePath)
		{
			AssayPackageSettings config = null;

			if (package.Protocol() != null)
			{
				config = new AssayPackageSettings(true) { ProtocolPackage = package, Protocol = package.Protocol(), OriginalProtocolPath = sourceFilePath };
			}

			// A package that returns both a protocol and results is treated as results; this
			// branch replaces the protocol configuration made above.
			if (package.Results() != null)
			{
				if (config != null)
				{
					GC.SuppressFinalize(config);
				}

				config = new AssayPackageSettings(false) { ResultsPackage = package, Results = package.Results(), OriginalResultsPath = sourceFilePath };
				// Validation must run before RestoreProtocolFromResults: it guarantees Latest is
				// not null when there is no NUV, which the protocol selection there relies on.
				config.ValidateResults();
				config.RestoreProtocolFromResults();
			}

			if (config == null)
			{
				throw new NotSupportedException("The given assay package type is not supported.");
			}

			// This needs Protocol. For results it is set by RestoreProtocolFromResults, from the
			// NUV or latest version.
			config.UpdateLatestCalcOrSavedPackageSetting();

			return config;
		}

		public string GetPackageNameCore()
		{
			return Path.GetFileNameWithoutExtension(IsOpenedAsProtocol ? OriginalProtocolPath : OriginalResultsPath);
		}

		public string GetOpenedPackageFileName(bool addExtension = false)
		{
			// This checks whether a results package exists, not IsOpenedAsProtocol, so after
			// SaveProtocolAsResultsTo it returns the results file name while GetPackageNameCore
			// still returns the protocol name.
			string path = ResultsPackage == null ? OriginalProtocolPath : OriginalResultsPath;

            return addExtension ? Path.GetFileName(path) : Path.GetFileNameWithoutExtension(path);
        }

		private void UpdateOriginalProtocolPath(string targetFilePath)
		{
			Common.Logger.Write.Debug($@"Original protocol file path is changing from ""{OriginalProtocolPath}"" to ""{targetFilePath}"".");
			OriginalProtocolPath = targetFilePath;
		}

		private void UpdateOriginalResultsPath(string targetFilePath)
		{
			Common.Logger.Write.Debug($@"Original results file path is changing from ""{OriginalResultsPath}"" to ""{targetFilePath}"".");
			OriginalResultsPath = targetFilePath;
		}

		public void Dispose()
		{
			if (!_disposed)
			{
				// Dispose suppresses finalization, so the finalizer only runs for instances that
				// were never disposed.
				GC.SuppressFinalize(this);
				DisposeResources();
				_disposed = true;
			}
		}

		private void DisposeResources()
		{
			// Each content object is disposed before the package it came from.
			Results?.Dispose();
			ResultsPackage?.Dispose();
			Protocol?.Dispose();
			ProtocolPackage?.Dispose();
		}

		/// <summary>
		/// Purges all results versions except the specified one.
		/// </summary>
		/// <param name="versionIndex">Result version index.</param>
		public void PurgeResultsVersion(int versionIndex)
		{
            EnhancedSecurity.AddAuditTrailEntryOperation(Operations.Purge);

			// A version is matched by its folder name equal to the decimal index, e.g. 3 matches
			// ".../3". If none matches, only the opening audit entry has been written and nothing
			// is changed.
			IAssayPackageResultsVersion version = Results.Versions.FirstOrDefault(i =>
			{
				string folderName = Path.GetFileName(i.Path);

				return folderName != null && folderName.Equals(versionIndex.ToString());
			});

			if (version == null)
			{
				Common.Logger.Write.Error($"Cannot locate version {versionIndex} folder.");
				return;
			}

			// After purge there will be only one
			foreach (IAssayPackageResultsVersion i in Results.Versions.Where(i => !i.Equals(version)))
			{
				try
				{
					DeleteResultsVersion(i.Path);
				}
				catch (Exception exception)
				{
					Common.Logger.Write.Error($"Failed to purge assay results version at: {i.Path}.", exception);
				}
			}

			string resultVersionPath = Path.GetDirectoryName(version.Path);

			if (resultVersionPath != null)
			{
				// Rename the remaining version folder to "1"
				string fileName = Path.GetFileName(version.Path);
				bool alreadyNamedAsFirstVersion = fileName != null && fileName.Equals("1");

				if (!alreadyNamedAsFirstVersion)
				{
					Directory.Move(version.Path, Path.Combine(resultVersionPath, "1"));
				}
			}

			// The opening audit entry records the attempt; this one is written only when the purge
			// reaches its end.
			EnhancedSecurity.AddAuditTrailEntryOperation(Operations.Purge, $@"Results purged {versionIndex}");

			IsResultsPackagePersisted = false;
		}

		/// <summary>
		/// Rolls back existing results to a given one by deleting all later results versions.
		/// </summary>
		/// <param name="versionIndex">Result version index.</param>
		public void RollbackResultsVersion(int versionIndex)
		{
			EnhancedSecurity.AddAuditTrailEntryOperation(Operations.RollBack);

			List<string> allVersions = Results.Versions.Select(version => version.Path).ToList();
			// Paths are sorted by version number, and Skip keeps the first versionIndex of them in that
			// order. Example: folders 1, 2, 3 and versionIndex 2 keep 1 and 2 and delete 3. With 0
			// or a negative index every version is deleted; with an index at or above the count,
			// none is.
			allVersions = allVersions.OrderBy(p => (Path.GetFileName(p) ?? string.Empty).Length).ThenBy(p => p, StringComparer.Ordinal).ToList();

			List<string> versions = allVersions.Skip(versionIndex).ToList();

			// Delete each individual version
			foreach (string i in versions)
			{
				try
				{
					DeleteResultsVersion(i);
				}
				catch (Exception exception)
				{
					Common.Logger.Write.Error($"Failed to delete assay results version {i}.", exception);
				}
			}

			EnhancedSecurity.AddAuditTrailEntryOperation(Operations.RollBack, $@"Results rolled back to version {versionIndex}");
			IsResultsPackagePersisted = false;
		}

		private void DeleteResultsVersion(string path)
		{
			if (!Directory.Exists(path))
			{
				return;
			}

			string suffix = Path.GetFileName(path);
			// Renaming to "_N" first frees the numbered name at once, so GetNextVersionFolderPath
			// and the rename to "1" in PurgeResultsVersion no longer see the folder even if the
			// recursive delete below fails partway. Directory.Move throws if an "_N" folder is
			// already there.
			string newPath = Path.Combine(Path.GetDirectoryName(path), $@"_{suffix}");
			Directory.Move(path, newPath);
			Directory.Delete(newPath, true);
		}

		/// <summary>
		/// Applies changes in protocol to local results (until they are saved).
		/// </summary>
		private void RestoreProtocolFromResults()
		{
			ValidateResults();

			if (Protocol != null)
			{
				Protocol.Dispose();
			}

			// Select latest available protocol
			string assayResultProtocolSourceFile = Results.NUV.Exists ? Results.NUV.AssayProtocolFilePath
				: Results.Latest.Exists ? Results.Latest.AssayProtocolFilePath
				: null;

			if (!File.Exists(assayResultProtocolSourceFile))
			{
				throw new AssayDataInvalidException("The given results package does not contain NUV nor the latest calculated version.", null);
			}

			// Load protocol data 
			string tmpCopyPath = Path.Combine(FilePathHelper.Instance.TemporaryInstanceDirectory, Path.GetFileName(assayResultProtocolSourceFile));
			// The unpack works on a copy in the temporary instance directory, overwriting any
			// earlier copy of the same name, so the file in the version folder is left unchanged.
			File.Copy(assayResultProtocolSourceFile, tmpCopyPath, true);
			ProtocolPackage = NormeRex.AssayPackageManager.AssayPackageManager.UnPack(tmpCopyPath);
			Protocol = ProtocolPackage.Protocol();
		}

		public void PopulateVersionFolder(string path, IAssayPackageResultsVersion version = null)
		{
			Common.Logger.Write.Debug($"PopulateVersionFolder(targetPath: {path}, version: {version?.Path})");

			ValidateResults();

			if (!Directory.Exists(path))
			{
				Common.Logger.Write.DebugFormat($@"Creating {Path.GetFileName(path)} folder at ""{path}"".");
				DirectoryInfo di = Directory.CreateDirectory(path);
			}

			version = version ?? Results.Latest;

			// Only the protocol and run details files are copied, not the report. Without any
			// version, the folder is only created.
			if (version != null)
			{
				// Continue only if there is a version to overwrite it
				Common.Logger.Write.DebugFormat($@"Copying latest version files to {Path.GetFileName(path)} folder:{path}.");
				string protocolDestination = CopyProcessLockedFileToFolder(version.AssayProtocolFilePath, path);
				string runDetailsDestination = CopyProcessLockedFileToFolder(version.AssayRunDetailsFilePath, path);
			}
		}

		/// <summary>
		/// Updates existing protocol package.
		/// </summary>
		/// <param name="newProtocolPath">Path to saved protocol package.</param>
		public void UpdateAssayProtocol(string newProtocolPath)
		{
			try
			{
				// The new package is unpacked before the old one is disposed, so a failed unpack
				// keeps the current protocol. Any failure is rethrown as AssayPackageIOException.
				IAssayPackage targetPackage = NormeRex.AssayPackageManager.AssayPackageManager.UnPack(newProtocolPath);
				ProtocolPackage?.Dispose();
				ProtocolPackage = targetPackage;
				Protocol = targetPackage.Protocol();

				IsProtocolPackagePersisted = true;
				Common.Logger.Write.Debug("Protocol updated successfully.");
			}
			catch (Exception exception)
			{
				throw new AssayPackageIOException(
					"The target package file could not be modified. Please check your permissions.",
					"Protocol",
					exception);
			}
		}

		/// <summary>
		/// Saves currently loaded protocol package to desired file.
		/// </summary>
		/// <param name="targetFilePath">Local system path where file should be saved.</param>
		public void SaveAssayProtocolTo(string targetFilePath)
		{
			try
			{
				string sourceFilePath = ProtocolPackage.SourceFilePath;

				// Pack latest protocol content, including report template, into its source file
				PackProtocolTo(sourceFilePath, true);

				// Reload the repacked protocol file
				IAssayPackage targetPackage = NormeRex.AssayPackageManager.AssayPackageManager.UnPack(sourceFilePath);
				ProtocolPackage?.Dispose();
				ProtocolPackage = targetPackage;
				Protocol = targetPackage.Protocol();

				Common.Logger.Write.DebugFormat($@"Copying assay-protocol from ""{sourceFilePath}"" to ""{targetFilePath}"".");

				string dir = Path.GetDirectoryName(targetFilePath);

				if (!string.IsNullOrEmpty(dir))
				{
					// Auto-create protocol folder
					if (!Directory.Exists(dir))
					{
						DirectoryInfo di = Directory.CreateDirectory(dir);
					}
				}

				// This is checked before the copy below, which creates the file.
				if (!File.Exists(targetFilePath))
				{
					// Update history only for a new files
					RecentFilesManager.InsertFile(targetFilePath);
				}

				// Copy to target path and update source path
				CopyProcessLockedFileTo(sourceFilePath, targetFilePath, true);
				UpdateOriginalProtocolPath(targetFilePath);
				IsProtocolPackagePersisted = true;

				Common.Logger.Write.Debug("Protocol saved successfully.");

				EnhancedSecurity.AddAuditTrailEntryOperation(Operations.SaveProtocol, $@"Assay Protocol Saved: {targetFilePath}");
			}
			catch (Exception exception)
			{
				throw new AssayPackageIOException(
					"The target package file could not be modified. Please check your permissions.",
					"Protocol",
					exception);
			}
		}

		/// <summary>
		/// Saves currently loaded results package to original file.
		/// </summary>
		public string SaveAssayResults()
		{
			if (ResultsPackage == null)
			{
				throw new AssayDataInvalidException("Results package was not initialized.", null);
			}

			Common.Logger.Write.Debug($@"Saving results package to ""{OriginalResultsPath}""");
			// The path is captured first because SaveAssayResultsTo updates OriginalResultsPath.
			string originalPath = OriginalResultsPath;
			SaveAssayResultsTo(originalPath);
			return originalPath;
		}

		/// <summary>
		/// Saves currently loaded results package to desired file.
		/// </summary>
		/// <param name="targetFilePath">Local system path where file should be saved.</param>
		public void SaveAssayResultsTo(string targetFilePath)
		{
			if (ResultsPackage == null)
			{
				throw new AssayDataInvalidException("Results package was not initialized.", null);
			}

			try
			{
				Common.Logger.Write.Debug($@"Packing folder ""{ResultsPackage.UnPackedFolder}"" into ""{targetFilePath}""");
				string tmp = FilePathHelper.Instance.GenerateTemporaryFilePath(Path.GetExtension(targetFilePath));

				// Repack modified results folder to a final form
				NormeRex.AssayPackageManager.AssayPackageManager.Pack(ResultsPackage.UnPackedFolder, tmp);
				EnhancedSecurity.ProtectedFileCopy(tmp, targetFilePath, true, true);

				Common.Logger.Write.Debug("Disposing current results package.");
				UpdateOriginalResultsPath(targetFilePath);
                IsResultsPackagePersisted = true;
                // The loaded results are reloaded from the saved file. When the package was opened
                // as results, the protocol is reloaded too.
                ProcessSaveJobData(targetFilePath);

                RecentFilesManager.InsertFile(targetFilePath);
				EnhancedSecurity.AddAuditTrailEntryOperation(Operations.SaveResults, $@"Assay Results Saved: {targetFilePath}");
			}
			catch (Exception exception)
			{
				throw new AssayPackageIOException(
					"Unable to save results package to a desired location.",
					"Results",
					exception);
			}
		}

		/// <summary>
		/// Saves existing protocol and its runDetails using results package format.
		/// Local package paths are considered as results.
		/// </summary>
		/// <param name="targetFilePath">Path where results file should be saved.</param>
		/// <param name="runDetails">assay-run-details to be applied.</param>
		/// <param name="reportFilePath">report xml file path.</param>
		/// <param name="reportSideFiles">report xml children files (CSV for example).</param>
		public void SaveProtocolAsResultsTo(string targetFilePath, AssayRunDetails runDetails, string reportFilePath = null, IEnumerable<string> reportSideFiles = null)
		{
			string tempPackageFileCompletePath = Path.Combine(FilePathHelper.Instance.TemporaryInstanceDirectory, Guid.NewGuid().ToString());
			// The first folder is named "1", a calculated version, only when a report file exists;
			// otherwise it is the not used version "nuv".
			string version = File.Exists(reportFilePath) ? "1" : "nuv";

			string versionPath = Path.Combine(tempPackageFileCompletePath, version);
			DirectoryInfo firstVersionDir = Directory.CreateDirectory(versionPath);

			// Prepare content in a usual result package form
			string protocolDestination = Path.Combine(versionPath, ProtocolName ?? "");
			PackProtocolTo(protocolDestination, true);

            // Save run details and calculation output
            SaveRunDetailsToFolder(runDetails, versionPath);

			CopyDataFolder(reportFilePath, reportSideFiles, versionPath);

			string tempResultsFilePath = FilePathHelper.Instance.GenerateTemporaryFilePath(".assay-results");
			NormeRex.AssayPackageManager.AssayPackageManager.Pack(tempPackageFileCompletePath, tempResultsFilePath);
			// The loaded results are switched to the new temporary package here, before the target
			// path is checked below. Only the copy to the target is wrapped in
			// AssayPackageIOException.
			ProcessSaveJobData(tempResultsFilePath);
			FilePathHelper.DeleteTemporaryFolder(tempPackageFileCompletePath);

			if (string.IsNullOrEmpty(targetFilePath) || !Path.IsPathRooted(targetFilePath))
			{
				// Better safe than sorry
				throw new ArgumentException("The target path must be a valid rooted local system path.");
			}

			// This refreshes CVF from the new package's latest version. With a "nuv" folder only,
			// there is no latest version, and nothing is copied.
			PopulateVersionFolder(CurrentVersionFolder);

			try
			{
				// Auto-create results folder
				string dir = Path.GetDirectoryName(targetFilePath);

				if (!string.IsNullOrEmpty(dir))
				{
					if (!Directory.Exists(dir))
					{
						DirectoryInfo di = Directory.CreateDirectory(dir);
					}
				}

				RecentFilesManager.InsertFile(targetFilePath);

				CopyProcessLockedFileTo(tempResultsFilePath, targetFilePath, true);
				UpdateOriginalResultsPath(targetFilePath);
				IsResultsPackagePersisted = true;

				EnhancedSecurity.AddAuditTrailEntryOperation(Operations.SaveResults, $@"Assay Results Saved: {targetFilePath}");

				FilePathHelper.DeleteTemporaryFile(tempResultsFilePath);
			}
			catch (Exception exception)
			{
				throw new AssayPackageIOException(
					"Unable to save results package to a desired location.",
					"Results",
					exception);
			}
		}

		private void ProcessSaveJobData(string sourceFile)
		{
			Common.Logger.Write.DebugFormat("Unpacking results \"{0}\" to a new folder.", sourceFile);

			// The package is unpacked from a temporary copy, not from the given file.
			string localUnpackingLocation = EnhancedSecurity.ProtectedFileCopyToTemp(sourceFile);

			// The unpack runs before the old package is disposed, so a failed unpack leaves the
			// current results in place. ValidateResults runs last and can throw after the switch.
			IAssayPackage targetPackage = NormeRex.AssayPackageManager.AssayPackageManager.UnPack(localUnpackingLocation);
            Common.Logger.Write.DebugFormat("Unpacked to a folder \"{0}\"", targetPackage.UnPackedFolder);

            if (ResultsPackage != null)
			{
				Common.Logger.Write.DebugFormat("Folder \"{0}\" with results will be deleted.", ResultsPackage.UnPackedFolder);
				ResultsPackage.Dispose();
			}

			ResultsPackage = targetPackage;
			Results = targetPackage.Results();

			if (!IsOpenedAsProtocol)
			{
				RestoreProtocolFromResults();
			}

			ValidateResults();
		}

		/// <summary>
		/// Stores the current version folder content and the report files as a new calculated results version.
		/// </summary>
		/// <param name="reportXmlFilePath">Report file of the calculation.</param>
		/// <param name="reportSideFiles">Side files of the report.</param>
		public void AppendCalculatedVersion(string reportXmlFilePath, IEnumerable<string> reportSideFiles)
		{
			Common.Logger.Write.DebugFormat("Saving new results version with report \"{0}\"", reportXmlFilePath);
			// The folder number is NumberVersions + 1, or the next free number. Example: 3
			// versions with folder "4" present gives ".../5".
			string versionPath = GetNextVersionFolderPath(ResultsPackage.UnPackedFolder, Results.NumberVersions);
			Common.Logger.Write.Debug($"Moving files from CVF to version:{versionPath}");
			// This first seeds the new folder with the latest version's protocol and run details,
			// then overwrites them with the CVF files.
			CopyCVFContentToVersionFolder(versionPath);
			Common.Logger.Write.Debug("Writing report files to the calculated version.");
			CopyDataFolder(reportXmlFilePath, reportSideFiles, versionPath);
			// NUV is removed only after the calculated version and its report files have been
			// written. A failed delete is logged, not thrown.
			DeleteNUVFolder();
			IsResultsPackagePersisted = false;
		}

		public void AddOrUpdateProtocolContent(string targetFilePath, string content)
		{
			ProtocolPackage.AddOrUpdateFile(targetFilePath, content);
			IsProtocolPackagePersisted = false;
		}

		public void AddOrUpdateProtocolContent(string targetFilePath, byte[] content)
		{
			ProtocolPackage.AddOrUpdateFile(targetFilePath, content);
			IsProtocolPackagePersisted = false;
		}

		public void DeleteProtocolContent(string targetFilePath)
		{
			ProtocolPackage.DeleteFile(targetFilePath);
			IsProtocolPackagePersisted = false;
		}

		public void DeleteResultsContent(string targetFilePath)
		{
			ResultsPackage.DeleteFile(targetFilePath);
			IsResultsPackagePersisted = false;
		}

		/// <summary>
		/// Refreshes the Current Version Folder with the latest version files, the current protocol and the given run details.
		/// </summary>
		/// <param name="runDetails">assay-run-details to be stored.</param>
		/// <param name="softCheck">If true, nothing is done when no results are loaded.</param>
		/// <param name="updateTemplate">If true, the report template file is updated before packing the protocol.</param>
		public void UpdateCurrentVersionFolder(AssayRunDetails runDetails, bool softCheck = false, bool updateTemplate = true)
		{
			if (softCheck && Results == null)
			{
				Common.Logger.Write.DebugFormat("Results are not available, CurrentVersionFolder will not be updated.");
				return;
			}

			// The order matters: latest version files first, then the current protocol and run
			// details written over them. Without softCheck, missing results make
			// PopulateVersionFolder throw.
			PopulateVersionFolder(CurrentVersionFolder);
			PackProtocolTo(Path.Combine(CurrentVersionFolder, ProtocolName), updateTemplate);
			SaveRunDetailsToFolder(runDetails, CurrentVersionFolder);
			IsResultsPackagePersisted = false;
		}

		public void CopyCVFContentToNUV()
		{
			CopyCVFContentToVersionFolder(Results.NUV.Path);
		}

		private void CopyCVFContentToVersionFolder(string versionPath)
		{
			Common.Logger.Write.Debug($@"CopyCVFContentToVersionFolder for ""{versionPath}""");
			PopulateVersionFolder(versionPath);

			if (!Directory.Exists(CurrentVersionFolder))
			{
				Common.Logger.Write.Error($"CVF Folder {versionPath} does not exist.");
				return;
			}

			// Only files at the top level of CVF are copied. A file that fails is logged and
			// skipped, and the method never throws for them.
			string[] files = Directory.GetFiles(CurrentVersionFolder);

			if (files.Length < 1)
			{
				Common.Logger.Write.Error($"CVF Folder {versionPath} does not contain files.");
				return;
			}

			foreach (string file in files)
			{
				try
				{
					string fileName = Path.GetFileName(file);
					File.Copy(file, Path.Combine(versionPath, fileName), true);
				}
				catch (Exception)
				{
					Common.Logger.Write.Error($"Failed to copy {file} from CVF to {versionPath}.");
				}
			}
		}

		/// <summary>
		/// Packs the unpacked protocol folder into the given file.
		/// </summary>
		/// <param name="targetFilePath">Path of the packed protocol file.</param>
		/// <param name="updateTemplate">If true, the report template file is updated first.</param>
		private void PackProtocolTo(string targetFilePath, bool updateTemplate = true)
		{
			// The template goes first so the packed file contains the edited report template.
			if (updateTemplate)
			{
				UpdateReportTemplateFile();
			}

			string unPackedFolder = ProtocolPackage.UnPackedFolder;
			Common.Logger.Write.DebugFormat("Packing assay-protocol at \"{0}\" to \"{1}\".", unPackedFolder, targetFilePath);
			string tmp = FilePathHelper.Instance.GenerateTemporaryFilePath(Path.GetExtension(targetFilePath));

			try
			{
				NormeRex.AssayPackageManager.AssayPackageManager.Pack(unPackedFolder, tmp);
				EnhancedSecurity.ProtectedFileCopy(tmp, targetFilePath, true, true);
				FilePathHelper.DeleteTemporaryFile(tmp);
			}
			catch (Exception exception)
			{
				Common.Logger.Write.Error($"Failed to path a protocol package to {targetFilePath}", exception);
				throw;
			}
		}

		public void UpdateXsltTransformFile(string xsltTransformFilePath)
		{
			Common.Logger.Write.Debug($@"UpdateXsltTransformFile from ""{xsltTransformFilePath}"" to ""{Protocol.XlstTransformFilePath}""");

			try
			{
				if (File.Exists(xsltTransformFilePath))
				{
					Common.Logger.Write.Debug("UpdateXsltTransformFile source file exists and will be copied.");
					CopyProcessLockedFileTo(xsltTransformFilePath, Protocol.XlstTransformFilePath, true);
				}
			}
			catch (Exception exception)
			{
				Common.Logger.Write.Error("Failed to update report template file.", exception);
			}
		}

		public void UpdateExportPluginFile(string exportPluginFilePath)
		{
			Common.Logger.Write.Debug($@"UpdateExportPluginFile from ""{exportPluginFilePath}"" to ""{Protocol.ExportPluginFilePath}""");

			try
			{
				if (File.Exists(exportPluginFilePath))
				{
					Common.Logger.Write.Debug("UpdateExportPluginFile source file exists and will be copied.");
					CopyProcessLockedFileTo(exportPluginFilePath, Protocol.ExportPluginFilePath, true);
				}
			}
			catch (Exception exception)
			{
				Common.Logger.Write.Error("Failed to update report template file.", exception);
			}
		}

		public void UpdateReportTemplateFile()
		{
			Common.Logger.Write.Debug($@"UpdateReportTemplateFile from ""{Protocol.ReportTemplateDocxTemporaryPath}"" to ""{Protocol.ReportTemplateDocxPath}""");

			try
			{
				if (File.Exists(Protocol.ReportTemplateDocxTemporaryPath))
				{
					Common.Logger.Write.Debug("UpdateReportTemplateFile source file exists and will be copied.");
					CopyProcessLockedFileTo(Protocol.ReportTemplateDocxTemporaryPath, Protocol.ReportTemplateDocxPath, true);
				}
			}
			catch (Exception exception)
			{
				Common.Logger.Write.Error("Failed to update report template file.", exception);
			}
		}

		public bool TryUpdateReportTemplateTemporaryFile()
		{
			try
			{
				// The temporary copy mirrors the package. When the package has no template, the
				// temporary file is deleted so that UpdateReportTemplateFile will not copy a stale
				// one back.
				if (File.Exists(Protocol.ReportTemplateDocxPath))
				{
					File.Copy(Protocol.ReportTemplateDocxPath, Protocol.ReportTemplateDocxTemporaryPath, true);
				}
				else if (File.Exists(Protocol.ReportTemplateDocxTemporaryPath))
				{
					File.Delete(Protocol.ReportTemplateDocxTemporaryPath);
				}

				return true;
			}
			catch (Exception exception)
			{
				Common.Logger.Write.Error("Failed to update report template file.", exception);
				return false;
			}
		}

		/// <summary>
		/// Gets the path of the first not existing version folder after the given number of versions.
		/// </summary>
		private static string GetNextVersionFolderPath(string folder, uint versionCount)
		{
			uint version = versionCount;
			string path;

			do
			{
				version++;
				path = Path.Combine(folder, version.ToString());
			}
			while (Directory.Exists(path));

			return path;
		}

		/// <summary>
		/// Gets an actual path to run details file - possible versions:
		/// NUV - not used version - is used if it exists.
		/// Latest - the latest calculated version otherwise.
		/// Default - run details of the protocol in case of assay-protocol based package.
		/// </summary>
		public string GetActualRunDetailsPath(int? fromVersion = null)
		{
			string targetPath;

			// NUV run details take precedence over the latest version. Without results, the
			// protocol's own run details are used.
			if (Results != null)
			{
				targetPath = Results.NUV.Exists ? Results.NUV.AssayRunDetailsFilePath : Results.Latest.AssayRunDetailsFilePath;
			}
			else
			{
				targetPath = Protocol.AssayRunDetailsFilePath;
			}

			return targetPath;
		}

		

		/// <summary>
		/// Processes dropped files and stores it to Data folder in opened package.
		/// </summary>
		/// <param name="reportXmlFilePath">Results file which should be stored as report</param>
		/// <param name="reportSideFiles">All side files required to display results correctly</param>
		private static void CopyDataFolder(string reportXmlFilePath, IEnumerable<string> reportSideFiles, string destFolder)
		{
			// Copy report.xml
			string destinationReportXmlFilePath = CopyProcessLockedFileToFolder(reportXmlFilePath, destFolder);

			// Side files are flattened into destFolder by file name. Files with equal names
			// overwrite each other.
			if (reportSideFiles != null)
			{
				foreach (string i in reportSideFiles)
				{
					string destinationReportSideFilePath = CopyProcessLockedFileToFolder(i, destFolder);
				}
			}
		}

		/// <summary>
		/// Validates that loaded results contain a usable version.
		/// </summary>
		private void ValidateResults()
		{
			if (Results == null)
			{
				// This should never happen.
				throw LoadErrorNoResults();
			}

			// A latest version, if present, must have its run details, report and protocol files.
			// NUV is only checked for existence. At least one of the two is required.
			if (Results.Latest != null)
			{
				IsVersionValid(Results.Latest, true);
			}

			if (!Results.NUV.Exists)
			{
				// If there is no Not Used Version, the Latest version data is to be used
				if (Results.Latest == null)
				{
					// If this is not available nothing could be loaded
					throw LoadErrorNoResults();
				}
			}
		}

		/// <summary>
		/// Validates minimum necessary content version to be active and populated.
		/// </summary>
		/// <param name="version">Results version to be validated.</param>
		/// <param name="checkProtocol">If true, also assay protocol file will be checked.</param>
		private static void IsVersionValid(IAssayPackageResultsVersion version, bool checkProtocol)
		{
			if (version == null
				|| !version.Exists
				|| !File.Exists(version.AssayRunDetailsFilePath)
				|| !File.Exists(version.ReportFilePath)
				|| (checkProtocol && !File.Exists(version.AssayProtocolFilePath)))
			{
				throw LoadErrorNoResults();
			}
		}

		/// <summary>
		/// Initializes exception thrown in case if file could not be opened.
		/// </summary>
		/// <returns>New exception instance.</returns>
		private static Exception LoadErrorNoResults()
		{
			return new AssayPackageIOException(
				"The results package is invalid or damaged and could not be loaded.",
				"Protocol",
				null);
		}

		/// <summary>
		/// Copies a file into specified destination folder.
		/// </summary>
		/// <param name="filePath">Source file.</param>
		/// <param name="destFolder">Target folder.</param>
		/// <returns>Copied file path or null if the source file does not exist.</returns>
		private static string CopyProcessLockedFileToFolder(string filePath, string destFolder)
		{
			Common.Logger.Write.DebugFormat("Copying file \"{0}\" into \"{1}\"", filePath, destFolder);

		    string file = Path.GetFileName(filePath);

			// Make sure input file exists
			if (!File.Exists(filePath))
			{
				return null;
			}

			string destinationFilePath = Path.Combine(destFolder, file);

			// Copy to target folder
			File.Copy(filePath, destinationFilePath, true);

			return destinationFilePath;
		}

		/// <summary>
		/// Copies a file or uses existing process lock to wait until source file is available.
		/// </summary>
		/// <param name="sourcePath">Local file system path to a file.</param>
		/// <param name="destinationPath">Local file system path to locak file system path.</param>
		/// <param name="applySecurity">True to apply security settings.</param>
		private static void CopyProcessLockedFileTo(string sourcePath, string destinationPath, bool applySecurity = false)
		{
			Common.Logger.Write.DebugFormat("ProcessLockedFileCopy from \"{0}\" to \"{1}\"", sourcePath, destinationPath);

			// A missing source is a silent no-op.
			if (!File.Exists(sourcePath))
			{
				return;
			}

			// The lock is keyed only on the destination file name, so copies to same-named files
			// in different folders also wait for each other.
			var nameToLock = Path.GetFileName(destinationPath);

			using (ProcessWideMutex locker = new ProcessWideMutex(-1, nameToLock))
			{
				EnhancedSecurity.ProtectedFileCopy(sourcePath, destinationPath, applySecurity, false);
			}
		}

		private static void SaveRunDetailsToFolder(AssayRunDetails runDetails, string destinationPath)
		{
			Common.Logger.Write.Debug($@"SaveRunDetailsToFolder to ""{destinationPath}""");
			// Every version folder uses this same file name, and it is overwritten on each save.
			string runDetailsPath = Path.Combine(destinationPath, "default.assayRunDetails.xml");
			bool serializeResult = NormeRexObjectSerializer.SerializeToFile(runDetails, runDetailsPath);
		}

		/// <summary>
		/// Deletes NUV folder (used as a first step of every calculation).
		/// </summary>
		public void DeleteNUVFolder()
		{
			Common.Logger.Write.Debug("Deleting NUV folder.");

			if (Results.NUV.Exists)
			{
				try
				{
					Directory.Delete(Results.NUV.Path, true);
					Common.Logger.Write.Debug($@"NUV folder deleted at {Results.NUV.Path}.");
				}
				catch (Exception exception)
				{
					Common.Logger.Write.Error("Failed to delete NUV folder.", exception);
				}
			}
		}

		public void UpdateLatestCalcOrSavedPackageSetting()
		{
			// This requires a loaded Protocol and reads the XML file as currently unpacked.
			LatestCalculatedOrSaved.AssayXml = File.ReadAllText(Protocol.AssayXmlFilePath);
		}

		#endregion PublicMethods
	}
}
