/*
 * Edits the Word document at one macro reference. Render first passes the key through a replace
 * round trip, then finds the first run containing the key and hands it to the subclass.
 * RemoveRunAction deletes that run, and its paragraph too if only whitespace remains.
 * ValueReplacer overwrites the run's text with the macro's value.
 */
using Aspose.Words;
using NormeRex.Macro;
using System;

namespace ReportExport
{
	internal abstract class ReferenceReplacerBase
	{
		protected IMacroReference Reference { get; }

		protected ReferenceReplacerBase(IMacroReference macroReference)
		{
			this.Reference = macroReference ?? throw new ArgumentNullException("reference");
		}

		private string CurrentKey => Reference.Key;
		private string OtherKey => $"m{CurrentKey}m";

		public Node Render(DocumentSnapshot word)
		{
			FixOtherPotentiallyConflictingOccurrences(word);
			return ProcessRun(word, SwapText(word));
		}

		protected abstract Node ProcessRun(DocumentSnapshot word, Run originalMacroRun);

		private void FixOtherPotentiallyConflictingOccurrences(DocumentSnapshot word)
		{
			// Replacing the key with its wrapped form and back, e.g. "X" to "mXm" to "X", leaves
			// the text as it was; only how the replace operation splits runs around each match can
			// change before the run search.
			Replace(word, CurrentKey, OtherKey);
			Replace(word, OtherKey, CurrentKey);
		}

		private Run SwapText(DocumentSnapshot word)
		{
			return RunSearch.FindFirstRun(word.Document, CurrentKey);
		}

		private static void Replace(
			DocumentSnapshot word,
			string current,
			string other)
		{
			var anyReplaced = word.Document.Range.Replace(
				current,
				other,
				new Aspose.Words.Replacing.FindReplaceOptions
				{
					FindWholeWordsOnly = false,
					MatchCase = true
				});
		}
	}

	internal class RemoveRunAction : ReferenceReplacerBase
	{
		public RemoveRunAction(IMacroReference macroReference)
			: base(macroReference)
		{
		}

		protected override Node ProcessRun(DocumentSnapshot word, Run originalMacroRun)
		{
			if (originalMacroRun == null)
				return null;
			var originalParagraph = originalMacroRun.ParentParagraph;
			originalMacroRun.Remove();
			// Checked after the run is gone, so a paragraph that held only the macro is removed,
			// while one with other text stays.
			if (string.IsNullOrWhiteSpace(originalParagraph.GetText()))
				originalParagraph.Remove();
			return null;
		}
	}

	internal class ValueReplacer : ReferenceReplacerBase
	{
		private IMacro Value => Reference.Macro;

		public ValueReplacer(IMacroReference macroReference)
			: base(macroReference)
		{
		}

		protected override Node ProcessRun(
			DocumentSnapshot word,
			Run originalMacroRun)
		{
			if (originalMacroRun == null)
				return null;
			SubstituteValue(originalMacroRun);
			return originalMacroRun;
		}

		private void SubstituteValue(Run originalMacroRun)
		{
			// A macro with a null Value clears the run's text rather than leaving the key in
			// place.
			originalMacroRun.Text = this.Value.Value ?? "";
		}
	}
}
