/*
 * Declares the folders where a package keeps its assemblies and content.
 */
namespace NormeRex.AssayPackageManager
{
    public interface IPackageWithBinaries
    {
        string AssembliesFolder { get; }
        string ContentFolder { get; }
    }
}
