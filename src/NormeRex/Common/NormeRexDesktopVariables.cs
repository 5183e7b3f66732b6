/*
 * Collects the names, registry flags and file paths that the desktop client applications share. It
 * reads per-user and machine-wide registry values, builds per-user XML paths under local
 * application data, and finds executables in the machine install folder. The executable path
 * properties pick entries of DesktopClientsAppNames by position, so reordering that array changes
 * which program each property points to. Every property reads the registry or environment again on
 * each access, and nothing is cached.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace NormeRex.Common
{
    public static class NormeRexDesktopVariables
    {
        #region Applications

        public const string NormeRexDesktopAnalysisAppName = "NormeRex Desktop Analysis";
        public const string NormeRexDesktopAnalysisLauncherAppName = "NormeRex Desktop Analysis Launcher";
        public const string NormeRexQuiPEAppName = "NormeRex Desktop Quick Protocol Editor";
        public const string SecuritySetupWizardApplicationName = "NormeRex.Desktop.Security.SetupWizard";

        /// <summary>
        /// Position matters here: the executable path properties below read entries 0, 1, 2, 3, 6
        /// and 7 by index.
        /// </summary>
        public static readonly string[] DesktopClientsAppNames = new[]
        {
            "NormeRex.Desktop.Explorer",
            "NormeRex.Desktop.Analysis",
            "NormeRex.Desktop.Analysis.Launcher",
            "NormeRex.Desktop.LayoutEditor.Client",
            SecuritySetupWizardApplicationName,
            "NormeRex.Desktop.Security.Management",
            "NormeRex.Desktop.Security.Backup",
            "NormeRex.Desktop.QuickProtocolEditor"
        };

        #endregion Applications

        public static bool IsDataRootConfigured
        {
            get
            {
                // Only a stored value of exactly 1 reads as configured, which matches the 1 or 0
                // that the setter writes.
                return (int)(RegistryHelper.GetRegistryValueEx(
                    @"HKEY_CURRENT_USER\SOFTWARE\NormeRex\NormeRex Desktop",
                    "configured",
                    0)) == 1;
            }
            set
            {
                // Registry.SetValue creates the key if it is absent, and an int value is stored as
                // a DWORD.
                Registry.SetValue(
                    @"HKEY_CURRENT_USER\SOFTWARE\NormeRex\NormeRex Desktop",
                    "configured",
                    value ? 1 : 0);
            }
        }
        /// <summary>
        /// The path is per user, for example under
        /// AppData\Local\&lt;company&gt;\&lt;product&gt;\MostRecentlyUsedFiles.xml, and it is only
        /// built here, not created.
        /// </summary>
        public static string RecentFileListPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), $"{ApplicationInformation.CompanyName}\\{ApplicationInformation.ProductName}\\MostRecentlyUsedFiles.xml");
            }
        }

        public static string MRUSetingsPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), $"{ApplicationInformation.CompanyName}\\{ApplicationInformation.ProductName}\\MRUSettings.xml");
            }
        }

        public static string FolderPollInstallationFolder
        {
            get
            {
                var path = (string)RegistryHelper.GetRegistryValueEx(
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\NormeRex\Folder Poll",
                    "InstallLocation",
                    string.Empty);

                // Trailing backslashes are stripped, so "C:\Apps\Folder Poll\" becomes
                // "C:\Apps\Folder Poll", and string concatenation by callers won't double the
                // separator.
                return path.TrimEnd('\\');
            }
        }

        public static string InstallationFolder
        {
            get
            {
                var path = (string)RegistryHelper.GetRegistryValueEx(
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\NormeRex\NormeRex Desktop",
                    "InstallLocation",
                    string.Empty);

                // With an empty install location, the app paths below reduce to bare file names
                // such as "NormeRex.Desktop.Explorer.exe", which resolve against the working
                // directory.
                return path.TrimEnd('\\');
            }
        }

        /// <summary>
        /// For example, an install folder of "C:\Program Files\NormeRex Desktop" gives "C:\Program
        /// Files\NormeRex Desktop\NormeRex.Desktop.Explorer.exe".
        /// </summary>
        public static string ExplorerAppPath => Path.Combine(InstallationFolder, DesktopClientsAppNames[0] + ".exe");

        public static string AnalysisAppPath => Path.Combine(InstallationFolder, DesktopClientsAppNames[1] + ".exe");

        public static string AnalysisLauncherAppPath => Path.Combine(InstallationFolder, DesktopClientsAppNames[2] + ".exe");

        public static string LayoutEditorAppPath => Path.Combine(InstallationFolder, DesktopClientsAppNames[3] + ".exe");

        /// <summary>
        /// Index 6 is the Security.Backup entry and index 7 is QuickProtocolEditor, skipping the
        /// two Security entries at 4 and 5.
        /// </summary>
        public static string SecurityBackupAppPath => Path.Combine(InstallationFolder, DesktopClientsAppNames[6] + ".exe");
        public static string QuiPEPath => Path.Combine(InstallationFolder, DesktopClientsAppNames[7] + ".exe");

        public static string WocFolder => Path.Combine(InstallationFolder, "woc");

        public static bool IsChartAllowed
        {
            get
            {
                var regVal = RegistryHelper.GetRegistryValueEx(
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\NormeRex\NormeRex Desktop",
                    "UseAnalysisControls",
                    0);
                // Unlike IsDataRootConfigured, any positive value enables charts, so 2 counts as
                // allowed, and a null result counts as not allowed.
                return regVal == null ? false : (int)regVal > 0;
            }
        }
    }
}
