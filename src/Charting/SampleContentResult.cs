using static NormeRex.Analysis.Core.ReportContents.SampleContent;

namespace Charting
{
    /// <summary>
    /// A sample content column with optional row highlighting:
    /// </summary>
    internal class SampleContentResult
    {
        // Ctor without row highlight:
        public SampleContentResult(SampleContentColumn column)
        {
            Column = column;
        }

        // Ctor with row highlight colour:
        public SampleContentResult(SampleContentColumn column, string highlightColor)
            : this(column)
        {
            // Set only by this constructor, so a highlighted row always carries the given colour,
            // even when it is empty or null.
            IsRowHighlight = true;
            HighlightColor = highlightColor;
        }

        // Properties:
        public SampleContentColumn Column { get; }

        /// <summary>
        /// False for the single-argument constructor, where HighlightColor stays null.
        /// </summary>
        public bool IsRowHighlight { get; }

        public string HighlightColor { get; }
    }
}
