/*
 * Unpacks a package file into an IAssayPackage and packs a folder into a file.
 */
namespace NormeRex.PlugIns.Packages
{
    public interface IAssayPackageManager
    {
        IAssayPackage UnPack(string filePath);

        void Pack(string folder, string filePath);
    }
}
