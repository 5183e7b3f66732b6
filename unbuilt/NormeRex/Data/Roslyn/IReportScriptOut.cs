using System.Collections.Generic;

namespace NormeRex.Data.Roslyn {
    /// <summary>
    /// The object passed out from a script containing the information that
    /// we want to save at the end, such as an Xml string.
    /// </summary>
    public interface IReportScriptOut : IScriptErrorReporting {
        /// <summary>
        /// A catch all for any output we want from the script
        /// </summary>
        List<string> OutStrings { get; }
        /// <summary>
        /// Writes XML to the Report
        /// </summary>
        /// <param name="xml">the xml</param>
        void WriteXml(string xml);
        /// <summary>
        /// Spacing is counted in rows, and zero adds no extra rows before or after the text.
        /// </summary>
        void WriteTextElement(string text, int rowSpacingBefore = 0, int rowSpacingAfter = 0);
    }
}
