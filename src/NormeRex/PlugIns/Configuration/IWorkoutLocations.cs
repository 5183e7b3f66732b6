/*
 * Adds the path of a scripts folder to the installation folder.
 */
namespace NormeRex.PlugIns.Configuration
{
    public interface IWorkoutLocations : IInstallation
    {
        string ScriptsFolder { get; }
    }
}
