using System.Collections.Generic;
using NormeRex.Data.Analysis;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using ReportImage = NormeRex.Data.Report.ReportImage;

namespace NormeRex.PlugIns {
    /// <summary>Represents the <see cref="EvaluationResults" /> for analysis.</summary>
    public class AnalysisResult {
        /// <summary>
        /// Fields are readonly and have no setters, so a result never changes once built. The lists
        /// it holds are stored as passed and are not copied.
        /// </summary>
        private readonly string formattedPmc;
        /// <summary>
        /// EvaluationResults shares its name with the type. The property's get accessor resolves to
        /// this field.
        /// </summary>
        private readonly EvaluationResults evaluationResults;
        private readonly Report report;
        private readonly IReadOnlyList<ReportImage> images;
        private readonly IReadOnlyList<NamedItem<Data.Xml.AnalysisControl>> reportCharts;
        private readonly IReadOnlyList<AnalysisControlChartData> transformCharts;
        private readonly CalculationLogs calculationLogs;
        /// <summary>Creates a new instance of the <see cref="AnalysisResult" /> class.</summary>
        /// <param name="formattedPmc">Formatted number of test wells from the analysis.</param>
        /// <param name="evaluationResults">Evaluation results from the analysis.</param>
        /// <param name="report">Report that contains the analysis results.</param>
        /// <param name="images">Images associated with the analysis.</param>
        /// <param name="reportCharts">Report charts used during analysis.</param>
        /// <param name="transformCharts">Transform charts used during analysis.</param>
        /// <param name="calculationLogs">Calculation logs from the analysis.</param>
        public AnalysisResult(string formattedPmc, EvaluationResults evaluationResults, Report report,
                              IReadOnlyList<ReportImage> images, IReadOnlyList<NamedItem<Data.Xml.AnalysisControl>> reportCharts,
                              IReadOnlyList<AnalysisControlChartData> transformCharts, CalculationLogs calculationLogs) {
            // No argument is checked, so a null passes straight through. A property then returns
            // null, and callers must allow for that.
            this.formattedPmc = formattedPmc;
            this.evaluationResults = evaluationResults;
            this.report = report;
            // Since images is kept by reference, changes the caller makes to its own list still
            // show through Images.
            this.images = images;
            this.reportCharts = reportCharts;
            this.transformCharts = transformCharts;
            this.calculationLogs = calculationLogs;
        }
        /// <summary>Formatted number of test wells.</summary>
        public string FormattedPmc { get { return formattedPmc; } }
        /// <summary>Evaluation results.</summary>
        public EvaluationResults EvaluationResults { get { return evaluationResults; } }
        /// <summary>Report that contains the analysis results.</summary>
        public Report Report { get { return report; } }
        /// <summary>Images associated with the analysis.</summary>
        public IReadOnlyList<ReportImage> Images { get { return images; } }
        /// <summary>Report charts associated with the analysis.</summary>
        public IReadOnlyList<NamedItem<Data.Xml.AnalysisControl>> ReportCharts { get { return reportCharts; } }
        /// <summary>Transform charts used to produce the analysis.</summary>
        public IReadOnlyList<AnalysisControlChartData> TransformCharts { get { return transformCharts; } }
        /// <summary>Logs that track steps taken during the analysis calculations.</summary>
        public CalculationLogs CalculationLogs { get { return calculationLogs; } }
    }
}
