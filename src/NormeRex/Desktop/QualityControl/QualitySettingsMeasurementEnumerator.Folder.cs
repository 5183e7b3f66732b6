using NormeRex.Data.Xml;
using NormeRex.PlugIns.IO;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Desktop.QualityControl
{
    public partial class QualitySettingsMeasurementEnumerator
    {
        /// <summary>
        /// The files of the settings' folder that match its search pattern (all files when none is given); nothing
        /// when no folder is named or it does not exist.
        /// </summary>
        private IEnumerable<IFile> GetFilesFromFolder(QualityControlFiles files)
        {
            if (string.IsNullOrEmpty(files.Folder))
                return Enumerable.Empty<IFile>();

            IFolder folder = FileSystem.GetFolder(files.Folder);
            if (folder == null || !FileOperations.Exists(folder))
                return Enumerable.Empty<IFile>();

            string pattern = string.IsNullOrEmpty(files.Search) ? "*" : files.Search;
            return FileOperations.Execute(f => f.GetFiles(pattern), folder);
        }
    }
}
