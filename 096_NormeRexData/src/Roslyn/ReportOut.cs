namespace NormeRex.Data.Roslyn
{
    using System.Collections.Generic;

    /// <summary>
    /// What a report script hands back: the XML elements it wrote, in the order written.
    /// </summary>
    public class ReportOut : ScriptErrorReporting, IReportScriptOut
    {
        private int _textCounter;

        /// <summary>
        /// The log lines go to the given script log file, tagged as a report script.
        /// </summary>
        public ReportOut(string logsFilePath) : base(logsFilePath, null)
        {
            OutStrings = new List<string>();
        }

        public List<string> OutStrings { get; }

        /// <summary>
        /// Appended as given, unchecked.
        /// </summary>
        public void WriteXml(string xml)
        {
            OutStrings.Add(xml);
        }

        public void WriteTextElement(string text, int rowSpacingBefore = 0, int rowSpacingAfter = 0)
        {
            // Ids run Text0, Text1, ... per instance; the text goes in unescaped, so it must
            // already be valid XML content.
            string id = $"Text{_textCounter++}";
            OutStrings.Add(string.Format("<Text Id=\"{0}\" exr:RowSpacingBefore=\"{1}\" exr:RowSpacingAfter=\"{2}\">{3}</Text>", id, rowSpacingBefore, rowSpacingAfter, text));
        }
    }
}
