/*
 * Declares the results kind of package, which holds several result versions and exposes all of
 * them, the latest, NUV and their count.
 */
using System.Collections.Generic;

namespace NormeRex.AssayPackageManager
{
    public interface IAssayPackageResults : IAssayPackage, IPackageWithBinaries
    {
        IEnumerable<IAssayPackageResultsVersion> Versions { get; }
        IAssayPackageResultsVersion Latest { get; }
        IAssayPackageResultsVersion NUV { get; }
        uint NumberVersions { get; }
        string ElectronicSignaturesFilePath { get; }
    }

}
