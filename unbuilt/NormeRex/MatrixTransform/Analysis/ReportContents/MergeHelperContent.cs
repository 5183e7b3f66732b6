/*
 * Wraps another report content together with the plate indexes and merge transform number, which
 * are fixed at construction.
 */
namespace NormeRex.MatrixTransform.Analysis.ReportContents
{
    internal class MergeHelperContent : IReportContent
    {
        /// <summary>
        /// These three properties stay settable after construction, unlike the wrapped values.
        /// </summary>
        public int TransformNumber { get; set; }
        public int PlateIndex { get; set; }
        public string ID { get; set; }

        public IReportContent Content { get; }

        public int[] PlateIndexes { get; }

        public int MergeTransformNumber { get; }

        public MergeHelperContent(IReportContent content, int[] plateIndexes, int mergeTransformNumber)
        {
            Content = content;
            PlateIndexes = plateIndexes;
            MergeTransformNumber = mergeTransformNumber;
        }
    }
}
