/*
 * Legacy contract used by folder polling that exposes a settable data root path, page and folder
 * names, a per-folder lookup and a preview path for a given file.
 */
using System;
using System.Collections.Generic;
using NormeRex.Data.Helpers;

namespace NormeRex.PlugIns.Interfaces.Desktop
{
    [Obsolete("This is a legacy declaration, used in Folder Poll.")]
    public interface IAdminDataProvider
    {
        string DataRootFilePath { get; set; }

        // Pages and Folders
        IEnumerable<string> PageNames { get; }
        IEnumerable<string> FolderNames { get; }

        string GetFolderShowFiles(string folderName);

        [UsedByLegacyPlugins(null)]
        string GetPreviewPath(string filePath);
    }

}
