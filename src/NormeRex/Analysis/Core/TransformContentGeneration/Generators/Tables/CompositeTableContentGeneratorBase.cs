/*
 * Routes a content item to the table generator registered under its exact name and returns that
 * generator's output, or an empty sequence when no generator matches.
 */
using NormeRex.Analysis.Core.ReportContents;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Tables
{
    internal abstract class CompositeTableContentGeneratorBase<T> : IReportContentGenerator
    {
        protected abstract Dictionary<string, IReportContentGenerator> TransformReportTableGenerators { get; }

        public IEnumerable<IReportContent> Generate(ICalculationLoggerBase logger, TransformContentItem contentItem)
        {
            // A null dictionary also yields empty content instead of throwing.
            return TransformReportTableGenerators?.ContainsKey(contentItem.Name) ?? false
                ? TransformReportTableGenerators[contentItem.Name].Generate(logger, contentItem)
                : Enumerable.Empty<IReportContent>();
        }
    }
}
