/*
 * Supplies a sample table generator whose columns are the items of the custom-columns report it is
 * given. The base generator receives the same report plus a false flag, and this subclass only
 * answers which columns to enumerate.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.TransformDataCaching;
using System.Collections.Generic;

namespace NormeRex.Analysis.Core.Generators
{
    internal class SampleTableCustomColumnsReportGenerator : SampleTableGeneratorBase
	{
		private SampleTableCustomColumnsReport Report { get; }

		public SampleTableCustomColumnsReportGenerator(
			IGeneratorContext generatorContext,
			AnalysisSessionData analysisSessionData,
			SampleTableCustomColumnsReport reportItem)
			: base(generatorContext, analysisSessionData, reportItem, false)
		{
			Report = reportItem;
		}

		protected override IEnumerable<SampleTableColumnBase> EnumerateColumns()
		{
			return Report.Items;
		}
	}
}
