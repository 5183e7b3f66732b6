/*
 * ProcessRun builds a renderer for the single stored report element from the factory on every
 * call, and returns the first node that renderer enumerates for the given run, or null when it
 * yields none; the snapshot argument is not used.
 */
namespace ReportExport
{
	using NormeRex.Data.Xml;
	using NormeRex.Macro;
	using System.Linq;
	using Aspose.Words;
	using Node = Aspose.Words.Node;
	using Run = Aspose.Words.Run;
	using NormeRex.Data;

	internal class GeneratedNodeFinder : ReferenceReplacerBase
	{
		private readonly ElementRendererFactory elementRendererFactory;
		private readonly BaseReportElementWithId reportElement;

		public GeneratedNodeFinder(IMacroReference global, ElementRendererFactory elementGeneratorFactory,
			BaseReportElementWithId reportElement)
			: base(global)
		{
			// Only the factory is null-checked; reportElement may be null and is stored and passed
			// on as is.
			this.elementRendererFactory = elementGeneratorFactory ??
				throw new System.ArgumentNullException(nameof(elementGeneratorFactory));
			this.reportElement = reportElement;
		}

		private ElementRendererFactory ElementGeneratorFactory
		{
			get { return this.elementRendererFactory; }
		}

		private BaseReportElementWithId ReportElement
		{
			get { return this.reportElement; }
		}

		protected override Node ProcessRun(DocumentSnapshot snapshot, Run run)
		{
			return this.ElementGeneratorFactory.Create(this.ReportElement)
				.EnumerateRunNodes(this.ReportElement, run).FirstOrDefault();
		}
	}
}
