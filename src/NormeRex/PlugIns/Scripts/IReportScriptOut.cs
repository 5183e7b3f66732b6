using System.Collections.Generic;
using NormeRex.PlugIns.Scripts.ReportModels;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Represents the Report Script Out operations
    /// </summary>
    public interface IReportScriptOut: IScriptErrorReporting
    {
        /// <summary>
        /// Gets the out strings
        /// </summary>
        List<string> OutStrings { get; }

        /// <summary>
        /// Writes the xml to the out strings.
        /// </summary>
        void WriteXml(string xml);

        /// <summary>
        /// Writes some text without the need to <see cref="ReportItemBase">create a <see cref="TextReportItem"></see></see>
        /// </summary>
        /// <param name="text">The text to output</param>
        /// <param name="rowSpacingBefore">The number of rows padding before this section. Cannot be set by external scripts.</param>
        /// <param name="rowSpacingAfter">The number of rows padding after this section. 0 to use default row padding.</param>
        void WriteTextElement(string text, int rowSpacingBefore = 0, int rowSpacingAfter = 0);
    }
}
