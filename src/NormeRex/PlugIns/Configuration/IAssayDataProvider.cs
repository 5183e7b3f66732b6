/*
 * Exposes the data root path, page and folder names, and a file filter looked up by folder name.
 */
using System.Collections.Generic;

namespace NormeRex.PlugIns.Configuration
{
    public interface IAssayDataProvider
    {
        string DataRootFilePath { get; set; }

        IEnumerable<string> PageNames { get; }
        IEnumerable<string> FolderNames { get; }
        string GetFileFilter( string folderName );
    }
}
