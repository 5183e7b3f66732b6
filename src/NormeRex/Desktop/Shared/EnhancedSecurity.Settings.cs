using NormeRex.Common;

namespace NormeRex.Desktop.Shared
{
    public sealed partial class EnhancedSecurity
    {
        /// <summary>
        /// The data folder counts as configured once NormeRex Explorer has prepared it for the
        /// current user (the per-user "configured" flag).
        /// </summary>
        private static bool AssayDataFolderConfigured()
        {
            return NormeRexDesktopVariables.IsDataRootConfigured;
        }

        /// <summary>
        /// The security settings as this class reads them: static, straight from the machine's
        /// security key, with the values as stored (the report protection password still
        /// encrypted). The same key and value names as the desktop's registry settings.
        /// </summary>
        private static class Registry
        {
            private const string SecurityKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\NormeRex\NormeRex Desktop\Security";

            /// <summary>
            /// On until it is turned off, as the settings store reads it.
            /// </summary>
            public static bool SecureFileProtection => GetBool("SecureFileProtection", true);

            public static string ProtectedDataFolder => (string)RegistryHelper.GetRegistryValueEx(SecurityKey, "DataFolder", string.Empty);

            public static bool UseReportProtection => GetBool("UseReportProtection", false);

            /// <summary>
            /// Null when no password is stored.
            /// </summary>
            public static byte[] ExcelProtectionPassword => RegistryHelper.GetRegistryValueEx(SecurityKey, "ExcelProtectionPassword", null) as byte[];

            public static bool WordProtectReportElementsOnly => GetBool("WordProtectReportElementsOnly", false);

            /// <summary>
            /// Stored as a number: any nonzero value reads as true.
            /// </summary>
            private static bool GetBool(string valueName, bool defaultValue)
            {
                return (int)RegistryHelper.GetRegistryValueEx(SecurityKey, valueName, defaultValue ? 1 : 0) != 0;
            }
        }
    }
}
