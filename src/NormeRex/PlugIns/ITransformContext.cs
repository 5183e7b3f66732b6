using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.TransformReportItemGeneration;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// The context for calculating or analyzing transformations.
    /// </summary>
    public interface ITransformContext
    {
        /// <summary>
        /// Gets the analysis dependencies.
        /// </summary>
        /// <value>
        /// The analysis dependencies.
        /// </value>
        IAnalysisDependencies AnalysisDependencies { get; }

        /// <summary>
        /// Gets the transform curve fit factory.
        /// </summary>
        /// <value>
        /// The transform curve fit factory.
        /// </value>
        ITransformCurveFitFactory TransformCurveFitFactory { get; }

        /// <summary>
        /// Gets the converter for converting reports to API model.
        /// </summary>
        /// <value>
        /// The report converter.
        /// </value>
        IReportConverter ReportConverter { get; }

        /// <summary>
        /// Gets the transform report item generator factory.
        /// </summary>
        /// <value>
        /// The transform report item generator factory.
        /// </value>
        ITransformReportItemGeneratorFactory TransformReportItemGeneratorFactory { get; }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        ICalculationLogger Logger { get; }

        /// <summary>
        /// Gets the analysis context.
        /// </summary>
        /// <value>
        /// The analysis context.
        /// </value>
        IAnalysisContext AnalysisContext { get; }

        /// <summary>
        /// Gets the generator context.
        /// </summary>
        /// <value>
        /// The generator context.
        /// </value>
        IGeneratorContext GeneratorContext { get; }
    }
}
