namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Provides configuration files related functionality
    /// </summary>
    public interface IConfigurationFilesGateway: IConfigurationGateway
    {
        /// <summary>
        /// Folder holding the configuration files this gateway reads and writes.
        /// </summary>
        string FolderPath { get; }
    }
}
