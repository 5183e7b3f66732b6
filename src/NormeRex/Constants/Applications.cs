namespace NormeRex.Constants
{
    /// <summary>
    /// This class contains definitions of application names.
    /// The display names are shown to the end user. The names
    /// do not contain version, operating system, architecture, or language information.
    /// </summary>
    public static class Applications
    {
        /// <summary>
        /// The display name for the Desktop client
        /// </summary>
        public const string AnalysisDisplayName = "NormeRex Desktop Analysis";

        /// <summary>
        /// The display name for the Analysis launcher
        /// </summary>
        public const string LauncherDisplayName = "NormeRex Desktop Analysis Launcher";

        /// <summary>
        /// The display name for the ProtocolEditor
        /// </summary>
        public const string ProtocolEditorDisplayName = "NormeRex Desktop Quick Protocol Editor";

        /// <summary>
        /// The display name for the Security Setup Wizard
        /// </summary>
        public const string SecurityWizardDisplayName = "Security Setup Wizard";

        /// <summary>
        /// The display name for the Security Configuration Summary
        /// </summary>
        public const string SecuritySummaryDisplayName = "Security Configuration Summary";

        /// <summary>
        /// The display name for the Security Management
        /// </summary>
        public const string SecurityManagementDisplayName = "Security Management";

        /// <summary>
        /// The name of the Desktop Explorer
        /// </summary>
        public const string ExplorerName = "NormeRex.Desktop.Explorer";

        /// <summary>
        /// The name of the Desktop analysis
        /// </summary>
        public const string AnalysisName = "NormeRex.Desktop.Analysis";

        /// <summary>
        /// The name of the Desktop analysis launcher
        /// </summary>
        public const string AnalysisLauncherName = "NormeRex.Desktop.Analysis.Launcher";

        /// <summary>
        /// The name of the Desktop layout editor
        /// </summary>
        public const string LayoutEditorName = "NormeRex.Desktop.LayoutEditor.Client";

        /// <summary>
        /// The name the Security Setup Wizard
        /// </summary>
        public const string SecurityWizardName = "NormeRex.Desktop.Security.SetupWizard";

        /// <summary>
        /// The name of the Security Management
        /// </summary>
        public const string SecurityManagementName = "NormeRex.Desktop.Security.Management";

        /// <summary>
        /// The name of the Security Configuration Summary
        /// </summary>
        public const string SecuritySummaryName = "NormeRex.Desktop.Security.ConfigurationSummary";

        /// <summary>
        /// The name of the Security Backup tool
        /// </summary>
        public const string SecurityBackupName = "NormeRex.Desktop.Security.Backup";

        /// <summary>
        /// The name of the Quick ProtocolEditor
        /// </summary>
        public const string ProtocolEditorName = "NormeRex.Desktop.QuickProtocolEditor";

        /// <summary>
        /// A list of the Desktop application names
        /// </summary>
        public readonly static string[] DesktopClientsAppNames =
            {
                ExplorerName,
                AnalysisName,
                AnalysisLauncherName,
                LayoutEditorName,
                SecurityWizardName,
                SecurityManagementName,
                SecurityBackupName,
                ProtocolEditorName
            };
    }
}
