using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using NormeRex.Data.Helpers;
using NormeRex.Desktop.Analysis.Views;
using NormeRex.ReportXmlConversion;
using Syncfusion.Windows.Tools.Controls;
using AnalysisControl = NormeRex.Desktop.AnalysisControls.AnalysisControl;

namespace ImportWizard
{
    /// <summary>
    /// The results section's tabs (Views/ResultsSectionControl shows them): the report, as its PDF (ReportViewHost over
    /// ReportViewControl), then a chart of each of the report's analysis control files (KineticChartPresenter), whose
    /// library buttons reach <see cref="GraphSelectedAction"/> and <see cref="LibraryLookupAction"/>.
    /// </summary>
    internal partial class Container2
    {
        private readonly ObservableCollection<TabItemExt> reportContentTabs = new ObservableCollection<TabItemExt>();
        private readonly List<DisposableViewModel> tabModels = new List<DisposableViewModel>();

        /// <summary>The tabs shown: the report, then the charts.</summary>
        public ObservableCollection<TabItemExt> ReportContentTabs => reportContentTabs;

        /// <summary>The tab selected (the chart tab index: the report's is 0).</summary>
        public int SelectedTabIndex
        {
            get { return SelectedChartTabIndex; }
            set { SelectedChartTabIndex = value; }
        }

        /// <summary>The transform whose chart the tab shows (1-based, the chart file's); -1 for the report.</summary>
        private int TransformOfTab(int index)
        {
            return tabModels.ElementAtOrDefault(index) is KineticChartPresenter chart ? chart.TransformIndex : -1;
        }

        /// <summary>Makes the tabs of the report loaded, those of the report shown before disposed.</summary>
        private void CreateTabs()
        {
            foreach (var model in tabModels)
                model.Dispose();
            tabModels.Clear();
            reportContentTabs.Clear();

            var report = new ReportViewControl(Container);
            report.PageReportFilePath = Container.Resolve<NormeRex.Desktop.Reporting.Reporting>()
                .ConvertXmlReport(Container.Resolve<NormeRex.PlugIns.Packages.IAssayPackageContent>()?.Protocol, reportFilePath, FileSaveFormat.Pdf);
            report.SetPdfViewerLoadingStage(false);
            AddTab(new ReportViewHost("Report", report));

            var chartFiles = (reportSideFilePaths ?? Enumerable.Empty<string>())
                .Where(path => path.EndsWith(".analysiscontrol.xml", System.StringComparison.OrdinalIgnoreCase));
            foreach (var path in ChartHelpers.OrderChartFileByIndex(chartFiles))
            {
                var fileName = Path.GetFileName(path);
                var control = new AnalysisControl();
                control.InitializeFromXml(File.ReadAllText(path));
                var chart = new KineticChartPresenter(Container, fileName.Split('.')[1], control, fileName);
                chart.TransformSettingsChanged += (transform, container) => GraphSelectedAction?.Invoke(transform, container);
                chart.ChartTransformChanged += transform => LibraryLookupAction?.Invoke(transform);
                AddTab(chart);
            }
        }

        private void AddTab<TContent>(ControlTabViewModel<TContent> model) where TContent : System.Windows.Controls.Control
        {
            tabModels.Add(model);
            reportContentTabs.Add(model.CreateTabItem());
        }
    }
}
