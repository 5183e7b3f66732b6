/*
 * Builds a sample table whose columns come from the report's own Items list. The constructor hands
 * the report to SampleTableGenerator2 with false as the final argument and keeps its own typed
 * reference. GetColumns then returns that report's Items.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.TransformDataCaching;

namespace Charting
{
    internal class SampleTableCustomColumnsGenerator : SampleTableGenerator2
    {
        private readonly SampleTableCustomColumnsReport _report;

        public SampleTableCustomColumnsGenerator(IGeneratorContext generatorContext, AnalysisSessionData analysisSessionData, SampleTableCustomColumnsReport report)
            : base(generatorContext, analysisSessionData, report, false)
        {
            _report = report;
        }

        private SampleTableCustomColumnsReport Report { get { return _report; } }

        protected override IEnumerable<SampleTableColumnBase> GetColumns()
        {
            return Report.Items;
        }
    }
}
