using System;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Scripts.ReportModels
{
    /// <summary>
    /// Represents a text element in the report.
    /// </summary>
    [Serializable]
    public class TextReportItem : ReportItemBase
    {
        /// <summary>
        /// Create a new <see cref="TextReportItem"></see>.
        /// </summary>
        public TextReportItem()
        {
        }

        /// <summary>
        /// Gets and Sets the Text for this report item.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Convert the <see cref="TextReportItem"></see> to a <see cref="ReportText"></see> <see cref="BaseReportElementWithId"></see>.
        /// </summary>
        /// <returns>The converted <see cref="BaseReportElementWithId"></see>.</returns>
        public override BaseReportElementWithId ToReportXmlElement()
        {
            // ReportText holds its text as an array, so the single Text value becomes a
            // one-element array; a null Text still gives one element, not an empty array. Id and
            // SheetName carry over so the element keeps its identity and sheet.
            return new ReportText
            {
                Id = Id,
                Text = new[] { Text },
                SheetName = SheetName
            };
        }
    }
}
