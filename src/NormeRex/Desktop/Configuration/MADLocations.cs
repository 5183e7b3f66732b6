using System.IO;
using NormeRex.PlugIns.Configuration;

namespace NormeRex.Desktop.Configuration
{
	/// <summary>
	/// Represents access to desktop installation locations.
	/// </summary>
	public class MADLocations : ProductLocations, INormeRexDesktopLocations
    {
        private const string pluginsFolderName = "PlugIns";
        private const string import_methods_folderName = "ImportMethods";

		/// <summary>
		/// Initializes a new instance of the MADLocations class.
		/// </summary>
		/// <param name="storage">Machine configuration storage.</param>
		public MADLocations(IPrimitiveStorage storage) : base(storage, ApplicationInformation.ProductName)
		{
		}

		/// <summary>
		/// Gets tha path to NormeRex configuration file.
		/// </summary>
		public string AssayDataConfigFilePath => Path.Combine(InstallationFolder, "NormeRexSystem.config");

		/// <summary>
		/// Gets the primary installation folder.
		/// </summary>
		public override string InstallationFolder => Storage.Machine.MAD.GetString("InstallLocation", "");

		/// <summary>
		/// Gets the path to the explorer application.
		/// </summary>
		public string ExplorerAppPath => Path.Combine(InstallationFolder, "NormeRex.Desktop.Explorer.exe");

		/// <summary>
		/// Gets the path to the analysis application.
		/// </summary>
		public string AnalysisAppPath => Path.Combine(InstallationFolder, "NormeRex.Desktop.Analysis.exe");

		/// <summary>
		/// Gets the path to the analysis launcher application.
		/// </summary>
		public string AnalysisLauncherAppPath => Path.Combine(InstallationFolder, "NormeRex.Desktop.Analysis.Launcher.exe");

		/// <summary>
		/// Gets the path to the layout editor application.
		/// </summary>
		public string LayoutEditorAppPath => Path.Combine(InstallationFolder, "NormeRex.Desktop.LayoutEditor.Client.exe");

		/// <summary>
		/// Gets the path to the Security Backup application
		/// </summary>
		public string SecurityBackupAppPath => Path.Combine(InstallationFolder, "NormeRex.Desktop.Security.Backup.exe");

		/// <summary>
		/// Gets the path to the Security Manager application
		/// </summary>
		public string SecurityWizardAppPath => Path.Combine(InstallationFolder, "NormeRex.Desktop.Security.SetupWizard.exe");

		/// <summary>
		/// Gets the path to the Security Configuration Summary application
		/// </summary>
		public string SecuritySummaryAppPath => Path.Combine(InstallationFolder, "NormeRex.Desktop.Security.ConfigurationSummary.exe");

		/// <summary>
		/// Gets the path to the Security Management application
		/// </summary>
		public string SecurityManagementAppPath => Path.Combine(InstallationFolder, "NormeRex.Desktop.Security.Management.exe");

		/// <summary>
		/// Gets the path to the Quick Protocol Editor application
		/// </summary>
		public string ProtocolEditorAppPath => Path.Combine(InstallationFolder, "NormeRex.Desktop.QuickProtocolEditor.exe");

		/// <summary>
		/// Gets the path to the export methods folder.
		/// </summary>
		public string ExportMethodsFolderPath => Path.Combine(InstallationFolder, "ExportMethods");

		/// <summary>
		/// Gets the path to the import methods folder.
		/// </summary>
		public string ImportMethodsFolderPath => Path.Combine(InstallationFolder, import_methods_folderName);

		/// <summary>
		/// Gets the path to the default data
		/// </summary>
		public string PrecannedDataFolder => Path.Combine(InstallationFolder, "Precanned");

		/// <summary>
		/// Gets the path to Work Control files
		/// </summary>
		public string WocFolder => Path.Combine(InstallationFolder, "woc");

		/// <summary>
		/// Gets the path to Help
		/// </summary>
		public string HelpFolder => Path.Combine(InstallationFolder, "Help");

		/// <summary>
		/// Gets the path to the Plug-Ins folder.
		/// </summary>
		public string PluginsFolder => RootPluginsFolder ?? Path.Combine(InstallationFolder, pluginsFolderName);

		/// <summary>
		/// Gets the root plugin folder path from the storage.
		/// </summary>
		private string RootPluginsFolder
		{
			get
			{
				string pluginsFolder = Storage.Machine.MAD.GetString("PlugInsRoot", "");
				// An empty stored value counts as unset, so null is returned and PluginsFolder
				// falls back to the default.
				if (!string.IsNullOrEmpty(pluginsFolder)) return pluginsFolder;
				return null;
			}
		}
	}
}
