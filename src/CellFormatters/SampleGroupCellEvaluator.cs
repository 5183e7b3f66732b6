/*
 * Formats a sample as one pooled value. The sample's group is evaluated by name through the
 * evaluator scoped to this container and matrix. The result is bundled with the sample's positions
 * and validity, handed to the inherited ResolveRuleContent, and turned into a cell.
 */
namespace CellFormatters
{
    using System;
    using System.Linq;
    using NormeRex.Analysis.CellEvaluation;
    using NormeRex.Data.Layout;
    using static NormeRex.Data.Layout.LayoutDetails;
    using NormeRex.Data.Report;
    using NormeRex.PlugIns;

    internal class SampleGroupCellEvaluator : SampleLabelEvaluatorBase
    {
        public SampleGroupCellEvaluator(ICellEvaluatorContext context, IMatrixFacade matrix, Int32 zContainerIndex)
            : base(context, matrix, zContainerIndex)
        {
        }

        public override Cell FormatSample(SampleInfo sampleInfo)
        {
            Double value;
            // The sample name is wrapped in double quotes before evaluation. The value is passed
            // on even when isValid is false, and the flag travels with it in the entry.
            var isValid = this.GetContextualEvaluator().TryEvalSampleGroup("\"" + this.Layout.SampleName(sampleInfo) + "\"", out value);
            var positions = this.Layout.Positions(this.ZContainerIndex, sampleInfo);
            var entry = new SampleEntry<Double>(sampleInfo, positions.ToArray(), value, isValid);
            var content = this.ResolveRuleContent(entry);
            return this.ToCell(content);
        }

        private Cell ToCell(FormattedRepContent content)
        {
            // Text, strike-through, replicate style, row background and image all come from the
            // resolved content.
            return new Cell(content.Format(), content.IsStrikeThrough, content.ReplicateStyle, content.RowBackgroundColor) { StockImage = content.Image };
        }
    }
}
