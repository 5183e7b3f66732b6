namespace App.Archiving
{
    /// <summary>
    /// Sets security options to their reset values: every feature off (0) and no key or assembly name.
    /// </summary>
    internal static class SecurityOptionsReset
    {
        public static void Reset(ref SecurityOptionsValue options)
        {
            options = default(SecurityOptionsValue);
            options.EncryptionKey = string.Empty;
            options.AuthenticationControllerAssemblyName = string.Empty;
        }
    }
}
