/*
 * Pairs a built fit-table column with optional row highlighting; only the two-argument constructor
 * marks the row highlighted and stores its colour, otherwise IsRowHighlight is false and
 * HighlightColor null.
 */
using static NormeRex.Analysis.Core.ReportContents.SampleContent;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables
{
    internal class DrcFitTableColumnBuilderResult
    {
        public SampleContentColumn Column { get; }

        public bool IsRowHighlight { get; }
        public string HighlightColor { get; }

        public DrcFitTableColumnBuilderResult(SampleContentColumn column)
        {
            Column = column;
        }

        public DrcFitTableColumnBuilderResult(SampleContentColumn column, string highlightColor)
            : this(column)
        {
            IsRowHighlight = true;
            HighlightColor = highlightColor;
        }
    }
}
