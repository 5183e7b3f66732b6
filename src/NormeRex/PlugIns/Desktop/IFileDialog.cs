/*
 * File dialog contract whose Try methods report whether a file was chosen and output one path or
 * an array of paths. Owner, filter and title are optional. The measurements variants take no root
 * folder, and saving can also suggest a file name.
 */
using System.Windows;

namespace NormeRex.PlugIns.Desktop
{
    public interface IFileDialog
    {
        bool TryOpenFile(string rootFolder, out string filePath, Window owner = default, 
            string filter = default, string title = default);

        bool TryOpenFile(string rootFolder, out string[] filePaths, Window owner = default,
            string filter = default, string title = default);

        bool TryOpenMeasurementsFile(out string filePath, Window owner = default,
            string filter = default, string title = default);

        bool TryOpenMeasurementsFile(out string[] filePaths, Window owner = default,
            string filter = default, string title = default);

        bool TrySaveFile(string rootFolder, out string filePath,
            Window owner = default(Window), string filter = default(string), string title = default(string),
            string fileName = default(string));
    }
}
