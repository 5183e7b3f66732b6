/*
 * Bundles one analyte's fit result, chart settings and report matrices so the report builder can
 * render that analyte from a single object.
 */
using AssayRun;
using AssayPlugIns.Analysis;

namespace AssayPlugIns.Plugins.Multiplex
{
    class MultiplexAnalyisResultsForAnalyte
    {
        public readonly MantaFitResult mantaFitResult;
        public readonly FitChartSettings chartSettings;
        public readonly ReportResults reportResults;
        public readonly string analyteName;
        /// <summary>
        /// mantaFitResult is stored whether or not the fit succeeded; readers check its success
        /// flag.
        /// </summary>
        public MultiplexAnalyisResultsForAnalyte(string analyteName, MantaFitResult mantaFitResult, FitChartSettings chartSettings, ReportResults reportResults)
        {
            this.analyteName = analyteName;
            this.mantaFitResult = mantaFitResult;
            this.chartSettings = chartSettings;
            this.reportResults = reportResults;
        }
    }
}
