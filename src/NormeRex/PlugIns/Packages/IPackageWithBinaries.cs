/*
 * Exposes the folders a package uses for assemblies and content.
 */
namespace NormeRex.PlugIns.Packages
{
    public interface IPackageWithBinaries
    {
        string AssembliesFolder { get; }

        string ContentFolder { get; }
    }
}
