using System;
using System.Collections.Generic;
using NormeRex.Desktop.Analysis.ViewModels.ConfigSections;
using NormeRex.PlugIns;

namespace ImportWizard
{
    /// <summary>
    /// The results section (a plain configuration section): the calculated report it shows, with the report's side
    /// files, and its chart tabs, whose selection the analysis view model follows.
    /// </summary>
    internal partial class Container2 : AssaySectionViewModel
    {
        private int selectedChartTabIndex = -1;
        private string reportFilePath;
        private IEnumerable<string> reportSideFilePaths;
        private bool isLatestVersion;

        public Container2(IDependencyContainer container, PlainConfigSection section)
            : base(container, section)
        {
        }

        /// <summary>Raised when another chart tab is selected.</summary>
        public event EventHandler<ChartTabIndexChangedEventArgs> ChartTabIndexChanged;

        /// <summary>Raised when a report has been loaded into the section.</summary>
        public event EventHandler ResultConfigLoaded;

        /// <summary>Called with the transform and the graph the user selects on a chart.</summary>
        public Action<int, int> GraphSelectedAction { get; set; }

        /// <summary>Called with the transform whose library curve the user looks up.</summary>
        public Action<int> LibraryLookupAction { get; set; }

        public bool AnalysisControlShowProperties { get; set; }

        public bool AnalysisControlCanShowProperties { get; set; }

        /// <summary>The report file shown.</summary>
        public string ReportFilePath => reportFilePath;

        /// <summary>The report's side files (its matrices).</summary>
        public IEnumerable<string> ReportSideFilePaths => reportSideFilePaths;

        /// <summary>Whether the report shown is the one of the latest results version.</summary>
        public bool IsLatestVersion => isLatestVersion;

        /// <summary>The chart tab selected; -1 when none.</summary>
        public int SelectedChartTabIndex
        {
            get { return selectedChartTabIndex; }
            set
            {
                if (selectedChartTabIndex == value)
                    return;
                selectedChartTabIndex = value;
                RaisePropertyChanged(() => SelectedChartTabIndex);
                RaisePropertyChanged(() => SelectedTabIndex);
                ChartTabIndexChanged?.Invoke(this, new ChartTabIndexChangedEventArgs(TransformOfTab(value)));
            }
        }

        /// <summary>Loads a calculated report (and its side files) into the section.</summary>
        public void Initialize(string content, IEnumerable<string> matrices, bool isLatest)
        {
            reportFilePath = content;
            reportSideFilePaths = matrices;
            isLatestVersion = isLatest;
            CreateTabs();
            RaisePropertyChanged(() => ReportFilePath);
            RaisePropertyChanged(() => ReportSideFilePaths);
            RaisePropertyChanged(() => IsLatestVersion);
            ResultConfigLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Selects the first chart tab of the report loaded.</summary>
        public void InitializeChartTabItems()
        {
            SelectedChartTabIndex = reportFilePath == null ? -1 : 0;
        }

        /// <summary>Loads the report shown again (after the versions changed under it).</summary>
        public void ce7715b928741b1a35706fd26d4f2038b()
        {
            if (reportFilePath != null)
                Initialize(reportFilePath, reportSideFilePaths, isLatestVersion);
        }
    }
}
