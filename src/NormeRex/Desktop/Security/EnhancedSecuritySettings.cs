/*
 * Static settings for the enhanced-security desktop mode: fixed folder paths under one root
 * folder, account and group names, and the mapping from each authentication method to the plugin
 * module that implements it. The data folder properties are computed from the root every time they
 * are read, so they always follow SecurityRootDataFolder.
 */
using System.Collections.Generic;
using System.IO;
using NormeRex.Common;
using NormeRex.Security.SecurityManagement;

namespace NormeRex.Desktop.Security
{
    public static class EnhancedSecuritySettings
    {
        public const string DefaultUsersDataFolder = "<UserDefault>";

        public const string SecurityRootDataFolder = @"C:\ProgramData\NormeRex\NormeRex Desktop ES";
        /// <summary>
        /// The backup folder sits beside the root, with " Backup" appended to the root path, giving
        /// C:\ProgramData\NormeRex\NormeRex Desktop ES Backup.
        /// </summary>
        public static readonly string SecurityRootDataFolderBackup = SecurityRootDataFolder + " Backup";

        /// <summary>
        /// Resolves to C:\ProgramData\NormeRex\NormeRex Desktop ES\Assay Data.
        /// </summary>
        public static string ProtectedParentDataFolder =>
            Path.Combine(SecurityRootDataFolder, "Assay Data");

        public static string ProtectedSecurityManagerDataFolder =>
            Path.Combine(SecurityRootDataFolder, "Manager");

        public const string GroupNormeRexInternalSecurityUsers = "MAD Internal Security";

        public const string AccountAssayDataUserName = "MAD Assay Data";
        public const string AccountAssayDataPassword = "<ASSAY_DATA_ACCOUNT_PASSWORD>";
        public const string AccountSecurityDataUserName = "MAD Security";
        public const string AccountSecurityDataPassword = "<SECURITY_DATA_ACCOUNT_PASSWORD>";
        public const string AutologinUserName = "MAD Autologin";

        public const string DefaultUsersGroupName = "NormeRexDesktopUsers";

        public const string DefaultExcelProtectionPassword = "<DEFAULT_EXCEL_PROTECTION_PASSWORD>";

        /// <summary>
        /// Each method maps to exactly one plugin; a duplicate key in this initializer would throw
        /// while the class is being initialized.
        /// </summary>
        public static readonly Dictionary<AuthenticationMethod, ModuleAddress> AuthenticationPlugins =
            new Dictionary<AuthenticationMethod, ModuleAddress>
            {
                {AuthenticationMethod.Windows, 
                    new ModuleAddress(
                    "NormeRex",
                    "NormeRex.Security.WindowsAuthentication.WindowsAuthentication")},
                {AuthenticationMethod.MAD, 
                    new ModuleAddress("NormeRex", 
                    "NormeRex.Security.WindowsGroupAuthentication.WindowsGroupAuthentication")}
            };

        /// <summary>
        /// No AuthenticationMethod key selects this plugin, so it is referenced directly rather
        /// than looked up in the dictionary.
        /// </summary>
        public static readonly ModuleAddress DelegatedAuthenticationPlugin = 
            new ModuleAddress("NormeRex",
                "NormeRex.Security.XmlAuthentication.DelegatedAuthentication");
    }
}
