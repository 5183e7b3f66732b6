/*
 * Gives the folder the product is installed in.
 */
namespace NormeRex.PlugIns.Configuration
{
    public interface IInstallation
    {
        string InstallationFolder { get; }
    }
}
