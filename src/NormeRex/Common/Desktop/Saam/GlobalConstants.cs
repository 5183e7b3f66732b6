namespace NormeRex.Common.Desktop.Saam
{
    /// <summary>
    /// All constants used by the SAAM solver
    /// </summary>
    public static class GlobalConstants
    {
        /// <summary>
        /// Where in the registry will our SAAM keys be stored
        /// </summary>
        public const string SaamRegistryPath =
            "HKEY_CURRENT_USER\\Software\\NormeRex\\NormeRex Desktop\\Analysis\\SAAM";

        /// <summary>
        /// Time in milliseconds to animation-in and out the 
        /// title and the help contents.
        /// </summary>
        public const int AnimationDuration = 200;
    }
}
