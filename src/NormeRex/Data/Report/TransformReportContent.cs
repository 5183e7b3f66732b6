/*
 * Settable holder for a titled list of report strings, with a sample-table column position and a
 * column index.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Report
{
    public class TransformReportContent
    {
        public string Title { get; set; }
        public List<string> Data { get; set; }
        public MatrixTransformAnalysisTransformsTransformReportContentItemSampleTableColumnPosition Position { get; set; }
        public int AfterColumnIndex { get; set; }
    }
}
