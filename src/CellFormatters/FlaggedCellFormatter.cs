/*
 * Builds one cell from the sample's position contents through BuildCell.
 * FormattedRepContent.CreateFlagged supplies the content only when the sample has no positions.
 */
using NormeRex.Analysis.CellEvaluation;
using NormeRex.Data.Report;
using NormeRex.PlugIns;

namespace CellFormatters
{
	internal class FlaggedCellFormatter : DefaultCellEvaluator
	{
		public FlaggedCellFormatter(ICellEvaluatorContext context, IMatrixFacade matrix, int zPointIndex) :
			base(context, matrix, zPointIndex)
		{
		}

		public override Cell FormatSample(NormeRex.Data.Layout.LayoutDetails.SampleInfo sampleInfo)
			=> BuildCell(GetSampleContents(sampleInfo), FormattedRepContent.CreateFlagged);
	}
}
