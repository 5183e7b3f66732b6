/*
 * Declares unpacking a package file and packing a folder into one.
 */
namespace NormeRex.AssayPackageManager
{
    public interface IAssayPackageManager
    {
        IAssayPackage UnPack(string filePath);
        void Pack(string folder, string filePath);
    }
}
