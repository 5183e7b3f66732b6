namespace NormeRex.PlugIns.Configuration
{
    /// <summary>
    /// The locations of the Folder Poll application; its InstallationFolder holds the Folder Poll
    /// manager and core assemblies.
    /// </summary>
    public interface IFolderPollLocations : IProductLocations
    {
    }
}
