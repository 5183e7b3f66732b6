/*
 * Backs the report-export options of the command-line parameter editor: file format, XSLT file and
 * output extension, and whether the exported report is launched. Each UI property keeps its own
 * backing value and, on a real change, writes it into the launch parameters and raises
 * ParametersUpdated. Toggling IsIncluded either copies all current choices into the parameters or
 * resets them to no report, so choices survive being excluded. The editor is enabled only while
 * Calculate is set, and two rules check the XSLT path when the XSLT format is chosen.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Linq;

using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Reporting;
using NormeRex.PlugIns.Validation;
using NormeRex.Types;
using ReportFormat = NormeRex.PlugIns.Reporting.ReportFormat;

namespace NormeRex.Desktop.Controls.CommandLine
{
    /// <summary>
    /// Represents a View Model for an <see cref="AnalysisCommandLineParameterEditorView"/> used to export report.
    /// </summary>
    public class ExportParameterEditor : ParameterEditorBase
    {
        /// <summary>
        /// Backing values for the UI. They are kept even while the export is excluded, and only the
        /// setters and OnIsIncludedChanged copy them into Parameters.
        /// </summary>
        private string _exportXsltFilePath;
        private string _exportXsltExtension;
        private string _selectedFileType;
        private bool _launchExport;
        private readonly IReadOnlyList<string> _exportReportFileTypes;
        private readonly IReadOnlyList<string> _exportXsltExtensionsList;
        private readonly RelayCommand _browseCommand;

        /// <summary>
        /// Initialises a new instance of the <see cref="ExportParameterEditor"/> class.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="container"/> is a <see langword="null"/> reference.
        /// </exception>
        public ExportParameterEditor(IDependencyContainer container, AnalysisLaunchParameters parameters)
            : base(container, parameters)
        {
            // The command holds its target weakly, so it does not keep this editor alive.
            this._browseCommand = new RelayCommand(this.OnBrowse, keepTargetAlive: false);
             _exportReportFileTypes = CreateExportReportFileTypes();
            _exportXsltExtensionsList = CreateExportExtensionsList();

            // Export depends on calculation; Update re-evaluates this.
            this.IsEnabled = this.Parameters.Calculate;

            // With no report format, defaults are taken from the first entries of the lists
            // (".xml" and "XLSX"), and the export stays unincluded.
            if (parameters.ReportFormat == ReportFormat.None)
            {
                this._exportXsltExtension = this.ExportXsltExtensionsList.FirstOrDefault();
                this._selectedFileType = this.ExportReportFileTypes.FirstOrDefault();
                // Launching is the default choice, which gives ReportNoLaunch false once the
                // export is included.
                this._launchExport = true;
            }
            else
            {
                // Fields are set directly so that construction does not rewrite Parameters. A
                // saved report format with Calculate off still leaves the export unincluded.
                this._isIncluded = this.Parameters.Calculate;
                this._exportXsltFilePath = parameters.XsltFilePath;
                this._exportXsltExtension = parameters.XsltOutputExtension;
                // Upper-cased the same way as ExportReportFileTypes, so ReportFormat.PDF selects
                // the "PDF" entry.
                this._selectedFileType = parameters.ReportFormat.ToString().ToUpper();
                this._launchExport = !parameters.ReportNoLaunch;
            }

            // Both rules hang on XsltFilePath and pass unless the export is included with XSLT
            // selected. File.Exists is false for an empty path, so an empty path fails both rules.
            Expression<Func<string>> expression = () => this.XsltFilePath;
            var rules = new IValidationRule[]
            {
                new ValidationRule(
                    condition: () => !this.IsIncluded || !this.IsXsltExportReport || !String.IsNullOrEmpty(this.XsltFilePath),
                    errorMessageCallback: () => "* Please select an XSLT file to export report with."),
                new ValidationRule(
                    condition: () => !this.IsIncluded || !this.IsXsltExportReport || File.Exists(this.XsltFilePath),
                    errorMessageCallback: () => "* Please select a valid XSLT file to export report with.")
            };
            this.AddRule(expression, rules);
        }

        public string XsltFilePath
        {
            get => this._exportXsltFilePath;
            set
            {
                // Set returns false when the value is unchanged, which leaves Parameters and
                // subscribers untouched.
                if (!this.Set(ref this._exportXsltFilePath, value))
                {
                    return;
                }

                this.Parameters.XsltFilePath = value;
                this.RaiseParametersUpdated();
            }
        }

        public string SelectedXsltExtension
        {
            get => this._exportXsltExtension;
            set
            {
                if (!this.Set(ref this._exportXsltExtension, value))
                {
                    return;
                }

                this.Parameters.XsltOutputExtension = value;
                this.RaiseParametersUpdated();
            }
        }

        public string SelectedFileType
        {
            get => this._selectedFileType;
            set
            {
                if (!this.Set(ref this._selectedFileType, value))
                {
                    return;
                }

                // The parse ignores case, so "XLSX" maps back to ReportFormat.XLSX; a name
                // outside the enum throws.
                this.Parameters.ReportFormat = (ReportFormat)Enum.Parse(typeof(ReportFormat), value, true);
                // Both XsltFilePath rules read IsXsltExportReport, so a format change announces
                // both properties.
                this.RaisePropertyChanged(nameof(this.IsXsltExportReport));
                this.RaisePropertyChanged(nameof(this.XsltFilePath));
                this.RaiseParametersUpdated();
            }
        }

        /// <summary>
        /// Matches the upper-cased XSLT entry of ExportReportFileTypes.
        /// </summary>
        public bool IsXsltExportReport => this.SelectedFileType == "XSLT";

        public bool IsLaunchExportedReport
        {
            get => this._launchExport;
            set
            {
                if (!this.Set(ref this._launchExport, value))
                {
                    return;
                }

                // Stored inverted: launching the report means ReportNoLaunch is false.
                this.Parameters.ReportNoLaunch = !value;
                this.RaiseParametersUpdated();
            }
        }

        public IEnumerable<string> ExportReportFileTypes { get => this._exportReportFileTypes; }
        public IEnumerable<string> ExportXsltExtensionsList { get => this._exportXsltExtensionsList; }

        public RelayCommand BrowseCommand { get => this._browseCommand; }

        /// <summary>
        /// Defines the list of report formats supported by NormeRex for export purposes.
        /// </summary>
        private static IReadOnlyList<string> CreateExportReportFileTypes() => new string[]
        {
            string.Format("{0}", ReportFormat.XLSX).ToUpper(),
            string.Format("{0}", ReportFormat.DOCX).ToUpper(),
            string.Format("{0}", ReportFormat.PDF).ToUpper(),
            string.Format("{0}", ReportFormat.XSLT).ToUpper(),
        };

        /// <summary>
        /// Defines the list of Xslt Extensions supported by NormeRex for export purposes.
        ///  </summary>
        private static IReadOnlyList<string> CreateExportExtensionsList() => new string[]
        {
            ".xml",
            ".txt", 
            ".csv",
            ".html"
        };

        /// <summary>
        /// Opens in the assay's XSLT folder. A cancelled dialog leaves the path as it was, while a
        /// chosen file goes through XsltFilePath so that Parameters and subscribers are updated.
        /// </summary>
        private void OnBrowse()
        {
            if (this.FileDialog.TryOpenFile(
                rootFolder: this.AssayData.XsltFolderPath,
                filePath: out string fileName,
                owner: this.MainWindow.Self,
                filter: "XSLT|*.xslt",
                string.Empty))
            {
                this.XsltFilePath = fileName;
            }
        }

        /// <summary>
        /// Exclusion clears only the parameters; the backing fields keep the user's choices, so
        /// re-including restores them (for example, "DOCX" becomes ReportFormat.DOCX again). The
        /// base setter raises ParametersUpdated after this returns.
        /// </summary>
        protected override void OnIsIncludedChanged()
        {
            if (this.IsIncluded)
            {
                this.Parameters.XsltFilePath = this.XsltFilePath;
                this.Parameters.XsltOutputExtension = this.SelectedXsltExtension;
                this.Parameters.ReportFormat = (ReportFormat)Enum.Parse(typeof(ReportFormat), this.SelectedFileType, true);
                this.Parameters.ReportNoLaunch = !this.IsLaunchExportedReport;
            }
            else
            {
                this.Parameters.XsltFilePath = String.Empty;
                this.Parameters.XsltOutputExtension = String.Empty;
                this.Parameters.ReportFormat = ReportFormat.None;
                this.Parameters.ReportNoLaunch = false;
            }
            this.RaisePropertyChanged(nameof(this.IsXsltExportReport));
            this.RaisePropertyChanged(nameof(this.XsltFilePath));
        }

        /// <summary>
        /// Turning Calculate off forces the export out and clears its report parameters. Turning
        /// Calculate back on re-enables the editor but does not re-include it.
        /// </summary>
        public override void Update()
        {
            this.IsEnabled = this.Parameters.Calculate;

            if (this.IsEnabled)
            {
                return;
            }

            this.IsIncluded = false;
        }
    }
}
