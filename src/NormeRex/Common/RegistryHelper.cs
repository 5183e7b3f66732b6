using Microsoft.Win32;

namespace NormeRex.Common
{
    public static class RegistryHelper
    {
        /// <summary>
        /// Reads a value by the full key name, e.g. "HKEY_CURRENT_USER\SOFTWARE\...". Unlike
        /// Registry.GetValue, a missing key gives the default value too, not null.
        /// </summary>
        public static object GetRegistryValueEx(string keyName, string valueName, object defaultValue)
        {
            return Registry.GetValue(keyName, valueName, defaultValue) ?? defaultValue;
        }

        /// <summary>
        /// Writes a value by the full key name, e.g. "HKEY_CURRENT_USER\SOFTWARE\...", creating the key if needed.
        /// </summary>
        public static void SetRegistryValueEx(string keyName, string valueName, object value, RegistryValueKind valueKind)
        {
            Registry.SetValue(keyName, valueName, value, valueKind);
        }
    }
}
