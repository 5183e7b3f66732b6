/*
 * Immutable carrier that pairs a transform index with the report content and analysis charts
 * produced for it. The constructor stores the sequences exactly as passed, without null checks or
 * copying, so a lazily evaluated sequence runs again on each enumeration.
 */
using System.Collections.Generic;

namespace NormeRex.Analysis.Core.TransformContentGeneration
{
    public class TransformReportContent
    {
        private readonly int _zTransformIndex;
        private readonly IEnumerable<PlugIns.IReportContent> _reportContent;
        private readonly IEnumerable<Data.Xml.AnalysisControl> _analysisCharts;

        public TransformReportContent(int zTransformIndex, IEnumerable<PlugIns.IReportContent> reportContent,
            IEnumerable<Data.Xml.AnalysisControl> analysisCharts
        )
        {
            _zTransformIndex = zTransformIndex;
            _reportContent = reportContent;
            _analysisCharts = analysisCharts;
        }

        public int ZTransformIndex
        {
            get => _zTransformIndex;
        }

        public IEnumerable<PlugIns.IReportContent> ReportContent
        {
            get => _reportContent;
        }

        public IEnumerable<Data.Xml.AnalysisControl> AnalysisCharts
        {
            get => _analysisCharts;
        }
    }
}
