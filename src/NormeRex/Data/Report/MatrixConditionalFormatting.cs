/*
 * Groups conditional-formatting settings for a matrix: the formatting choice, the data-bar border
 * and fill with their colours as text, and the data-bar minimum and maximum as strings.
 */
using NormeRex.Data.Xml;

namespace NormeRex.Data.Report
{
    public class MatrixConditionalFormatting
    {
        public ConditionalFormatting ConditionalFormatting { get; set; }

        /// <summary>
        /// Each Specified flag sits beside the enum-typed value it is named after and is set
        /// separately from that value.
        /// </summary>
        public bool ConditionalFormattingSpecified { get; set; }

        public ConditionalFormattingDataBarBorder ConditionalFormattingDataBarBorder { get; set; }

        public string ConditionalFormattingDataBarBorderColour { get; set; }

        public bool ConditionalFormattingDataBarBorderSpecified { get; set; }

        public ConditionalFormattingDataBarFill ConditionalFormattingDataBarFill { get; set; }

        public string ConditionalFormattingDataBarFillColour { get; set; }

        public bool ConditionalFormattingDataBarFillSpecified { get; set; }

        public string ConditionalFormattingDataBarMax { get; set; }

        public string ConditionalFormattingDataBarMin { get; set; }
    }
}
