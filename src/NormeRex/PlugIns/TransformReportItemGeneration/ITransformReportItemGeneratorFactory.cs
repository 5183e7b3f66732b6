using System.Collections.Generic;
using NormeRex.Data.Report;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.PlugIns.TransformReportItemGeneration
{
    /// <summary>
    /// The factory for converting report contents to table data and to create report content generators.
    /// </summary>
    public interface ITransformReportItemGeneratorFactory
    {
        /// <summary>
        /// Converts the transform content model to table data.
        /// </summary>
        /// <param name="reportContents">The report contents.</param>
        /// <param name="logger">The logger.</param>
        /// <returns>The table data.</returns>
        IEnumerable<ITableData> ConvertTransformContent(IEnumerable<IReportContent> reportContents, ICalculationLoggerBase logger);

        /// <summary>
        /// Creates the transform content generators.
        /// </summary>
        /// <param name="reportContents">The report contents.</param>
        /// <param name="zContainerNum">The z container num.</param>
        /// <param name="logger">The logger.</param>
        /// <returns>The report content generators.</returns>
        IEnumerable<ITransformContentGenerator> CreateTransformContentGenerators(IEnumerable<LinkedTransformReportContent> reportContents, int zContainerNum, ICalculationLoggerBase logger);
    }
}
