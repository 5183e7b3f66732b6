/*
 * Finds macro references in a Word document and replaces each one in place. Each public method
 * wraps the document in a DocumentSnapshot and gathers references from a macro source over the
 * snapshot's cached text. It then picks a replacer for each reference with GetMacroFixer and
 * renders them in turn. BuildNodes draws on the settings' macro source merged with the report
 * elements, ReplaceReferences uses a list of plain names, and ApplyStyleReplacements uses the
 * style key style.
 */
using Aspose.Words;
using Aspose.Words.Replacing;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Macro;
using NormeRex.Macro.Desktop.Utility;
using NormeRex.PlugIns.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReportExport
{
	/// <summary>
	/// Substitutes the macros found in a Word document with content taken from
	/// the elements of a report read from an XML file.
	/// </summary>
	internal class WordReportBuilder
	{
		private readonly WordReportDefinition WordFileInfo;
		private readonly ReportExportSettings Settings;
		private readonly ILog Log;

		public WordReportBuilder(
			WordReportDefinition wordFileInfo,
			ReportExportSettings settings,
			ILog log)
		{
			this.WordFileInfo = wordFileInfo ?? throw new ArgumentNullException("wordFileInfo");
			this.Settings = settings ?? throw new ArgumentNullException("settings");
			this.Log = log ?? throw new ArgumentNullException("log");
		}

		public IEnumerable<Node> BuildNodes(
			Document word,
			IReadOnlyList<BaseReportElementWithId> specializedElementsMaybe = null)
		{
			var word2 = new DocumentSnapshot(word);
			// Materialized before any render, so every reference is found on the text as it stood
			// before edits begin.
			var macroReferences = GetBundleMerged(word2, specializedElementsMaybe).ToArray();
			var baseReportElements = this.GetBaseReport(word2);
			// Replacers run in order of StartIndex. The returned array holds each replacer's node,
			// which is null for every RemoveRunAction and for a ValueReplacer whose key run was
			// not found.
			return
				macroReferences
					.OrderBy(x => x.StartIndex)
					.Select(macroReference =>
						GetMacroFixer(macroReference, baseReportElements)
							.Render(word2))
					.ToArray();
		}

		public void ReplaceReferences(
			Document word,
			IEnumerable<string> popMacroMacros)
		{
			var word2 = new DocumentSnapshot(word);
			var popMacroReferences = GetBundlePopMacro(word2, popMacroMacros);

			// Select is lazy, so the trailing ToArray is what makes each Render run; its result is
			// discarded.
			popMacroReferences
				.ToArray()
				.Select(x => GetMacroFixer(x, OptionHolder.Option)
					.Render(word2))
				.ToArray();
		}

		public void ApplyStyleReplacements(Document word)
		{
			var word2 = new DocumentSnapshot(word);
			
			var bundle = new StyleMacroBundle(KnownMacroContexts.Reporting.Style);
			// As in ReplaceReferences, ToArray forces the lazy Select so every style reference is
			// rendered.
			bundle.FindAll(word2.CachedDocumentText).Select(macroReference =>
				GetMacroFixer(macroReference, OptionHolder.Option)
					.Render(word2)).ToArray();
		}

		/// <summary>
		/// An ElementMacro gets a GeneratedNodeFinder built with its element. A macro that
		/// NestedNodeCast.As accepts has its run removed. Any other macro has its run's text
		/// replaced by the macro's value.
		/// </summary>
		private ReferenceReplacerBase GetMacroFixer(
			IMacroReference macroReference,
			ElementRendererFactory baseReportElement)
		{
			ElementMacro xmlFoundMacroValues;
			if ((xmlFoundMacroValues = macroReference.Macro as ElementMacro)
				!= null)
			{
				return new GeneratedNodeFinder(
					macroReference,
					baseReportElement,
					xmlFoundMacroValues.Element);
			}
			else if (NestedNodeCast.As(macroReference.Macro) != null)
			{
				return new RemoveRunAction(macroReference);
			}
			return new ValueReplacer(macroReference);
		}

		/// <summary>
		/// Returns all references to macros from the word document that
		/// we can replace in the template document.
		/// </summary>
		private IEnumerable<IMacroReference> GetBundleMerged(
			DocumentSnapshot word,
			IEnumerable<BaseReportElementWithId> reportElementsFromXmlFile = null)
		{
			// A null element list falls back to those of the definition's elements that are
			// BaseReportElementWithId.
			var headlineMacroValuesFromXmlFile = new ElementMacroSource(
				reportElementsFromXmlFile
					?? this.WordFileInfo.Elements.OfType<BaseReportElementWithId>(),
				Log);

			var bundle = new NormeRex.Macro.Desktop.MergedMacroSource(
				new NormeRex.Macro.Desktop.IMacroSource[]
				{
					this.Settings.MacroSource,
					headlineMacroValuesFromXmlFile
				});
			return FindReferences(word, bundle);
		}

		private IEnumerable<IMacroReference> GetBundlePopMacro(
			DocumentSnapshot word,
			IEnumerable<string> popMacroMacros)
		{
			var popMacroMacro = new StringMacroSource(popMacroMacros, Log);
			return FindReferences(word, popMacroMacro);
		}

		private IEnumerable<IMacroReference> FindReferences(
			DocumentSnapshot word,
			NormeRex.Macro.Desktop.IMacroSource source)
		{
			return source
				.GetMacros(KnownMacroContexts.Reporting)
				.FindAll(word.CachedDocumentText);
		}

		private ElementRendererFactory GetBaseReport(DocumentSnapshot ww)
		{
			return new ElementRendererFactory(
				this.Settings.XmlFilePath,
				this.WordFileInfo,
				ww.Document,
				true);
		}
	}
}
