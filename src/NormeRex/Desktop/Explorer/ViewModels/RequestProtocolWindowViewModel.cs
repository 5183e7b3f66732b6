/*
 * Collects the details of an assay protocol request and up to three optional attachment files,
 * then packages them as a zip archive. The constructor resolves the dialog, assay-data and
 * package-manager services once. File operations and the sandbox are resolved from the container
 * each time they are needed. The browse commands fill the attachment paths from a file dialog, and
 * the clear commands reset them to empty. CreateRequest serializes the text fields to XML in a
 * temporary folder under the sandbox root, copies any attachments that exist, packs the folder
 * into a zip in the user's Personal folder, removes the temporary folder and returns the zip path.
 */
using System;
using System.IO;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Common.Desktop;
using NormeRex.Data;
using NormeRex.Desktop.Explorer.Models;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Packages;

namespace NormeRex.Desktop.Explorer.ViewModels
{
    public class RequestProtocolWindowViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Kept after construction because CreateRequest and the FileOperations property still
        /// resolve services from it later.
        /// </summary>
        private readonly IDependencyContainer _container;
        private readonly IFileDialog _fileDialog;
        private readonly IAssayData _assayData;
        private readonly IAssayPackageManager _assayPackageManager;

        /// <summary>
        /// Text fields bound to the form; they start as null until the user types something.
        /// </summary>
        private string _assayName;
        private string _manufacturer;
        private string _productCode;
        private string _description;
        private string _otherSignificant;
        /// <summary>
        /// Attachment paths can only be changed by the browse and clear commands. They are null
        /// before the first browse and empty after a clear.
        /// </summary>
        private string _exampleRawDataFilePath;
        private string _kitInsertPDFFilePath;
        private string _otherFilesArchiveFilePath;

        private readonly RelayCommand _clearExampleRawDataFilePathCommand;
        private readonly RelayCommand _clearKitInsertPDFFilePathCommand;
        private readonly RelayCommand _clearOtherFilesArchiveFilePathCommand;
        private readonly RelayCommand _browseExampleRawDataCommand;
        private readonly RelayCommand _browseKitInsertPDFCommand;
        private readonly RelayCommand _browseOtherFilesArchiveCommand;

        #endregion


        #region Constructor

        /// <summary>
        /// Throws ArgumentNullException for a null container before anything is resolved.
        /// </summary>
        public RequestProtocolWindowViewModel(IDependencyContainer container)
        {
            if (container == null) throw new ArgumentNullException("container");
            _container = container;

            // Goes through the Container property, which reads _container, so this must come after
            // the assignment above.
            _fileDialog = Container.Resolve<IFileDialog>();
            _assayData = Container.Resolve<IAssayData>();
            _assayPackageManager = Container.Resolve<IAssayPackageManager>();

            _clearExampleRawDataFilePathCommand = new RelayCommand(ClearExampleRawDataFilePathCommand_OnExecute);
            _clearKitInsertPDFFilePathCommand = new RelayCommand(ClearKitInsertPDFFilePathCommand_OnExecute);
            _clearOtherFilesArchiveFilePathCommand = new RelayCommand(ClearOtherFilesArchiveFilePathCommand_OnExecute);
            _browseExampleRawDataCommand = new RelayCommand(BrowseExampleRawDataCommand_OnExecute);
            _browseKitInsertPDFCommand = new RelayCommand(BrowseKitInsertPDFCommand_OnExecute);
            _browseOtherFilesArchiveCommand = new RelayCommand(BrowseOtherFilesArchiveCommand_OnExecute);
        }

        #endregion


        #region Properties

        private IDependencyContainer Container
        {
            get { return _container; }
        }

        private IFileDialog FileDialog
        {
            get { return _fileDialog; }
        }

        private IAssayData AssayData
        {
            get { return _assayData; }
        }

        private IAssayPackageManager AssayPackageManager
        {
            get { return _assayPackageManager; }
        }

