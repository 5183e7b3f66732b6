/*
 * Replaces macros in a path string, with separate methods for file paths and folder paths.
 */
namespace NormeRex.PlugIns.Interfaces
{

    public interface IMacroReplacement
    {
        string ReplaceForFilePath(string filePath);
        string ReplaceForFolderPath(string folderPath);
    }
}
