/*
 * Reduces a sample's string-valued position contents to one cell, taking the first valid content
 * or else the first content. A sample with no positions gets an empty content that is marked
 * valid.
 */
using System.Collections.Generic;
using NormeRex.Analysis.CellEvaluation;
using NormeRex.Data.Report;
using NormeRex.PlugIns;

namespace CellFormatters
{
	internal class EmptyCellFormatter : ValueCellFormatter
	{
		public EmptyCellFormatter(ICellEvaluatorContext context, IMatrixFacade matrix, int zPointIndex) : base(context, matrix, zPointIndex)
		{
		}

		public override Cell FormatSample(NormeRex.Data.Layout.LayoutDetails.SampleInfo sampleInfo)
		{
			IReadOnlyList<FormattedRepContent> reps = GetSampleContents(sampleInfo);

			static FormattedRepContent GetDefaultCellContentCreator() => FormattedRepContent.CreateEmpty(true);

			return BuildCell(reps, GetDefaultCellContentCreator);
		}
	}
}
