/*
 * Common base for files and folders: path, name and an existence check.
 */
namespace NormeRex.PlugIns.IO
{
    public interface IFileSystemEntity
    {
        string Path { get; }
        string Name { get; }

        bool Exists();
    }
}
