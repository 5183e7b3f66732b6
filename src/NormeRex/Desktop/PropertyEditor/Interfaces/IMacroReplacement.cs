/*
 * Contract for substituting macros in file and folder paths.
 */
namespace NormeRex.Desktop.PropertyEditor.Interfaces
{
    public interface IMacroReplacement
    {
        string ReplaceForFilePath(string filePath);

        string ReplaceForFolderPath(string folderPath);
    }
}
