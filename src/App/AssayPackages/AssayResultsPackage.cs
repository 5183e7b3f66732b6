using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Packages;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace App.AssayPackages {
	/// <summary>
	///   A class that represents an assay results package.
	/// </summary>
	internal class AssayResultsPackage : FolderPackage, IAssayPackageResults, IAssayPackageWithSignatures, IPackageWithBinaries
	{
		/// <summary>
		///   Creates a new instance of the <see cref="AssayResultsPackage" /> class.
		/// </summary>
		/// <param name="fileStorage">
		///   Access to a file system to use for reading.
		/// </param>
		/// <param name="sandbox">
		///   A sandbox to use while the package remains loaded.
		/// </param>
		/// <param name="log">
		///   The log to use for WIP session items.
		/// </param>
		/// <param name="unPackedFolder">
		///   The folder containing the unpacked package.
		/// </param>
		public AssayResultsPackage(IFileStorage fileStorage, ISandbox sandbox, ILog log, string
			unPackedFolder)
			: base(fileStorage, sandbox, log, unPackedFolder) { }

		/// <summary>
		///   All versions of results available in the package.
		/// </summary>
		public IEnumerable<IAssayPackageResultsVersion> Versions
		{ get { return GetVersions(UnPackedFolder); } }

		/// <summary>
		///   The latest results version.
		/// </summary>
		public IAssayPackageResultsVersion Latest
		{ get { return Versions.LastOrDefault(); } }

		/// <summary>
		///   The next results version.
		/// </summary>
		public IAssayPackageResultsVersion NUV
		{
			get
			{
				// The next version lives in a fixed "nuv" folder rather than a numbered one, so
				// GetVersions never yields it and it does not count toward NumberVersions.
				string folder = Path.Combine( UnPackedFolder, "nuv" );
				return new PackageResultsVersion( FileStorage, Log, folder );
			}
		}

		/// <summary>
		///   The number of versions in the package.
		/// </summary>
		public uint NumberVersions
		{ get { return (uint)Versions.Count(); } }

		/// <summary>
		///   File path to electronic signatures.
		/// </summary>
		public string ElectronicSignaturesFilePath
		{ get { return Path.Combine( UnPackedFolder, "esig.xml" ); } }

		/// <summary>
		///   Folder used to store content in the package.
		/// </summary>
		public string ContentFolder
		{ get { return Path.Combine( UnPackedFolder, "Content" ); } }

		/// <summary>
		///   Folder used to store assemblies in the package.
		/// </summary>
		public string AssembliesFolder
		{
			get { return Path.Combine( UnPackedFolder, "Assemblies" ); }
		}

		/// <summary>
		///   Iterates through all versions in the specified results folder.
		/// </summary>
		/// <param name="resultsFolder">
		///   The folder containing all versions of results to process.
		/// </param>
		/// <returns>
		///   Every <see cref="IAssayPackageResultsVersion" /> that was contained in the folder.
		/// </returns>
		private IEnumerable<IAssayPackageResultsVersion> GetVersions(string resultsFolder)
		{
			// Versions are numbered folders starting at 1; enumeration stops at the first missing
			// number, so with folders 1, 2 and 4 only 1 and 2 are returned.
			int version = 1;
			while (true)
			{
				// The folder name must be the plain invariant integer, because
				// PackageResultsVersion parses it back to get Version.
				string folder = Path.Combine( resultsFolder, version.ToString() );

				if (!Directory.Exists( folder ))
				{
					break;
				}

				// Lazily yielded, so every read of Versions, Latest or NumberVersions rescans the
				// disk and reflects folders added since.
				yield return new PackageResultsVersion( FileStorage, Log, folder );

				version++;
			}
		}
	}
}
