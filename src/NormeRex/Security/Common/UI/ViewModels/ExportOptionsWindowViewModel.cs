/*
 * Backs the export options dialog: the user picks XML or CSV, complete or filtered log, and a
 * target file, and the chosen values are passed to an externally supplied exporter. Initialize
 * must be called before browsing or exporting, because it supplies the file name prefix and the
 * Exporter that Export invokes. The view calls ValidateExport and then Export only when no error
 * comes back. CompleteLog and FilteredLog clear each other, and changing the format clears
 * FilePath, so the options cannot disagree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace NormeRex.Security.Common.UI.ViewModels
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using NormeRex.PlugIns.Desktop;
    using NormeRex.Security.Common.Export;

    /// <summary>
    /// Represents log export options.
    /// </summary>
    public class ExportOptionsWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by Initialize. It stays null until then, and string.Format writes a null
        /// argument as an empty string.
        /// </summary>
        private string _fileNamePrefix;

        private Exporter _exporter;
        private string _filePath;
        private bool _completeLog;
        private bool _filteredLog;
        private readonly List<ExportFormat> _exportFormats;
        private int _selectedExportFormatIndex;
        private bool _isFilteredExportAvailable;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportOptionsWindowViewModel"/> class.
        /// </summary>
        public ExportOptionsWindowViewModel()
        {
            this.BrowseCommand = new RelayCommand(this.OnBrowse);

            // The list order fixes the index values: 0 is XML and 1 is CSV.
            // SelectedExportFormatIndex and SelectedExportFormat depend on this order.
            this._exportFormats = new List<ExportFormat>
            {
                new ExportFormat(ExportFormatType.Xml, "XML", "xml", "XML Files|*.xml"),
                new ExportFormat(ExportFormatType.Csv, "CSV", "csv", "Comma Separated Values Files|*.csv"),
            };

            this._selectedExportFormatIndex = 0;
            // Goes through the setter so that a change notification is raised. FilteredLog is
            // already false, so the two flags start out consistent.
            this.CompleteLog = true;
        }

        private Exporter Exporter
        {
            get
            {
                return this._exporter;
            }

            set
            {
                this._exporter = value;
            }
        }

        /// <summary>
        /// Gets or sets export file path.
        /// </summary>
        public string FilePath
        {
            get
            {
                return this._filePath;
            }

            set
            {
                if (Equals(this._filePath, value))
                {
                    return;
                }

                this._filePath = value;
                this.RaisePropertyChanged("FilePath");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to export complete log.
        /// </summary>
        public bool CompleteLog
        {
            get
            {
                return this._completeLog;
            }

            set
            {
                if (this._completeLog == value)
                {
                    return;
                }

                this._completeLog = value;
                // Only a true value clears the other flag. Setting CompleteLog to false leaves
                // FilteredLog as it was, so both can be false at once.
                if (value)
                {
                    this.FilteredLog = false;
                }

                this.RaisePropertyChanged("CompleteLog");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to export only filtered log.
        /// </summary>
        public bool FilteredLog
        {
            get
            {
                return this._filteredLog;
            }

            set
            {
                if (this._filteredLog == value)
                {
                    return;
                }

                this._filteredLog = value;
                // Selecting a filtered export clears CompleteLog. Export then passes false as its
                // first argument.
                if (value)
                {
                    this.CompleteLog = false;
                }

                this.RaisePropertyChanged("FilteredLog");
            }
        }

        /// <summary>
        /// Gets the export formats.
        /// </summary>
        public IEnumerable<ExportFormat> ExportFormats
        {
            get
            {
                return this._exportFormats;
            }
        }

        /// <summary>
        /// Gets or sets the selected export format index.
        /// </summary>
        public int SelectedExportFormatIndex
        {
            get
            {
                return this._selectedExportFormatIndex;
            }

            set
            {
                if (this._selectedExportFormatIndex == value)
                {
                    return;
                }

                this._selectedExportFormatIndex = value;
                this.RaisePropertyChanged("SelectedExportFormatIndex");
                // A path chosen earlier carries the previous format's extension. Clearing it makes
                // the user browse again, and until then ValidateExport fails on the empty path.
                this.FilePath = string.Empty;
            }
        }

        /// <summary>
        /// Gets the selected export format.
        /// </summary>
        public ExportFormat SelectedExportFormat
        {
            get
            {
                // Any index outside 0 to Count-1 gives null rather than throwing. For example, -1
                // (nothing selected) or 2 (with the two formats) both return null.
                if (this._selectedExportFormatIndex > -1)
                {
                    if (this._selectedExportFormatIndex < this._exportFormats.Count)
                    {
                        return this._exportFormats[this._selectedExportFormatIndex];
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether filtered export is available.
        /// </summary>
        public bool IsFilteredExportAvailable
        {
            get
            {
                return this._isFilteredExportAvailable;
            }

            private set
            {
                if (this._isFilteredExportAvailable == value)
                {
                    return;
                }

                this._isFilteredExportAvailable = value;
                this.RaisePropertyChanged("IsFilteredExportAvailable");
            }
        }

        /// <summary>
        /// Gets the browse command.
        /// </summary>
        public RelayCommand BrowseCommand { get; }

        private void OnBrowse()
        {
            // The dialog needs a filter and an extension, so browsing without a selected format
            // throws instead of opening it.
            if (this.SelectedExportFormat == null)
            {
                throw new InvalidOperationException("Export format is not selected");
            }

            var fileDialog = new SaveFileDialog();
            fileDialog.Filter = this.SelectedExportFormat.FileDialogFormat;
            fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Suggests the name prefix_MonthName.dd.yyyy HH.mm.ss.ext. The month name is written
            // in full in the current culture, and the time uses dots because colons are not
            // allowed in file names.
            fileDialog.FileName = string.Format("{0}_{1:MMMM.dd.yyyy HH.mm.ss}.{2}", this._fileNamePrefix, DateTime.Now, this.SelectedExportFormat.Extension);

            // ShowDialog returns null or false on cancel. In that case FilePath keeps its previous
            // value.
            if (fileDialog.ShowDialog().GetValueOrDefault())
            {
                this.FilePath = fileDialog.FileName;
            }
        }

        /// <summary>
        /// Initializes log filter options.
        /// </summary>
        /// <param name="isFilteredExportEnabled">Filtered export state</param>
        /// <param name="fileNamePrefix">File name.</param>
        public void Initialize(bool isFilteredExportEnabled, string fileNamePrefix, Exporter exporter)
        {
            this.IsFilteredExportAvailable = isFilteredExportEnabled;
            this._fileNamePrefix = fileNamePrefix;
            this.Exporter = exporter;
        }

        /// <summary>
        /// Validates log export before performing actual export
        /// </summary>
        /// <returns>Error message describing validation error. In case of success returns null</returns>
        public string ValidateExport()
        {
            if (string.IsNullOrEmpty(this.FilePath))
            {
                return "Please specify the path for saving the log";
            }

            // A bare file name such as "log.xml" gives an empty directory, and a root path gives
            // null. Both fail the check and produce the invalid-path message.
            var directory = Path.GetDirectoryName(this.FilePath);
            if (directory == null || !Directory.Exists(directory))
            {
                return "Please enter a valid path for saving the log";
            }

            if (this.SelectedExportFormat == null)
            {
                return "Please select a log export format";
            }

            return null;
        }

        /// <summary>
        /// Exports log according to provided parameters
        /// </summary>
        public void Export()
        {
            // If Exporter is null, the ?. operator skips the call and its arguments entirely, so
            // nothing happens. Otherwise SelectedExportFormat must be non-null, which
            // ValidateExport checks first. The first argument is CompleteLog, so a filtered export
            // is signalled by false.
            this.Exporter?.Invoke(this.CompleteLog, this.FilePath, this.SelectedExportFormat.Type);
        }
    }
}
