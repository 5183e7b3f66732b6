/*
 * Resolves address strings to folder and file handles, and exposes known folders.
 */
namespace NormeRex.PlugIns.IO
{
    public interface IFileSystem
    {
        IKnownFolders KnownFolders { get; }

        IFolder GetFolder(string address);

        IFile GetFile(string address);
    }
}
