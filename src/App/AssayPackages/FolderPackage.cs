/*
 * Wraps a folder of unpacked package content and lets callers add, overwrite, list and delete
 * files in it. All paths are resolved against the sandbox root, and a path that resolves outside
 * that root is rejected. The class owns the sandbox it is given and disposes it either through
 * Dispose or, if Dispose is never called, from the finalizer.
 */
namespace App.AssayPackages
{
	using NormeRex.PlugIns.IO;
	using NormeRex.PlugIns.Logging;
	using NormeRex.PlugIns.Packages;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;

	internal class FolderPackage : MarshalByRefObject, IAssayPackage
	{
		/// <summary>
		/// Guards Dispose so DisposeResources runs at most once through that path.
		/// </summary>
		private bool _disposed;
		private readonly IFileStorage _fileStorage;
		private readonly ISandbox _sandbox;
		private readonly ILog _log;

		public FolderPackage(IFileStorage fileStorage, ISandbox sandbox, ILog log, string sourceFilePath)
		{
			_fileStorage = fileStorage ?? throw new ArgumentNullException(nameof(fileStorage));
			_sandbox = sandbox ?? throw new ArgumentNullException(nameof(sandbox));
			_log = log ?? throw new ArgumentNullException(nameof(log));

			// Set the file name.
			SourceFilePath = sourceFilePath;
		}

		private ISandbox Sandbox => _sandbox;
		protected IFileStorage FileStorage => _fileStorage;
		protected ILog Log => _log;
		public string SourceFilePath { get; }
		/// <summary>
		/// Every path operation below is resolved against this root.
		/// </summary>
		public string UnPackedFolder => Sandbox.Root;

		/// <summary>
		/// Creates or updates a file in the unpack folder.
		/// </summary>
		/// <param name="targetFilePath" >Always a relative path from the package unpacked folder.</param>
		/// <param name="contents"></param>
		public void AddOrUpdateFile(string targetFilePath, string contents)
		{
			// For a relative path, resolveFilePath also creates any missing parent folders, so
			// File.WriteAllText does not fail on a new subfolder.
			targetFilePath = resolveFilePath(targetFilePath);

			File.WriteAllText(targetFilePath, contents);
		}

		public void AddOrUpdateFile(string targetFilePath, byte[] contents)
		{
			targetFilePath = resolveFilePath(targetFilePath);

			File.WriteAllBytes(targetFilePath, contents);
		}

		protected string[] ListFiles(string fileExtension, string packageUnpackedSubFolder = null)
		{
			return EnumerateFiles(fileExtension, packageUnpackedSubFolder).ToArray();
		}

		protected IEnumerable<string> EnumerateFiles(string fileExtension, string packageUnpackedSubFolder = null)
		{
			// A null or empty subfolder means the root itself. Only the top level of that folder
			// is searched, because no SearchOption is passed.
			string rootPath = string.IsNullOrEmpty(packageUnpackedSubFolder) ? this.UnPackedFolder : Path.Combine(this.UnPackedFolder, packageUnpackedSubFolder);
			if (!Directory.Exists(rootPath))
			{
				// A missing folder yields an empty sequence rather than a
				// DirectoryNotFoundException.
				return Enumerable.Empty<string>();
			}

			// For example, ".xml" becomes the pattern "*.xml".
			return Directory.EnumerateFiles(rootPath, "*" + fileExtension);
		}

		/// <summary>
		/// Turns '/' into the platform separator, anchors relative paths at the unpack root and
		/// checks that the result stays inside it. Only relative paths get their parent directory
		/// created.
		/// </summary>
		private string resolveFilePath(string filePath)
		{
			// Ensure drive symbols are fixed to default windows ones.
			filePath = filePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

			// Ensure we have an absolute path
			if (Path.IsPathRooted(filePath))
			{
				filePath = ensureInsideUnpackFolder(filePath);
			}
			else
			{
				filePath = ensureInsideUnpackFolder(Path.Combine(this.UnPackedFolder, filePath));

				// Ensure target folder exists
				var targetDirectory = Path.GetDirectoryName(filePath) ?? "";
				// For example, "data/run1/a.csv" becomes root\data\run1\a.csv, and root\data\run1
				// is created when it is absent.
				if (!Directory.Exists(targetDirectory))
				{
					Directory.CreateDirectory(targetDirectory);
				}
			}

			return filePath;
		}

		/// <summary>
		/// Path.GetFullPath collapses ".." segments, so "..\x.txt" resolves outside the root and
		/// throws. An empty root falls back to the current directory.
		/// </summary>
		private string ensureInsideUnpackFolder(string filePath)
		{
			var root = Path.GetFullPath(string.IsNullOrEmpty(this.UnPackedFolder) ? "." : this.UnPackedFolder);
			// With the trailing separator added, a root of C:\s\pkg does not accept
			// C:\s\pkg2\a.txt by plain prefix matching.
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
			{
				root += Path.DirectorySeparatorChar;
			}

			var fullPath = Path.GetFullPath(filePath);
			if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
			{
				throw new Exception("Unable to manage files outside of the unpack directory.");
			}

			return fullPath;
		}

		/// <summary>
		/// Applies the same containment check as resolveFilePath but does not convert separators or
		/// create folders. A file that does not exist is silently ignored.
		/// </summary>
		public void DeleteFile(string targetFilePath)
		{
			// Ensure we have an absolute path
			if (Path.IsPathRooted(targetFilePath))
			{
				targetFilePath = ensureInsideUnpackFolder(targetFilePath);
			}
			else
			{
				targetFilePath = ensureInsideUnpackFolder(Path.Combine(this.UnPackedFolder, targetFilePath));
			}

			if (File.Exists(targetFilePath))
			{
				File.Delete(targetFilePath);
			}
		}

		public void Dispose()
		{
			if (!_disposed)
			{
				// Suppressing finalization stops the finalizer from disposing the sandbox a second
				// time.
				GC.SuppressFinalize(this);
				DisposeResources();
				_disposed = true;
			}
		}

		/// <summary>
		/// Subclasses can override this to release their own resources. The base version disposes
		/// the sandbox.
		/// </summary>
		protected virtual void DisposeResources()
		{
			_sandbox.Dispose();
		}

		~FolderPackage()
		{
			DisposeResources();
		}
	}
}
