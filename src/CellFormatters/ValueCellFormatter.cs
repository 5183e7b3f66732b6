/*
 * Formats string-valued cells. Each entry carries only its own position index and is built with
 * true as its last argument. A rule matches only when its Condition equals the text exactly, case
 * included. The display text is the value unchanged, and flag labels are never collected.
 */
using System.Collections.Generic;
using NormeRex.Analysis.CellEvaluation;
using NormeRex.Data.Helpers;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace CellFormatters
{
	internal abstract class ValueCellFormatter : CellFormatterBase<string>
	{
		protected ValueCellFormatter(ICellEvaluatorContext context, IMatrixFacade matrix, int zPointIndex) :
			base(context, matrix, zPointIndex)
		{
		}

		protected override bool UsesPositionIndices => false;

		protected override SampleEntry<string> CreateSampleContext(SampleInfo sampleInfo, IMatrix matrix, int positionIndex)
		{
			IPosition position = matrix[positionIndex];
			// Reads the first point's value as text. A position with no points, or whose first
			// point has no value, gives an empty string.
			string value = position.HasPoints && position[0].HasValue ? position[0].GetValue<string>() : string.Empty;

			return new SampleEntry<string>(sampleInfo, new[] { positionIndex }, value, true);
		}

		protected override bool MatchesRuleCondition(SampleEntry<string> cell, SampleReportLabelRule rule) => rule.Condition == cell.Value;

		protected override string ToDisplayValue(string cellValue) => cellValue;

		protected override FormattedRepContent CreateFallbackContent(string cellValue, IReadOnlyList<string> flaggedLabels)
			=> throw new System.NotSupportedException();
	}
}
