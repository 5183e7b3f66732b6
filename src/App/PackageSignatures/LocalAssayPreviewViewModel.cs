using NormeRex.Desktop.Explorer.Helpers;
using NormeRex.Desktop.Explorer.ViewModels;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.IO;

namespace App.PackageSignatures
{
    #region Documentation Tags

    /// <summary> 
    /// A class that represents and manages an assay in the application.
    /// </summary>

    #endregion
    internal class LocalAssayPreviewViewModel : AssayPreviewViewModelBase
    {
        private readonly string _filePath;

        /// <summary>
        /// Every read through FilePath uses the temporary copy, never the source file.
        /// </summary>
        private readonly string _tempFilePath;

        public string FilePath
        {
            get { return _tempFilePath; }
        }

        #region Constructors

        #region Documentation Tags

        /// <summary>
        /// Creates a LocalAssayPreviewViewModel instance.
        /// </summary>
        /// <param name="container">Dependency container.</param> 
        /// <param name="filePath">File path of the assay.</param> 
        
        #endregion

        public LocalAssayPreviewViewModel(IDependencyContainer container, string filePath)
            : base(container)
        {
            // The original path is kept so that Launch can open the source file itself and not the
            // temporary copy.
            _filePath = filePath;

            // Assign the temporary file path
            _tempFilePath = FileOperations.CopyToTemp(_filePath, Sandbox);
        }

        #endregion

        #region Methods

        #region Documentation Tags

        /// <summary>
        /// Opens the assay file.
        /// </summary>
        
        #endregion 
        public override void Launch()
        {
            // Block launching if the source file is missing
            if (System.IO.File.Exists(_filePath))
            {
                // The file is opened with the shell's default handler for its extension, using the
                // original path.
                System.Diagnostics.Process.Start(_filePath);
            }
        }

        #endregion 
    }
}
