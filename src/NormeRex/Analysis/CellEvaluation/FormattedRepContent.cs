/*
 * Collects the text labels and the visual styling for one formatted replicate and turns them into
 * a Rep. The factory methods fix the valid and strike-through flags at creation, and labels are
 * appended afterwards. UpdateCellVisualStyle can be called for several rules: the first rule that
 * sets an image or a row background keeps it. ToEndpointRep joins the labels with commas and marks
 * the rep as labeled when at least one label exists.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using static System.String;

namespace NormeRex.Analysis.CellEvaluation
{ 
	public class FormattedRepContent
	{
		public static FormattedRepContent CreateEmpty(bool isValid) => new FormattedRepContent(isValid, false);
		public static FormattedRepContent CreateValid(string formattedValue) => new FormattedRepContent(true, false, formattedValue);
		public static FormattedRepContent CreateFlagged() => new FormattedRepContent(false, true, "Flagged");
		public static FormattedRepContent CreateFlagged(string formattedValue) => new FormattedRepContent(false, true, formattedValue);
		/// <summary>
		/// Unlike the CreateFlagged overloads, this creates content that is invalid but not struck
		/// through.
		/// </summary>
		public static FormattedRepContent CreateFlaggedWithLabels(params string[] labels) => new FormattedRepContent(false, false, labels);

		private readonly bool _isValid;
		public bool IsValid { get { return _isValid; } }

		private readonly bool _isStrikeThrough;
		public bool IsStrikeThrough { get { return _isStrikeThrough; } }

		private string _rowBackgroundColor ;
		public string RowBackgroundColor {
			get { return _rowBackgroundColor; }
			private set { _rowBackgroundColor = value; }
		}

		private List<string> _labels;
		private StockImageType? _image;
		public StockImageType? Image {
			get { return _image; }
			private set { _image = value; }
		}

		private readonly ReplicateStyle _replicateStyle = new ReplicateStyle();
		public ReplicateStyle ReplicateStyle { get { return _replicateStyle; } }
		/// <summary>
		/// Empty means there are no labels, whatever the flags or styling are.
		/// </summary>
		public bool IsEmpty { get { return !_labels.Any(); } }
		private bool _containsFormattedResult;
		private bool ContainsFormattedResult {
			get { return _containsFormattedResult; }
			set { _containsFormattedResult = value; }
		}

		
		private FormattedRepContent(bool isValid, bool isStrikeThrough, params string[] labels)
		{
			_isValid = isValid;
			_isStrikeThrough = isStrikeThrough;
			// A null labels array yields an empty list, so IsEmpty and Format work on any
			// instance.
			_labels = new List<string>(labels ?? Enumerable.Empty<string>());
		}

		public void UpdateCellVisualStyle(Rule rule)
		{
			UpdateImage(rule.GetRuleLabelSymbol());

			// The image is taken even when the rule has no colours; a rule with neither a back nor
			// a fore colour stops here.
			if (IsNullOrWhiteSpace(rule.BackColour) && IsNullOrWhiteSpace(rule.ForeColour)) return;
			// The row background is used only when the rule explicitly requests row highlighting.
			if (rule.HighlightTableRowSpecified && rule.HighlightTableRow) UpdateBackgroundColor(rule.BackColour);
			UpdateReplicateStyle(rule.ForeColour, rule.BackColour);
		}

		private void UpdateBackgroundColor(string color)
		{
			// First colour wins, so a later rule cannot replace a background that is already set.
			if(!IsNullOrEmpty(RowBackgroundColor)) return;
			RowBackgroundColor = color;
		}

		private void UpdateImage(StockImageType? symbol)
		{
			// The same first-wins rule applies to the image; a null symbol leaves it open for a
			// later rule.
			if (Image != null) return;
			Image = symbol;
		}

		private void UpdateReplicateStyle(string foreColor, string backColor)
		{
			ReplicateStyle.UpdateColorsIfEmpty(foreColor, backColor);
		}

		public void AppendLabel(string label) { _labels.Add(label); }

		public void EnsureContainsFormattedResult(string label)
		{
			// Adds the result label at most once per instance, however many times this is called.
			if (ContainsFormattedResult) return;
			AppendLabel(label);
			ContainsFormattedResult = true;
		}

		public string Format() { return Join(", ", _labels); }

		public Rep ToEndpointRep() =>
			new Rep(Format(), IsStrikeThrough)
			{
				IsLabeled = !IsEmpty,
				Style = ReplicateStyle,
				StockImage = Image,
			};
	}
}
