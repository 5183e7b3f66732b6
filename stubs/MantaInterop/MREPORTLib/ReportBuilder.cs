// Stand-in for the COM class ReportBuilder of the legacy instrument software's type library MREPORTLib (no COM here): it
// keeps the report settings; the legacy report engine is not here, so Build writes no report and answers -1 (not built).
namespace MREPORTLib
{
    public class ReportBuilder
    {
        public bool PreviewMode { get; set; }

        public bool PreviewModeExcludeTable { get; set; }

        public bool PreviewModeTableOnly { get; set; }

        public bool IncludeMatrixInPreviewMode { get; set; }

        public bool ExcludeStandardsFromReportTable { get; set; }

        public bool OnlyUnknownsInReportTable { get; set; }

        public string CustomGroupTitleReportTable { get; set; }

        public string ReportFooter { get; set; }

        public string ReportHelpLinkText { get; set; }

        public string ReportHelpLinkUrl { get; set; }

        public string ReportAdditionalHtml { get; set; }

        public bool HTMLLinksAsRelative { get; set; }

        /// <summary>
        /// Builds the report of the results (kind 0 MHT, 2 HTML) to the file named, its linked files to the folder named:
        /// 1 when built, -1 when not, -2 when linked files are missing. No report is built here: -1.
        /// </summary>
        public int Build(object pAssayResults, int lKind, bool bOption, ref string bstrFileName, ref string bstrLinksFolder, object vOptions)
        {
            return -1;
        }
    }
}
