/*
 * After the base defaults, cross-tab layouts get a sample table that shows sample numbers and
 * hides positions; other layouts keep whatever the base initialization set.
 */
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
    internal class SampleTableReportItemBuilder : ReportItemBuilder<SampleTableReport>
    {
        public SampleTableReportItemBuilder(ReportItemConfiguration configuration) : base(configuration)
        {
        }

        protected override void InitState(SampleTableReport sampleTableReport)
        {
            base.InitState(sampleTableReport);

            if (Mode != assayLayoutsType.CrossTab) return;

            sampleTableReport.IncludeSampleNumbers = true;
            sampleTableReport.IncludePositions     = false;
        }
    }
}
