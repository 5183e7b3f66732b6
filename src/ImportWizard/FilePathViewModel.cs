/*
 * Presents one file path to a WPF view, deriving its name, folder and timestamps, and offers
 * commands that reveal the file in Explorer or copy its path. Assigning FullPath drives everything
 * else: the derived properties are computed on each read, so the setter raises change
 * notifications for them and then refreshes the copy-button tooltip. The timestamp properties
 * query the file system on every read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace ImportWizard
{
    internal class FilePathViewModel : ViewModelBase
    {
        private const String CopyButtonHelpTipFormat = "Copy {0} file path to clipboard.";
        private string fullPath;
        private string tooltipHelp;
        private readonly RelayCommand openFolderCommand;
        private readonly RelayCommand copyFullPathCommand;

        public FilePathViewModel()
        {
            this.openFolderCommand = new RelayCommand(OpenFolder);
            this.copyFullPathCommand = new RelayCommand(CopyFullPath);
        }
    
        public string FullPath
        {
            get { return this.fullPath; }
            set
            {
                // The comparison ignores case, so a path that differs only in letter case is not
                // stored and raises no notification for the path, name or folder.
                if (!String.Equals(this.fullPath, value, StringComparison.OrdinalIgnoreCase))
                {
                    this.fullPath = value;
                    RaisePropertyChanged(() => FullPath);
                    RaisePropertyChanged(() => FileName);
                    RaisePropertyChanged(() => Folder);
                }
                // Raised even when the path is unchanged, so assigning the same path again makes
                // the view re-read the timestamps after the file changes on disk.
                RaisePropertyChanged(() => LastModified);
                RaisePropertyChanged(() => Created);

                UpdateToolTipForButtonText();
            }
        }

        public string CopyButtonHelpTipText
        { 
            get { return tooltipHelp; }
            private set
            {
                this.tooltipHelp = value;
                RaisePropertyChanged(nameof(CopyButtonHelpTipText));
            }
        }

        private void UpdateToolTipForButtonText()
        {
            // A null or empty path leaves the previous tooltip text in place.
            if (String.IsNullOrEmpty(this.fullPath))
                return;
            // For example, "C:\a\run.assay-protocol" gives "Copy assay-protocol file path to
            // clipboard."; any other path names assay-results.
            CopyButtonHelpTipText = String.Format(CopyButtonHelpTipFormat, 
                this.fullPath.EndsWith(".assay-protocol", StringComparison.OrdinalIgnoreCase) ? 
                ".assay-protocol".TrimStart('.') : ".assay-results".TrimStart('.'));
        }

        public string FileName => Path.GetFileNameWithoutExtension(this.fullPath);

        public string Folder => Path.GetDirectoryName(this.fullPath);

        /// <summary>
        /// File.Exists is false for a missing file or a null path, so the property is null rather
        /// than throwing.
        /// </summary>
        public string Created => !File.Exists(this.fullPath) ? null : File.GetCreationTime(this.fullPath).ToString("G");

        public string LastModified  => !File.Exists(this.fullPath) ? null : File.GetLastWriteTime(this.fullPath).ToString("G");

        public RelayCommand OpenFolderCommand => this.openFolderCommand;

        public RelayCommand CopyFullPathCommand => this.copyFullPathCommand;

        private void OpenFolder()
        {
            // The path is wrapped in quotes so that a path with spaces reaches Explorer as a
            // single argument for /select.
            var psi = Process.Start("explorer.exe", "/e, /select, \"" + this.fullPath + "\"");
        }

        private void CopyFullPath()
        {
            Clipboard.SetText(this.fullPath);
        }
    }
}
