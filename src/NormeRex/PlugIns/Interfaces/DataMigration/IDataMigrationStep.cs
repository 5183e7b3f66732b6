using System;

namespace NormeRex.PlugIns.Interfaces.DataMigration
{
    /// <summary>
    /// Interface for the migrating the data in protocols and assays
    /// </summary>
    public interface IDataMigrationStep
    {
        /// <summary>
        /// Lowest compatible version, if null all version lower or equal the HighestVersion.
        /// </summary>
        Version LowestVersion { get; }
        /// <summary>
        /// Highest compatible version, if null all version higher or equal the LowestVersion.
        /// </summary>
        Version HighestVersion { get; }
        /// <summary>
        /// The key of an item (file name, entity identifier).
        /// </summary>
        string Key { get; }
        /// <summary>
        /// Migrate the original content using additional content.
        /// </summary>
        /// <param name="originalContent">Content of the original file (as string).</param>
        /// <param name="templateContent">Content of the template file (as string).</param>
        /// <returns>Returns the migrated content.</returns>
        string Migrate(string originalContent, string templateContent);
    }
}
