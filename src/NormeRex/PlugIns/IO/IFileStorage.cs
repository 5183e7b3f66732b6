/*
 * Path-based storage operations; the Try methods report success through a bool result, and
 * CreateFolder does not overwrite by default.
 */
namespace NormeRex.PlugIns.IO
{
    public interface IFileStorage
    {
        bool FileExists(string path);

        bool IsReadOnly(string path);

        string ReadAllText(string path);

        bool TryMakeReadOnly(string path);

        bool TryMakeWriteable(string path);

        void DeleteFile(string path);

        void DeleteFolder(string path);

        void CreateFolder(string path, bool overwrite = false);
    }

}
