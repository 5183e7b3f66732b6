/*
 * Plain data holder that pairs an AnalysisControl with the id, sheet name, title and nullable
 * float setting it exposes as table data. It has no logic of its own.
 */
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.Analysis.Transforms;

namespace NormeRex.MatrixTransform.Analysis.ReportContents
{
    internal class AnalysisControlContent : ITableData
    {
        public string Id       { get; set; }
        public string SheetName { get; set; }
        public string Title    { get; set; }
        public bool? Float     { get; set; }

        public AnalysisControl AnalysisControl { get; set; }
    }
}
