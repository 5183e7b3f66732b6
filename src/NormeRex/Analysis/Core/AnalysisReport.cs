/*
 * Bundles a report with its images and its named analysis charts into one object that exposes each
 * through a read-only property. The constructor sets all three references once, and the readonly
 * fields keep them from being reassigned afterward.
 */
using System.Collections.Generic;
using NormeRex.Analysis.Transforms;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.Data.Analysis;

namespace NormeRex.Analysis.Core
{
    public class AnalysisReport
    {
        readonly NormeRex.Data.Xml.Report m_report;

        readonly IReadOnlyList<NormeRex.Data.Report.ReportImage> m_images;
        
        readonly IReadOnlyList<NamedItem<NormeRex.Data.Xml.AnalysisControl>> m_analysisCharts;

        public AnalysisReport(
            NormeRex.Data.Xml.Report report,
            IReadOnlyList<NormeRex.Data.Report.ReportImage> images,
            IReadOnlyList<NamedItem<NormeRex.Data.Xml.AnalysisControl>> analysisCharts)
        {
            // Arguments are stored as passed, with no null checks, so each property returns
            // exactly what the caller supplied.
            m_report = report;
            m_images = images;
            m_analysisCharts = analysisCharts;
        }
        
        public NormeRex.Data.Xml.Report Report => m_report;

        public IReadOnlyList<NormeRex.Data.Report.ReportImage> Images => m_images;
        
        public IReadOnlyList<NamedItem<NormeRex.Data.Xml.AnalysisControl>> AnalysisCharts => m_analysisCharts;
    }

}
