/*
 * A serializable IExportReportData that carries result, config and run-details XML strings plus
 * report and output paths, all assigned after parameterless construction.
 */
using System;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.PlugIns
{
    [Serializable]
    public class MTAExportReportData : IExportReportData
    {
        public MTAExportReportData()
        {
        }

        public string EvaluationResultsXml { get; set; }

        public string ConfigXml { get; set; }

        public string AssayRunDetailsXml { get; set; }

        public string ReportPath { get; set; }

        public string OutputFilePathBase { get; set; }
    }
}
