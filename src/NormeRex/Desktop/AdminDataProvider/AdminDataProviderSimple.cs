/*
 * Serves admin data (the data root path, page names, folder names and per-folder file filters) by
 * passing calls through to one assay data provider. That provider is created in the constructor on
 * top of registry-backed storage with a log.
 */
using System;
using NormeRex.Desktop.Configuration;
using NormeRex.Desktop.Logging;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.Desktop.AdminDataProvider
{
    public class AdminDataProviderSimple : IAdminDataProvider
    {
        private readonly IAssayDataProvider _adminDataProvider;

        public AdminDataProviderSimple()
        {
            // Each instance builds its own provider chain here rather than receiving one, so every
            // call below goes to this one provider.
            _adminDataProvider = new AssayDataProvider(new RegistryStorage(new Log()));
        }

        private IAssayDataProvider Provider => _adminDataProvider;

        public string DataRootFilePath
        {
            get { return Provider.DataRootFilePath; }
            // The value is passed through unchecked, so any null or path checks happen inside the
            // provider.
            set { Provider.DataRootFilePath = value; }
        }

        public System.Collections.Generic.IEnumerable<string> PageNames
        {
            get { return Provider.PageNames; }
        }

        public System.Collections.Generic.IEnumerable<string> FolderNames
        {
            get { return Provider.FolderNames; }
        }

        public string GetFolderShowFiles(string folderName)
        {
            // The folder's "show files" setting is the provider's file filter for that folder
            // name.
            return Provider.GetFileFilter(folderName);
        }

        #region Legacy PlugIn Interface Members - Not Used in AssayDataProvider

        [Obsolete("Method is not used, required for backward compatibility with an older version of Folder Poll")]
        public string GetPreviewPath(string filePath)
        {
            // Returns an empty string for any path, including null, without consulting the
            // provider.
            return string.Empty;
        }

        #endregion
    }
}
