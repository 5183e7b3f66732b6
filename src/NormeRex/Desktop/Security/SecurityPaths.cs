using System.IO;

namespace NormeRex.Desktop.Security
{
    /// <summary>
    /// Help to access to all security configuration paths
    /// </summary>
    public static class SecurityPaths
    {
        /// <summary>
        /// This is a marker string for the user's default data folder, not a real path.
        /// </summary>
        public const string DefaultUsersDataFolder = "<UserDefault>";

        // Config folder and files
        private const string DefaultSharedSettingsFolder = @"C:\ProgramData\NormeRex\NormeRex Desktop ES";
        public const string ElectronicSignaturesDefinitionsFileName = "ElectronicSignaturesDefinitions.xml";
        public const string SecurityConfigFileName = "MAD.config";
        public const string UsersConfigFileName = "Users.xml";
        public const string AuthorisationDefinitionsFileName = "AuthorisationDefinitions.xml";
        public const string AuthorisationGroupsFileName = "AuthorisationGroups.xml";
        public const string RegistryConfigFileName = "Registry.config";

        /// <summary>
        /// Both folders sit under the fixed shared settings folder. For example, this one resolves
        /// to "C:\ProgramData\NormeRex\NormeRex Desktop ES\Assay Data".
        /// </summary>
        public static string DefaultSharedAssayDataFolder
        {
            get
            {
                return Path.Combine(DefaultSharedSettingsFolder, "Assay Data");
            }
        }

        public static string Manager
        {
            get
            {
                return Path.Combine(DefaultSharedSettingsFolder, "Manager");
            }
        }

        // file extensions
        public const string LegacyBackupFileExtension = ".zip";
        /// <summary>
        /// Backups now use this extension; the .zip extension above is kept so that older backups
        /// can still be recognised.
        /// </summary>
        public const string BackupFileExtension = ".bak";
    }
}
