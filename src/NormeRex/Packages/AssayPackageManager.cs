/*
 * Converts package archives into folder-backed package objects and zips folders back into
 * archives. UnPack serializes work on each source path through a process-wide mutex, extracts the
 * archive into a new nested sandbox and picks the package type from the file extension. Pack holds
 * a static in-process lock together with a mutex keyed on the target path, and writes through a
 * temporary file. The constructor makes sure the sandbox root exists before any nested sandbox is
 * created.
 */
namespace NormeRex.Packages
{
	using App.AssayPackages;
	using PlugIns.IO;
	using PlugIns.Logging;
	using PlugIns.Packages;
	using System;
	using System.IO;
	using System.IO.Compression;
	using System.Linq;
	using System.Text.RegularExpressions;

	public class AssayPackageManager : IAssayPackageManager
	{
		/// <summary>
		/// Because this lock is static, Pack calls are serialized across every instance in the
		/// process.
		/// </summary>
		private static readonly object _unzipMutex = new object();

		public AssayPackageManager(IFileStorage fileStorage, ISandbox sandbox, ILog log)
		{
			FileStorage = fileStorage ?? throw new ArgumentNullException(nameof(fileStorage));
			Sandbox = sandbox ?? throw new ArgumentNullException(nameof(sandbox));
			Log = log ?? throw new ArgumentNullException(nameof(log));

			var appDataUnpackPath = sandbox.Root;
			if (!Directory.Exists(appDataUnpackPath))
			{
				Directory.CreateDirectory(appDataUnpackPath);
			}
		}

		private IFileStorage FileStorage { get; }
		private ISandbox Sandbox { get; }
		private ILog Log { get; }

		public IAssayPackage UnPack(string filePath)
		{
			// Non-word characters become underscores, so C:\data\x.assay-results gives
			// C__data_x_assay_results.
			var guid = Regex.Replace(filePath, @"\W", "_");
			// Only the last 199 characters are kept. For a 250-character key, the substring starts
			// at index 51.
			guid = guid.Substring(Math.Max(guid.Length - 199, 0));

			using (new ProcessWideMutex(-1, guid))
			{
				// Each call gets its own nested sandbox, so repeated unpacks of the same file
				// extract into separate folders. The returned package takes ownership of that
				// sandbox.
				var sandbox = Sandbox.CreateNested(StringHolder.Text);
				try
				{
					unZipToFolder(filePath, sandbox.Root);

					var ext = Path.GetExtension(filePath);
					// The comparison ignores case, so ".ASSAY-RESULTS" also maps to
					// AssayResultsPackage. Any other extension falls through to a plain
					// FolderPackage.
					switch (ext)
					{
						case var _ when string.Equals(ext, ".assay-protocol", StringComparison.OrdinalIgnoreCase): return new UnpackedAssayPackage(FileStorage, sandbox, Log, filePath);
						case var _ when string.Equals(ext, ".assay-results", StringComparison.OrdinalIgnoreCase): return new AssayResultsPackage(FileStorage, sandbox, Log, filePath);
						default: return new FolderPackage(FileStorage, sandbox, Log, filePath);
					}
				}
				catch (Exception ex)
				{
					// We can't unpack the contents for use
					Log.Error("Unable to unpack or resolve an assay package file contents.", ex);
					// Any exception inside the try, such as a missing file, an extraction error or
					// a constructor failure, is logged and answered with PackageHolder.Instance
					// instead of being rethrown.
					return PackageHolder.Instance;
				}
			}
		}

		public void Pack(string folder, string filePath)
		{
			lock (_unzipMutex)
			{
				var guid = Regex.Replace(filePath, @"\W", "_");

				using var mutex = new ProcessWideMutex(-1, guid);
				var files = zipFolderTo(folder, filePath);
				return;
			}
		}

		private void unZipToFolder(string zipFilePath, string name)
		{
			if (!File.Exists(zipFilePath))
			{
				throw new FileLoadException("Zip file does not exist", zipFilePath);
			}

			Log.Debug("Unzipping file:\"" + zipFilePath + "\" into folder:\"" + name + "\".", ExceptionHolder.Error);
			// ZipFile.ExtractToDirectory refuses to overwrite existing files, which is why a fresh
			// nested sandbox is used as the target.
			ZipFile.ExtractToDirectory(zipFilePath, name);

			var files = Directory.GetFiles(name, "*.*", SearchOption.AllDirectories);
			// Strips the extraction root so paths are logged relative to it. For example,
			// C:\s\a\b.txt is logged as a\b.txt under root C:\s.
			var stripLoc = name + "\\";
			for (var i = 0; i < files.Length; ++i)
			{
				files[i] = files[i].Replace(stripLoc, "");
			}

			var filesString = files.Aggregate(string.Empty, (all, current) => all + "\"" + current + "\"" + Environment.NewLine);

			Log.Debug("Files in the unzipped folder:" + Environment.NewLine + filesString + ".", ExceptionHolder.Error);
		}

		private int zipFolderTo(string folder, string zipFilePath)
		{
			var files = Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories);
			// If the folder is empty, no archive is written, any existing file at the target is
			// left as it was, and the method returns 0.
			if (files.Length > 0)
			{
				zipHelper(folder, zipFilePath);
			}

			// done
			return files.Length;
		}

		private void zipHelper(string sandBoxPath, string finalPath)
		{
			// We cannot zip in place, so create the zip somewhere else
			var tempPath = finalPath + "_tmp";
			Log.Debug("Removing temporary file: \"" + tempPath + "\" (if exist).", ExceptionHolder.Error);
			// ZipFile.CreateFromDirectory throws when its destination already exists, so a
			// leftover temporary file is removed first.
			ActionExtensions.RepeatForSuccess(() => File.Delete(tempPath), 3);
			Log.Debug("Zipping all files to a temporary zip file: \"" + tempPath + "\".", ExceptionHolder.Error);
			ActionExtensions.RepeatForSuccess(() => ZipFile.CreateFromDirectory(sandBoxPath, tempPath), 3);
			Log.Debug("Removing target file " + finalPath + " (if exist).", ExceptionHolder.Error);
			// File.Move throws when the destination exists, so the old target is deleted before
			// the move.
			ActionExtensions.RepeatForSuccess(() => File.Delete(finalPath), 3);

			Log.Debug("Moving file from: \"" + tempPath + "\" to: \"" + finalPath + "\"", ExceptionHolder.Error);
			ActionExtensions.RepeatForSuccess(() => File.Move(tempPath, finalPath), 3);
		}
	}
}
