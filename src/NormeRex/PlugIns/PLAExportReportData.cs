/*
 * A serializable IExportReportData carrying only the report path and output file path base. Both
 * are set by the constructor and remain writable afterwards.
 */
using System;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.PlugIns
{
    [Serializable]
    public class PLAExportReportData : IExportReportData
    {
        public PLAExportReportData(string reportPath, string outputFilePathBase)
        {
            ReportPath = reportPath;
            OutputFilePathBase = outputFilePathBase;
        }

        public string ReportPath { get; set; }

        public string OutputFilePathBase { get; set; }
    }
}
