/*
 * Splits a report file path into its folder, file name and a prefix, computing each once in the
 * constructor and exposing them as read-only properties.
 */
using System.IO;

namespace Helpers
{
    internal class ReportPathInfo
    {
        private readonly string folder;
        private readonly string reportPath;
        private readonly string reportFileName;
        private readonly string prefix;

        public ReportPathInfo(string reportPath)
        {
            this.reportPath = reportPath;
            folder = Path.GetDirectoryName(reportPath);
            reportFileName = Path.GetFileName(reportPath);
            // Replace removes every ".report.xml" occurrence, so "out/run1.report.xml" gives
            // prefix "run1".
            prefix = ReportFileName.Replace(".report.xml", string.Empty);
        }

        public string Folder => folder;

        public string ReportPath => reportPath;

        public string ReportFileName => reportFileName;

        public string Prefix => prefix;
    }
}
