/*
 * Describes the desktop product paths. Beyond the installation folder and the app data folders, it
 * gives read-only paths for each application, the assay data config file, the import and export
 * method folders, and the precanned data, help, plugin and other content folders.
 */
namespace NormeRex.PlugIns.Configuration
{
    public interface INormeRexDesktopLocations : IProductLocations, IInstallation
    {
        string AssayDataConfigFilePath { get; }
        string ExplorerAppPath { get; }
        string AnalysisAppPath { get; }
        string AnalysisLauncherAppPath { get; }
        string LayoutEditorAppPath { get; }
        string SecurityBackupAppPath { get; }
        string SecurityWizardAppPath { get; }
        string SecuritySummaryAppPath { get; }
        string SecurityManagementAppPath { get; }
        string ProtocolEditorAppPath { get; }
        string ExportMethodsFolderPath { get; }
        string ImportMethodsFolderPath { get; }
        string PrecannedDataFolder { get; }
        string WocFolder { get; }
        string HelpFolder { get; }

        string PluginsFolder { get; }
    }
}
