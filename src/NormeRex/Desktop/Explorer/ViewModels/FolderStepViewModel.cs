/*
 * A folder-browsing step that wraps a resolved FileExplorerControl, tracks a root folder and the
 * folder currently shown, and builds a preview view model for the selected file. SetRootFolder
 * fixes the root and the tab labels, and ApplyConfiguration later restores a saved folder, falling
 * back to the root. GetActualConfiguration hands that folder back for saving. UpdatePreview
 * disposes the old preview and picks a new one: first an HTML preview from a package or a sidecar
 * file, then a viewer chosen by file extension. Changes to two settings rebuild the preview for
 * the last file.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using LogicNP.FileViewControl;
using GalaSoft.MvvmLight;
using Command = NormeRex.Desktop.Explorer.Properties;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.Desktop.Explorer.Views;
using App.PackageSignatures;

namespace NormeRex.Desktop.Explorer.ViewModels
{
    public sealed class FolderStepViewModel : StepViewModelBase
    {
        string _currentFolderPath;
        /// <summary>
        /// Last file passed to UpdatePreview, kept so OnSettingsPropertyChanged can rebuild the
        /// preview without a new selection.
        /// </summary>
        string _filePath;
        AssayPreviewViewModelBase _preview;

        public FolderStepViewModel(IDependencyContainer container)
            : base(container)
        {
            FileExplorer = Container.Resolve<FileExplorerControl>();
            FileExplorer.CurrentFolderChanged += OnCurrentFolderChanged;
            Settings.PropertyChanged += OnSettingsPropertyChanged;
        }

        public FileExplorerControl FileExplorer { get; }

        /// <summary>
        /// Reads and writes go straight to Settings, so pane widths persist there; no change
        /// notification is raised here.
        /// </summary>
        public double LeftColumnWidth
        {
            get
            {
                return Settings.BrowserPaneWidth;
            }
            set
            {
                Settings.BrowserPaneWidth = value;
            }
        }

        public double RightColumnWidth
        {
            get
            {
                return Settings.ExplorerPreviewPaneWidth;
            }
            set
            {
                Settings.ExplorerPreviewPaneWidth = value;
            }
        }

        public AssayPreviewViewModelBase Preview
        {
            get
            {
                return _preview;
            }
            private set
            {
                if (_preview == value) return;
                _preview = value;
                RaisePropertyChanged(() => Preview);
            }
        }

        public event Action<FolderStepViewModel, string> CurrentFolderChanged;

        void RaiseCurrentFolderChanged(string path)
        {
            CurrentFolderChanged?.Invoke(this, path);
        }

        public string RootPath { get; private set; }

        public void SetRootFolder(string folderPath)
        {
            RootPath = folderPath;
            _currentFolderPath = RootPath;

            // Header and TabName both get the last path segment, for example "proj" for
            // C:\data\proj.
            Header = TabName = Path.GetFileName(RootPath);

            var baseDir = Path.GetDirectoryName(RootPath);

            // Name is the root path minus its parent directory and one separator. For
            // C:\data\proj, the parent C:\data has 7 characters and Substring(8) gives "proj". For
            // C:\proj, the parent C:\ is trimmed to C:, and Substring(3) gives "proj". A path with
            // no parent gets an empty Name.
            Name = !string.IsNullOrEmpty(baseDir)
                ? _currentFolderPath.Substring(baseDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length + 1)
                : "";
        }

        void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only these two settings can change which preview is built, so only they trigger a
            // rebuild with the last file.
            if (args.PropertyName == nameof(Settings.LaunchProtocolWithOptions) || args.PropertyName == nameof(Settings.ShowProtocolEditor))
            {
                UpdatePreview(_filePath);
            }
        }

        #region StepViewModelBase

        public override object GetActualConfiguration()
        {
            // Returns the stored folder, which ApplyConfiguration takes back in to restore the
            // view.
            return _currentFolderPath;
        }

        #endregion

        #region Preview

        public void UpdatePreview(string filePath)
        {
            _filePath = filePath;

            // The old preview is disposed before the new one replaces it; a null or empty path
            // leaves Preview null.
            Preview?.Dispose();

            Preview = CreatePreview(filePath);

            GC.Collect();
        }

        AssayPreviewViewModelBase CreatePreview(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) return null;

            // HTML previews take priority over the extension switch. For package types, the
            // package is unpacked even when no file check has been made yet.
            var previewPath = GetPreviewPath(filePath);
            if (previewPath != null)
            {
                return new BrowserPreviewViewModel(Container, previewPath);
            }

            var extension = Path.GetExtension(filePath).ToLowerInvariant();

            // Any extension reaching the switch without a file on disk yields no preview.
            if (!File.Exists(filePath)) return null;

            switch (extension)
            {
                case ".assay-protocol":
                    return new LocalProtocolPreviewViewModel(Container, filePath);
                case ".assay-results":
                    return new LocalResultsPreviewViewModel(Container, filePath);
                case ".assay-samplelayout":
                    return new SampleLayoutPreviewViewModel(Container, filePath);
                case ".pdf":
                    return new PdfReportPreviewViewModel(Container, filePath);
                case ".xlsx":
                    return new XlsxReportPreviewViewModel(Container, filePath);
                case ".txt":
                case ".xml":
                case ".dat":
                    return new LocalAssayPreviewViewModel(Container, filePath);
            }

            return null;
        }

        string GetPreviewPath(string filePath)
        {
            var extension = (Path.GetExtension(filePath) ?? "").ToLowerInvariant();
            if (extension == ".assay-protocol" || extension == ".assay-results")
            {
                // If the package holds no preview.htm, this returns null, and CreatePreview falls
                // through to the extension-based viewer.
                return GetPreviewFilePathFromAssayPackage(filePath, @"preview.htm");
            }

            if (extension == ".apr" || extension == ".ars")
            {
                // For example, C:\r\run1.ars looks for C:\r\Preview - run1.mht. If that file is
                // missing, the switch handles the file and, having no case for .ars, returns null.
                var prefix = Path.GetFileNameWithoutExtension(filePath);
                var previewPath = Path.Combine(Path.GetDirectoryName(filePath),
                    "Preview - " + prefix + ".mht");

                if (File.Exists(previewPath))
                {
                    return previewPath;
                }
            }

            return null;
        }

        string GetPreviewFilePathFromAssayPackage(string filePath, string previewFileNameTemplate)
        {
            using (var package = AssayPackageManager.UnPack(filePath))
            {
                // If the unpack fails, this returns a resource string rather than null, so
                // CreatePreview treats it as a preview path.
                if (package == null || !Directory.Exists(package.UnPackedFolder)) return Command.Resources.UnableExtractPreviewFile;

                var previewFile = Directory
                    .EnumerateFiles(package.UnPackedFolder, previewFileNameTemplate, SearchOption.TopDirectoryOnly)
                    .FirstOrDefault();

                if (!string.IsNullOrEmpty(previewFile) && File.Exists(previewFile))
                {
                    var fileExtension = Path.GetExtension(previewFile);

                    // The preview file is copied to a generated sandbox path with the same
                    // extension before the using block disposes the package.
                    var outputFile = Sandbox.GeneratePath(fileExtension, "AdminDataProvider");

                    File.Copy(previewFile, outputFile);
                    return outputFile;
                }
            }
            return null;
        }

        #endregion

        public string GetParentIfAvailable()
        {
            // A parent is offered only when the current folder lies strictly below the root, so
            // navigation cannot climb above RootPath.
            if (_currentFolderPath != null && IsSubPath(_currentFolderPath, RootPath))
            {
                return Path.GetDirectoryName(_currentFolderPath);
            }
            return null;
        }

        public override void ApplyConfiguration(object configuration)
        {
            var actualConfiguration = configuration as string;

            // A null or non-string configuration restores the root folder.
            _currentFolderPath = actualConfiguration ?? RootPath;

            FileExplorer.DataContext = this;

            // Compares the raw configuration, not the fallback, with the explorer's folder,
            // ignoring case. A null configuration therefore reselects RootPath unless the
            // explorer's folder is also null.
            if (!StringComparer.InvariantCultureIgnoreCase.Equals(actualConfiguration, FileExplorer.CurrentFolder))
            {
                FileExplorer.SelectRoot(_currentFolderPath);
            }
        }

        void OnCurrentFolderChanged(FileViewWPF sender, string path)
        {
            var currentFolder = _currentFolderPath;
            
            // Raises only when the explorer's folder differs from the stored folder. The stored
            // folder is not updated here; it changes only through SetRootFolder or
            // ApplyConfiguration.
            if (!StringComparer.InvariantCultureIgnoreCase.Equals(currentFolder, FileExplorer.CurrentFolder))
            {
                RaiseCurrentFolderChanged(path);
            }
        }

        /// <summary>
        /// The path must start with the root and be at least two characters longer. With root
        /// C:\data (7 characters), C:\data\a (9) qualifies, but C:\data\ (8) does not.
        /// </summary>
        private static bool IsSubPath(string path, string root) =>
            path.StartsWith(root, StringComparison.InvariantCultureIgnoreCase)
                ? path.Length > root.Length + 1
                : false;

        protected override void Dispose(bool isDisposing)
        {
            // The preview is disposed before the base class releases its own resources.
            Preview?.Dispose();
            base.Dispose(isDisposing);
        }
    }
}
