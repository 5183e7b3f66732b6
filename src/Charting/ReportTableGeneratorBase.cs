using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace Charting
{
    /// <summary>
    /// Base class that handles generation of supported ReportContents:
    /// </summary>
    internal abstract class ReportTableGeneratorBase<TSettings> : IReportContentGenerator
    {
        // Generates tables of supported ReportContents, keyed by table name:
        protected abstract Dictionary<string, IReportContentGenerator> TransformReportTableGenerators { get; }

        //---------------------------------------------------------------

        /// <summary>
        /// Generates the collection of ReportContents to output
        /// for this report generator and Transform table:
        /// </summary> 
        public IEnumerable<IReportContent> GenerateReportContents(
            ICalculationLoggerBase logger,
            TransformContentItem transformContentItem)
        {
            // Ensure table name is supported for this generator:
            var notSupported = TransformReportTableGenerators == null ||
                !TransformReportTableGenerators.ContainsKey(transformContentItem.Name);

            // Table name not supported? Ignore:
            if (notSupported)
            {
                // Unknown names and an unset generator map give an empty sequence rather than an
                // exception, so a caller can offer every table name to every generator.
                return Enumerable.Empty<IReportContent>();
            }

            // Supported? Obtain contents:
            return TransformReportTableGenerators[transformContentItem.Name].GenerateReportContents(logger, transformContentItem);
        }
    }
}
