namespace NormeRex.PlugIns.Saam
{
    /// <summary>
    /// Groups known notifications
    /// </summary>
    public static class KnownNotificationGroups
    {
        /// <summary>
        /// The calculation notification group
        /// </summary>
        public const string Calculation = "Calculation";

        /// <summary>
        /// The reset report template notification group
        /// </summary>
        public const string ResetReportTemplate = "ResetReportTemplate";

        /// <summary>
        /// The MTA generated notification group
        /// </summary>
        public const string MtaGenerated = "MtaGenerated";

        /// <summary>
        /// The script module loading error notification group
        /// </summary>
        public const string ScriptModuleLoadingError = "ScriptModuleLoadingError";
    }
}
