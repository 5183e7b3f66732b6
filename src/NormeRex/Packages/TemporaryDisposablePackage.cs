using NormeRex.Data.Xml;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Packages;
using System;
using System.IO;

namespace NormeRex.Packages
{
	/// <summary>
	/// Edits a package through a sandbox copy: the original file is only overwritten on a
	/// successful TrySave, and disposal deletes the copy whether or not it was saved.
	/// </summary>
	public class TemporaryDisposablePackage : ISandboxPackage
	{
		/// <summary>
		/// Order matters: the copy must exist before unpacking, because the package is unpacked
		/// from the temporary path, not the original.
		/// </summary>
		internal TemporaryDisposablePackage(IProtectedFileOperations fileOperations, IAssayPackageManager assayPackageManager, ISandbox sandbox, IFileSystem fileSystem, ILog log, string packageFilePath)
		{
			this.fileOperations = fileOperations ?? throw new ArgumentNullException( nameof( fileOperations ) );
			packageManager = assayPackageManager ?? throw new ArgumentNullException( nameof( assayPackageManager ) );
			this.sandbox = sandbox ?? throw new ArgumentNullException( nameof( sandbox ) );
			this.fileSystem = fileSystem ?? throw new ArgumentNullException( nameof( fileSystem ) );
			this.log = log ?? throw new ArgumentNullException( nameof( log ) );

			// Get a file instance.
			originalFile = FileSystem.GetFile( packageFilePath );

			// Create a copy of the file in the sandbox.
			temporaryFile = fileOperations.CopyTo( OriginalFile, Sandbox );

			// Unpack the file.
			package = PackageManager.UnPack( TemporaryFile.Path );
		}

		/// <summary>
		///   The package manager to use for disposal.
		/// </summary>
		private readonly IAssayPackageManager packageManager;

		/// <summary>
		///   The sandbox to use to store temporary copies.
		/// </summary>
		private readonly ISandbox sandbox;

		/// <summary>
		///   The file system API to perform any operations.
		/// </summary>
		private readonly IFileSystem fileSystem;

		/// <summary>
		///   The log to use for reporting any issues.
		/// </summary>
		private readonly ILog log;

		/// <summary>
		///   File operations utilities.
		/// </summary>
		private readonly IProtectedFileOperations fileOperations;

		/// <summary>
		///   The actual package.
		/// </summary>
		private readonly IAssayPackage package;

		/// <summary>
		///   The path to the original package.
		/// </summary>
		private readonly IFile originalFile;

		/// <summary>
		///   The path to the temporary package.
		/// </summary>
		private readonly IFile temporaryFile;

		/// <summary>
		///   Gets the protected file operations.
		/// </summary>
		/// <value>
		///   An implementation of <see cref="IProtectedFileOperations" />.
		/// </value>
		private IProtectedFileOperations FileOperations
		{ get { return fileOperations; } }

		/// <summary>
		///   Gets the package manager.
		/// </summary>
		/// <value>
		///   An implementation of <see cref="IAssayPackageManager" />.
		/// </value>
		private IAssayPackageManager PackageManager
		{ get { return packageManager; } }

		/// <summary>
		///   Gets the sandbox.
		/// </summary>
		/// <value>
		///   An implementation of <see cref="ISandbox" />.
		/// </value>
		private ISandbox Sandbox
		{ get { return sandbox; } }

		/// <summary>
		///   Gets the file system.
		/// </summary>
		/// <value>
		///   An implementation of <see cref="IFileSystem" />.
		/// </value>
		private IFileSystem FileSystem
		{ get { return fileSystem; } }

		/// <summary>
		///   Gets the log.
		/// </summary>
		/// <value>
		///   An implementation of <see cref="ILog" />.
		/// </value>
		private ILog Log
		{ get { return log; } }

		/// <summary>
		///   Gets the original file.
		/// </summary>
		private IFile OriginalFile
		{ get { return originalFile; } }

		/// <summary>
		///   The temporary file path.
		/// </summary>
		private IFile TemporaryFile
		{ get { return temporaryFile; } }

		/// <summary>
		///   The package.
		/// </summary>
		public IAssayPackage Package
		{ get { return package; } }

		/// <summary>
		///   Attempts to save the package back to the source file.
		/// </summary>
		/// <returns>
		///   True if the save operation was successful.
		/// </returns>
		public bool TrySave()
		{
			// There wasn't a package to pack up, so return failure.
			if (Package == null)
			{
				// Nothing was unpacked, so the original is left untouched.
				return false;
			}

			// Packing overwrites the temporary file, which is then copied over the original; if
			// packing fails the original is never touched.
			try
			{
				// Pack up the files again.
				PackageManager.Pack( Package.UnPackedFolder, TemporaryFile.Path );

				// Overwrite the original file with the new one.
				FileOperations.Copy( TemporaryFile, OriginalFile );

				return true;
			}
			catch (Exception ex)
			{
				// Failures are logged and reported as false rather than thrown, so callers must
				// check the result.
				Log.Error( $"Unable to save the package to {OriginalFile}.", ex );
				return false;
			}
		}

		/// <summary>
		/// Runs from both Dispose and the finalizer; the package is disposed before the temporary
		/// file is deleted.
		/// </summary>
		private void Cleanup()
		{
			// Dispose of the unpacked package.
			((IDisposable)Package)?.Dispose();

			// Attempt to delete the temporary file.
			DeleteTemporaryFile();
		}

		/// <summary>
		///   Deletes the temporary file that was used to run the package.
		/// </summary>
		private void DeleteTemporaryFile()
		{
			// Fields may be unset when the finalizer runs after the constructor threw partway.
			if (TemporaryFile == null)
			{
				return;
			}

			try
			{
				// A delete failure is only logged, because this can run on the finalizer thread
				// where throwing would end the process.
				TemporaryFile.Delete();
			}
			catch (Exception ex)
			{
				Log.Error( "Failed to delete the temporary file " + TemporaryFile.Path + ".", ex );
			}
		}

		/// <summary>
		///   Cleans up the instance.
		/// </summary>
		public void Dispose()
		{ Cleanup(); GC.SuppressFinalize( this ); }

		/// <summary>
		///   Destroys the instance.
		/// </summary>
		~TemporaryDisposablePackage()
		{ Cleanup(); }
	}
}
