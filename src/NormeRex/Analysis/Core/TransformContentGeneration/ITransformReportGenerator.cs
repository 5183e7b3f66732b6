using NormeRex.PlugIns;
using NormeRex.PlugIns.TransformReportItemGeneration;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.Data.Analysis;

namespace NormeRex.Analysis.Core.TransformContentGeneration
{
    /// <summary>
    /// Encapsulates some of the operations required when generating the reports for a transform/calculator.
    /// This is our internal interface to be able to encapsulate our functionality a bit better.
    /// </summary>
    public interface ITransformReportGenerator
    {
        /// <summary>
        /// Builds the report content for one transform, attaching it to the chart identified by
        /// analysisChartId.
        /// </summary>
        TransformReportContent Generate(string analysisChartId);
    }

    public interface ITransformReportGeneratorFactory
    {
        /// <summary>
        /// Creates a report generator bound to the transform at the given zero-based index.
        /// </summary>
        ITransformReportGenerator Create(int zTransformIndex);
    }
}
