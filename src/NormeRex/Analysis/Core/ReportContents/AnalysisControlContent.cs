/*
 * Carries one AnalysisControl value alongside the table data inherited from TableDataBase, for
 * report output.
 */
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Core.ReportContents
{
    internal class AnalysisControlContent : TableDataBase
    {
        public AnalysisControl AnalysisControl { get; set; }
    }
}
