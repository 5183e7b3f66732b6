/*
 * Builds analysis control file names and maps a report file path to its control file in the same
 * directory.
 */
using System.IO;

namespace AssayPlugIns.Utility
{
    public static class PathHelpers
    {
        public static string ConvertReportPathToAnalysisControlFilePath(string xmlReportFilePath, int i = 0)
        {
            if (string.IsNullOrEmpty(xmlReportFilePath))
            {
                throw new System.InvalidProgramException();
            }
            var nbrWOExt = Path.GetFileNameWithoutExtension(xmlReportFilePath);
            // Example: "data/run1.report.xml" with i = 2 gives "run1.report", then "run1", so the
            // result is "run1-2.analysiscontrol.xml" in directory "data". Replace is
            // case-sensitive.
            nbrWOExt = nbrWOExt.Replace(".report", "");
            return Path.Combine(Path.GetDirectoryName(xmlReportFilePath), CreateAnalysisControlFileName(nbrWOExt, i, addDotReport:false));
        }

        public static string CreateAnalysisControlFileName(string id, int i = 0, bool addDotReport = true)
        {
            // With addDotReport set, id "run1" and i = 0 give "run1.Report-0.analysiscontrol.xml".
            return string.Format("{0}{2}-{1}.analysiscontrol.xml", id, i.ToString(), addDotReport ? ".Report" : "");
        }

    }
}
