/*
 * Contract for three operations, each given a package's full path.
 */
namespace NormeRex.PlugIns.Launcher
{
    public interface IPackageEditors
    {
        void OpenProtocolEditor(string packageFullPath);

        void OpenLauncher(string packageFullPath);

        /// <summary>
        /// Callers may omit args, which then defaults to an empty string.
        /// </summary>
        void LaunchAssayPackage(string packageFullPath, string args = "");
    }
}
