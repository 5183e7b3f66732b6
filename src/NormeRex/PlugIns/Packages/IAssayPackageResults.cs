using System.Collections.Generic;

namespace NormeRex.PlugIns.Packages
{
    /// <summary>
    /// Results share the binary and signature layout of a protocol package.
    /// </summary>
    public interface IAssayPackageResults: IPackageWithBinaries, IAssayPackageWithSignatures
    {
        /// <summary>
        /// Each entry is one saved results version, identified by its Version number.
        /// </summary>
        IEnumerable<IAssayPackageResultsVersion> Versions { get; }

        /// <summary>
        /// Gets newest version of Assay.xml file, 
        /// which is placed in this package. 
        /// If there is no one version then returns null.
        /// </summary>
        IAssayPackageResultsVersion Latest { get; }

        /// <summary>
        /// Gets most updated version of Assay.xml file, 
        /// which is placed in this package. 
        /// If there is no one version then returns null.
        /// </summary>
        IAssayPackageResultsVersion NUV { get; }

        /// <summary>
        /// Number of saved results versions.
        /// </summary>
        uint NumberVersions { get; }

    }
}
