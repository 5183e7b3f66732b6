/*
 * Formats a sample through the inherited position evaluator, then passes the resulting cell to
 * PickRepresentative and returns what it gives back.
 */
using NormeRex.Analysis.CellEvaluation;
using NormeRex.Data.Report;
using NormeRex.PlugIns;

namespace CellFormatters
{
	internal class DuplicateCheckedCellFormatter : PositionCellEvaluatorBase
	{
		public DuplicateCheckedCellFormatter(ICellEvaluatorContext context, IMatrixFacade matrix, int zPointIndex) : base(context, matrix, zPointIndex)
		{
		}

		public override Cell FormatSample(NormeRex.Data.Layout.LayoutDetails.SampleInfo sampleInfo)
			=> PickRepresentative(base.FormatSample(sampleInfo));
	}
}
