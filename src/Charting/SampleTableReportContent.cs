using NormeRex.PlugIns;

namespace Charting
{
    /// <summary>
    /// Report content a transform makes of its samples (a curve data table), shown in the transform's report as a sample
    /// table. It carries the id of that sample transform: its output matrix's, each transform writing its own.
    /// </summary>
    internal abstract class SampleTableReportContent
    {
        private readonly string sampleTransformId;

        protected SampleTableReportContent(string sampleTransformId)
        {
            this.sampleTransformId = sampleTransformId;
        }

        public string SampleTransformId
        {
            get { return sampleTransformId; }
        }
    }

    internal static class SampleTableReportContentExtensions
    {
        /// <summary>
        /// The id of the transform whose samples the content lists; null for content that is no sample table.
        /// </summary>
        public static string GetSampleTransformId(this IReportContent reportContent)
        {
            var sampleTable = reportContent as SampleTableReportContent;
            return sampleTable == null ? null : sampleTable.SampleTransformId;
        }
    }
}
