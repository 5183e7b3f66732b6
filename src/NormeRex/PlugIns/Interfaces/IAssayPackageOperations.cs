/*
 * Launches an assay package, or opens it in the launcher or QuiPE, given its full path.
 */
namespace NormeRex.PlugIns.Interfaces
{
    public interface IAssayPackageOperations
    {
        void LaunchAssayPackage(string packageFullPath, bool isResults = false, string args = "");
        void OpenLauncher(string packageFullPath);
        void OpenQuiPE(string packageFullPath);
    }
}
