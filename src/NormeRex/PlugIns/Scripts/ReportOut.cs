/*
 * Collects report script output as strings, in call order. Each entry is either raw XML as given
 * or a Text element with a generated id and row spacing attributes.
 */
using System.Collections.Generic;

namespace NormeRex.PlugIns.Scripts
{
    public partial class ReportOut : ScriptErrorReporting, IReportScriptOut
    {
        private List<string> _outStrings;
        private int _textCounter;

        /// <summary>
        /// The log lines go to the given script log path, tagged as a report script.
        /// </summary>
        public ReportOut(string logsFilePath) : base(logsFilePath, null) {
            OutStrings = new List<string>();
        }

        public List<string> OutStrings
        {
            get => _outStrings;
            private set => _outStrings = value;
        }

        public void WriteXml(string xml) {
            OutStrings.Add(xml);
        }

        public void WriteTextElement(string text, int rowSpacingBefore = 0, int rowSpacingAfter = 0) {
            // The counter belongs to the instance, so ids run Text0, Text1 and so on. A first call
            // with default spacing writes Id="Text0" with both spacing attributes set to "0".
            string id = $"Text{_textCounter++}";
            OutStrings.Add(string.Format("<Text Id=\"{0}\" exr:RowSpacingBefore=\"{1}\" exr:RowSpacingAfter=\"{2}\">{3}</Text>", id, rowSpacingBefore, rowSpacingAfter, text));
        }
    }
}
