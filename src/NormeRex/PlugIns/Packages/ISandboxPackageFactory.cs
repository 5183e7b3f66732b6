/*
 * Creates a sandbox package from the path of an original package.
 */
namespace NormeRex.PlugIns.Packages
{
    public interface ISandboxPackageFactory
    {
        ISandboxPackage Create(string originalPath);
    }
}