        /// <summary>
        /// Resolved again on every access, unlike the three services cached in the constructor, so
        /// each Copy in CreateRequest asks the container anew.
        /// </summary>
        private IProtectedFileOperations FileOperations
        {
            get { return Container.Resolve<IProtectedFileOperations>(); }
        }    

        public string AssayName
        {
            get { return _assayName; }
            set
            {
                // string.Equals compares ordinally and accepts nulls. Assigning an identical value
                // returns early and raises no PropertyChanged. Null and empty count as different,
                // so they still notify.
                if (string.Equals(_assayName, value)) return;
                _assayName = value;
                RaisePropertyChanged("AssayName");
            }
        }

        public string Manufacturer
        {
            get { return _manufacturer; }
            set
            {
                if (string.Equals(_manufacturer, value)) return;
                _manufacturer = value;
                RaisePropertyChanged("Manufacturer");
            }
        }

        public string ProductCode
        {
            get { return _productCode; }
            set
            {
                if (string.Equals(_productCode, value)) return;
                _productCode = value;
                RaisePropertyChanged("ProductCode");
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (string.Equals(_description, value)) return;
                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        public string OtherSignificant
        {
            get { return _otherSignificant; }
            set
            {
                if (string.Equals(_otherSignificant, value)) return;
                _otherSignificant = value;
                RaisePropertyChanged("OtherSignificant");
            }
        }

        public string ExampleRawDataFilePath
        {
            get { return _exampleRawDataFilePath; }
            // Private setter; the view reads this path but cannot write it directly.
            private set
            {
                if (string.Equals(_exampleRawDataFilePath, value)) return;
                _exampleRawDataFilePath = value;
                RaisePropertyChanged("ExampleRawDataFilePath");
            }
        }

        public string KitInsertPDFFilePath
        {
            get { return _kitInsertPDFFilePath; }
            private set
            {
                if (string.Equals(_kitInsertPDFFilePath, value)) return;
                _kitInsertPDFFilePath = value;
                RaisePropertyChanged("KitInsertPDFFilePath");
            }
        }

        public string OtherFilesArchiveFilePath
        {
            get { return _otherFilesArchiveFilePath; }
            private set
            {
                if (string.Equals(_otherFilesArchiveFilePath, value)) return;
                _otherFilesArchiveFilePath = value;
                RaisePropertyChanged("OtherFilesArchiveFilePath");
            }
        }


        /// <summary>
        /// Created without a CanExecute predicate, so the bound buttons are always enabled.
        /// </summary>
        public RelayCommand ClearExampleRawDataFilePathCommand
        {
            get { return _clearExampleRawDataFilePathCommand; }
        }

        public RelayCommand ClearKitInsertPDFFilePathCommand
        {
            get { return _clearKitInsertPDFFilePathCommand; }
        }

        public RelayCommand ClearOtherFilesArchiveFilePathCommand
        {
            get { return _clearOtherFilesArchiveFilePathCommand; }
        }

        public RelayCommand BrowseExampleRawDataCommand
        {
            get { return _browseExampleRawDataCommand; }
        }

        public RelayCommand BrowseKitInsertPDFCommand
        {
            get { return _browseKitInsertPDFCommand; }
        }

        public RelayCommand BrowseOtherFilesArchiveCommand
        {
            get { return _browseOtherFilesArchiveCommand; }
        }


        #endregion


        #region Methods

        public string CreateRequest()
        {
            // Only AssayName is defaulted to empty; the other text fields may go into the XML as
            // null. Each attachment keeps just its file name, e.g. C:\data\run1.csv becomes
            // run1.csv. An unset path becomes "" via GetFileName("").
            var request = new RequestProtocol
                              {
                                  AssayName = AssayName ?? "",
                                  Manufacturer = Manufacturer,
                                  ProductCode = ProductCode,
                                  Description = Description,
                                  OtherSignificant = OtherSignificant,
                                  ExampleRawDataFileName = Path.GetFileName(ExampleRawDataFilePath ?? ""),
                                  KitInsertPDFFileName = Path.GetFileName(KitInsertPDFFilePath ?? ""),
                                  OtherFilesArchiveFileName = Path.GetFileName(OtherFilesArchiveFilePath ?? ""),
                              };

            // Create the package
            var sandbox = Container.Resolve<ISandbox>();
            // The folder name is fixed, so every call reuses the same location; CreateDirectory
            // does nothing if it already exists.
            string root = Path.Combine(sandbox.Root, "ProtocolRequestTmp");

            Directory.CreateDirectory(root);

            // The XML always has this fixed name inside the temporary folder, next to the copied
            // attachments.
            string protocolRequestFilePath = Path.Combine(root, "protocolRequest.xml");
            bool result = ModelSerializer.SerializeToFile(request, protocolRequestFilePath);

            // File.Exists is false for null, empty or no-longer-present paths, so unset or cleared
            // attachments are skipped. The copy target uses the bare name recorded in the request,
            // so the XML names match the packed files.
            if (File.Exists(ExampleRawDataFilePath))
            {
                FileOperations.Copy(ExampleRawDataFilePath, Path.Combine(root, request.ExampleRawDataFileName), true,
                                    true);
            }

            if (File.Exists(KitInsertPDFFilePath))
            {
                FileOperations.Copy(KitInsertPDFFilePath, Path.Combine(root, request.KitInsertPDFFileName), true, true);
            }

            if (File.Exists(OtherFilesArchiveFilePath))
            {
                FileOperations.Copy(OtherFilesArchiveFilePath, Path.Combine(root, request.OtherFilesArchiveFileName),
                                    true, true);
            }

            // The archive name is fixed, so each request packs to the same path in the Personal
            // special folder.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                                       "ProtocolRequest.zip");
            AssayPackageManager.Pack(root, path);

            // Cleanup failures are swallowed so that the already created zip path is still
            // returned.
            try
            {
                Directory.Delete(root, true);
            }
            catch (Exception)
            {
            }

            return path;
        }

        private void BrowseExampleRawDataCommand_OnExecute()
        {
            // The filter uses the "description|pattern" form of Windows file dialogs; this one
            // allows any extension.
            var result = BrowseProtocolFile("Any File Type|*.*");
            // A null or empty result from the dialog leaves the previously chosen path unchanged.
            if (!string.IsNullOrEmpty(result)) ExampleRawDataFilePath = result;
        }

        private void BrowseKitInsertPDFCommand_OnExecute()
        {
            var result = BrowseProtocolFile("PDF Document|*.pdf");
            if (!string.IsNullOrEmpty(result)) KitInsertPDFFilePath = result;
        }

        private void BrowseOtherFilesArchiveCommand_OnExecute()
        {
            var result = BrowseProtocolFile("Archive File|*.zip");
            if (!string.IsNullOrEmpty(result)) OtherFilesArchiveFilePath = result;
        }

        /// <summary>
        /// Shared by the three browse commands; only the filter differs between them.
        /// </summary>
        private string BrowseProtocolFile(string fileTypeFilter)
        {
            string filePath;
            // Starts from AssayData.XsltFolderPath. The boolean result is not consulted, so
            // callers decide from whether filePath is empty.
            bool result = FileDialog.TryOpenFile(AssayData.XsltFolderPath, out filePath, null, fileTypeFilter);
            return filePath;
        }

        private void ClearExampleRawDataFilePathCommand_OnExecute()
        {
            // Clears with "" rather than null; CreateRequest treats both the same, since neither
            // passes File.Exists.
            ExampleRawDataFilePath = "";
        }

        private void ClearKitInsertPDFFilePathCommand_OnExecute()
        {
            KitInsertPDFFilePath = "";
        }

        private void ClearOtherFilesArchiveFilePathCommand_OnExecute()
        {
            OtherFilesArchiveFilePath = "";
        }

        #endregion
    }
}
