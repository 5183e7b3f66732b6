/*
 * One report column of text values under an id. Values is get-only and starts empty, so callers
 * add to it rather than replace it.
 */
using System.Collections.Generic;

namespace NormeRex.MatrixTransform.Analysis.ReportContents
{
    public class SampleTableColumn : IReportContent
    {
        public SampleTableColumn(string id)
        {
            ID = id;

            Values = new List<string>();
        }

        public List<string> Values { get; }

        public int TransformNumber { get; set; }
        public int PlateIndex { get; set; }
        public string ID { get; set; }
    }
}
