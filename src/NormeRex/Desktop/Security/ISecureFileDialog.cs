/*
 * Open and save dialogs that take a root folder and report success as a bool, returning the chosen
 * paths through out parameters.
 */
namespace NormeRex.Desktop.Security
{
    public interface ISecureFileDialog
    {
        bool TryOpenFiles(string rootFolder, object owner, string filter, string title, bool multiSelect, out string[] filePaths);
        bool TrySaveFile(string rootFolder, object owner, string filter, string title, out string filePath);
    }
}
