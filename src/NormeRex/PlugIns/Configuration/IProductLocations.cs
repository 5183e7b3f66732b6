/*
 * Adds the local and common application data folder paths to the installation folder.
 */
namespace NormeRex.PlugIns.Configuration
{
    public interface IProductLocations : IInstallation
    {
        string LocalAppData { get; }
        string CommonAppData { get; }
    }
}
