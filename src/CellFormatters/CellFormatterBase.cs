/*
 * Turns each sample in the report layout into formatted cell content by running the matrix's
 * configured label rules over every position of the sample. FormatSample calls GetSampleContents,
 * which gets the sample's positions from Layout and fetches the matrix once. For each position it
 * builds an entry through the subclass's CreateSampleContext and resolves it in
 * ResolveRuleContent. If no rule yields content, the result falls back to the value's display text
 * or the subclass fallback. Subclasses choose the value type, the condition matching, the display
 * text and the fallback. BuildCell and HighlightInconsistentReplicates let subclasses reduce
 * several contents to one cell and mark replicates whose values differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.CellEvaluation;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Saam;

namespace CellFormatters
{
	internal abstract class CellFormatterBase<TValue> : CellEvaluatorBase
	{
		protected CellFormatterBase(ICellEvaluatorContext context, IMatrixFacade matrix, int zPointIndex) : base(context, matrix, zPointIndex)
		{
		}

		/// <summary>
		/// When false, the flagged-label list is always empty, so flag-based rules can only match
		/// the literal condition Flagged.
		/// </summary>
		protected abstract bool UsesPositionIndices { get; }

		protected abstract SampleEntry<TValue> CreateSampleContext(SampleInfo sampleInfo, IMatrix matrix, int positionIndex);
		protected abstract bool MatchesRuleCondition(SampleEntry<TValue> cell, SampleReportLabelRule rule);
		protected abstract string ToDisplayValue(TValue cellValue);

		protected abstract FormattedRepContent CreateFallbackContent(TValue cellValue, IReadOnlyList<string> flaggedLabels);

		private readonly ICellFactory CellFactory = new CellFactory();

		public override Cell FormatSample(SampleInfo sampleInfo)
		{
			IReadOnlyList<FormattedRepContent> cells = GetSampleContents(sampleInfo);

			return CellFactory.Create(cells);
		}

		/// <summary>
		/// Yields one content per layout position of the sample, in layout order.
		/// </summary>
		protected IReadOnlyList<FormattedRepContent> GetSampleContents(SampleInfo sampleInfo)
		{
			var zPositions = Layout.Positions(ZContainerIndex, sampleInfo).ToList();

			IMatrix sampleTypeMatrix = GetMatrix();

			return zPositions.Select(zPositionIndex => FormatPosition(sampleInfo, sampleTypeMatrix, zPositionIndex))
			        .ToList();
		}

		public override Rep FormatPosition(int zPositionIndex)
		{
			IMatrix sampleTypeMatrix = GetMatrix();
			// The same index selects the container's position and the matrix row, so the two must
			// line up.
			SampleInfo sampleInfo = Layout.GetCorrespondingContainer(ZContainerIndex).Positions[zPositionIndex];

			return FormatPosition(sampleInfo, sampleTypeMatrix, zPositionIndex).ToEndpointRep();
		}

		private FormattedRepContent FormatPosition(SampleInfo sampleInfo, IMatrix matrix, int positionIndex)
		{
			SampleEntry<TValue> cell = CreateSampleContext(sampleInfo, matrix, positionIndex);

			return ResolveRuleContent(cell);
		}

		/// <summary>
		/// Rules stack: every rule that covers the sample's type and matches its condition adds a
		/// label, and the loop moves on. For an invalid cell, any rule not matched that way is
		/// checked against the flag labels, and the first hit ends the loop.
		/// </summary>
		protected FormattedRepContent ResolveRuleContent(SampleEntry<TValue> cell)
		{
			IReadOnlyList<string> flaggedLabels = GetFlaggedLabels(cell);

			FormattedRepContent result = FormattedRepContent.CreateEmpty(cell.IsValid);

			// Missing settings or a missing rule list gives no rules, so the result falls straight
			// through to the fallback below.
			foreach (var rule in Matrix.GetSettings()?.SampleReportLabel ?? Enumerable.Empty<SampleReportLabelRule>())
			{
				if (AppliesToSample(cell, rule))
				{
					if (MatchesRuleCondition(cell, rule))
					{
						string labelText = GenerateLabel(cell, rule);

						AssignLabel(result, labelText, rule);
						continue;
					}
				}

				if (!cell.IsValid && TryAssignLabelFromFlags(result, rule, flaggedLabels))
					break;
			}

			// Example: a valid cell with value 5 and no matching rule gets CreateValid with the
			// display text of 5.
			return !result.IsEmpty ? result : GetFormattedContentFromValid(cell, flaggedLabels);
		}

		private bool AppliesToSample(SampleEntry<TValue> cell, SampleReportLabelRule rule)
			=> LayoutDetailsExtensions.ResolveSampleTypes(Layout, rule.Types, false, false).Contains(cell.SampleInfo.TypeId);

		private IReadOnlyList<string> GetFlaggedLabels(SampleEntry<TValue> cell)
		{
			if (!UsesPositionIndices)
				return new string[0];

			// Zero-based indices become one-based position ids, then custom flag labels for this
			// container and matrix, with duplicates removed.
			return cell.ZPositionIndices.Select(GetPositionId) 
			                            .Select(GetCustomFlagLabel)
			                            .Distinct()
			                            .ToList();
		}

		private string GenerateLabel(SampleEntry<TValue> cell, SampleReportLabelRule rule)
		{
			// An invalid cell keeps the raw rule label, since it has no value to substitute.
			if (!cell.IsValid)
				return rule.Label;

			return rule.Label.ReplaceLabelXVariable(ToDisplayValue(cell.Value));
		}

		private void AssignLabel(FormattedRepContent result, string labelText, SampleReportLabelRule rule)
		{
			// Only a label that is exactly {x} puts the value in as the formatted result. Any
			// other label, even one containing {x}, is appended as label text.
			if (UsesFormattedValue(rule.Label))
				result.EnsureContainsFormattedResult(labelText);
			else
				result.AppendLabel(labelText);

			result.UpdateCellVisualStyle(rule);
		}

		private static bool UsesFormattedValue(string label) => label == "{x}";

		private bool TryAssignLabelFromFlags(FormattedRepContent result, SampleReportLabelRule rule, IReadOnlyList<string> flaggedLabels)
		{
			string labelText = GetLabelIfRuleApplies(flaggedLabels, rule);

			if (labelText == null)
				return false;

			AssignLabel(result, labelText, rule);
			return true;
		}

		static string GetLabelIfRuleApplies(IReadOnlyList<string> flaggedLabels, Rule rule)
		{
			if (rule == null)
				return null;

			// Surrounding double quotes are stripped before comparing. Flagged in any case matches
			// whenever it is reached, even with no flag labels.
			string condition = rule.Condition.Trim('"');

			if (flaggedLabels.Contains(condition) || condition.Equals("Flagged", StringComparison.InvariantCultureIgnoreCase))
				return rule.Label;

			return null;
		}

		private FormattedRepContent GetFormattedContentFromValid(SampleEntry<TValue> cell, IReadOnlyList<string> flaggedLabels)
		{
			if (!cell.IsValid)
				return CreateFallbackContent(cell.Value, flaggedLabels);

			return FormattedRepContent.CreateValid(ToDisplayValue(cell.Value));
		}

		protected Cell BuildCell(IReadOnlyList<FormattedRepContent> reps, Func<FormattedRepContent> defaultContentCreator)
		{
			// Takes the first valid content, else the first content of any kind. The default
			// creator runs only when reps is empty.
			var content = reps.FirstOrDefault(x => x.IsValid) ?? reps.FirstOrDefault() ?? defaultContentCreator();

			return new Cell
			{
				Reps = new List<Rep> { content.ToEndpointRep() },
				RowBackgroundColor = content.RowBackgroundColor
			};
		}

		protected Cell HighlightInconsistentReplicates(Cell cell)
		{
			// Example: replicate values 1, 1, 2 form two groups, so the cell is marked. Fewer than
			// two reps never counts as inconsistent.
			bool allRepsHaveEqualValue = cell.Reps.Count < 2 || cell.Reps.GroupBy(rep => rep.Value).Count() < 2;

			if (allRepsHaveEqualValue)
				return cell;

			cell.CellBackgroundColor = "Red";
			cell.FontColor = "White";

			// Falls back to the matrix Id when the container has no name.
			string matrixName = Matrix.GetName(ZContainerIndex) ?? Matrix.Id;

			// The warning goes out only when SaamService is set, but the cell colors are changed
			// either way.
			SaamService?.ShowSaam(
				new NormeRex.PlugIns.Saam.PluginSaamMessageInfo(
					MtaKnownNotifications.ReplicatesValuesNotEqual,
					$"There are sample replicates belonging to the same sample group that contain different {matrixName} values; " +
					"these inconsistencies are highlighted in red in the report's sample table.", NormeRex.PlugIns.Saam.SaamMessageType.Warning));

			return cell;
		}

		private string GetPositionId(int zIndex) => Layout.GetPositionId((uint)(zIndex + 1)); // PositionIds are 1-based
		/// <summary>
		/// The label lookup is keyed by container, matrix Id and the position id's flag.
		/// </summary>
		private string GetCustomFlagLabel(string flag) => GeneratorContext.GetProcessorData().CustomFlagLabels.Get(ZContainerIndex, Matrix.Id, flag);
	}
}
