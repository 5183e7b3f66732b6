/*
 * Backs the archive dialog by holding the target folder, the choice between all entries and an end
 * date, and the delete option, and it raises change notifications so bound views refresh. The
 * constructor sets the defaults: the user's personal folder, all entries, today as the end date,
 * and deletion on. After that, only the browse command changes the target folder.
 * BuildArchiveSettings reads the current choices and turns them into LogCleanupOptions for the
 * export.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace App.Archiving
{
    internal class ArchiveViewModel : ViewModelBase
    {
        private readonly IFileSystem _FileSystem;

        private readonly ILog _Log;

        private string _TargetFolder;

        private bool _IsAllEntries;

        private DateTime _EndDate;

        private bool _DeleteArchivedLogs;

        private readonly RelayCommand _BrowseTargetFolderCommand;


        public ArchiveViewModel(IFileSystem fileSystem, ILog log)
        {
            _FileSystem = fileSystem;
            _Log = log;

            _BrowseTargetFolderCommand = new RelayCommand(this.OnBrowseTargetFolder);

            this.TargetFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            this.IsAllEntries = true;
            this.EndDate = DateTime.Today;

            this.DeleteArchivedLogs = true;
        }

        private IFileSystem FileSystem
        {
            get { return _FileSystem; }
        }

        private ILog Log
        {
            get { return _Log; }
        }

        public string TargetFolder
        {
            get { return _TargetFolder; }
            private set
            {
                // An equal value returns early, so no change notification is raised when nothing
                // changed.
                if (this._TargetFolder == value)
                    return;

                _TargetFolder = value;
                this.RaisePropertyChanged(nameof(TargetFolder));
            }
        }

        public bool IsAllEntries
        {
            get { return _IsAllEntries; }
            set
            {
                if (this._IsAllEntries == value)
                    return;

                _IsAllEntries = value;
                this.RaisePropertyChanged(nameof(IsAllEntries));
                // EndDateDescription is computed from IsAllEntries, so its binding must be told
                // here to read it again.
                this.RaisePropertyChanged(nameof(EndDateDescription));
            }
        }

        public DateTime EndDate
        {
            get { return _EndDate; }
            set
            {
                if (this._EndDate == value)
                    return;

                _EndDate = value;
                this.RaisePropertyChanged(nameof(EndDate));
            }
        }

        public bool DeleteArchivedLogs
        {
            get { return _DeleteArchivedLogs; }
            set
            {
                if (this._DeleteArchivedLogs == value)
                    return;

                _DeleteArchivedLogs = value;
                this.RaisePropertyChanged(nameof(DeleteArchivedLogs));
                // ArchivedLogsActionDescription depends on this flag and is refreshed the same
                // way.
                this.RaisePropertyChanged(nameof(ArchivedLogsActionDescription));
            }
        }

        public string EndDateDescription
        {
            get { return this.GetEndDateDescription(); }
        }

        public string ArchivedLogsActionDescription
        {
            get { return this.GetArchivedLogsActionDescription(); }
        }

        public RelayCommand BrowseTargetFolderCommand { get { return _BrowseTargetFolderCommand; } }


        private void OnBrowseTargetFolder()
        {
            // The dialog opens at the current target folder under My Computer and lets the user
            // create a new folder.
            var dialog = new System.Windows.Forms.FolderBrowserDialog 
            {
                ShowNewFolderButton = true,
                SelectedPath = TargetFolder,
                RootFolder = Environment.SpecialFolder.MyComputer
            };

            // Cancelling or closing the dialog keeps the previous folder.
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            this.TargetFolder = dialog.SelectedPath;
        }

        public LogCleanupOptions BuildArchiveSettings()
        {
            // The folder path is resolved through the file system abstraction when the settings
            // are built, not when the folder is chosen.
            var target = this.FileSystem.GetFolder(this.TargetFolder);

            // In end-date mode the end date is passed on. In all-entries mode it is dropped,
            // though it keeps its value in the view model.
            if(!this.IsAllEntries)
                return LogCleanupOptions.ForEndDate(target, this.EndDate, this.DeleteArchivedLogs);

            return LogCleanupOptions.ForAllEntries(target, this.DeleteArchivedLogs);
        }

        private string GetEndDateDescription()
        {
            // Only the mode picks the text, and the end date is not part of it, which is why
            // EndDate changes raise no description update.
            return this.IsAllEntries ? "all entries." : $"all entries added up the specified end date.";
        }

        private string GetArchivedLogsActionDescription()
        {
            return this.DeleteArchivedLogs
                ? "Archived log entries will be removed from the current logs."
                : "Archived log entries will remain in the current logs.";
        }
    }
}
