using NormeRex.PlugIns.Expressions;
using NormeRex.Data.Xml;
using NormeRex.Data.Report;
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// Defines a contract for evaluator imitation.
    /// </summary>
    public interface IEvaluatorFacade
    {
        /// <summary>
        /// Gets evaluator.
        /// </summary>
        /// <returns>Evaluator interface.</returns>
        IContextualEvaluator GetEvaluator();

        /// <summary>
        /// Calculates cell value.
        /// </summary>
        /// <param name="sampleInfo">Sample.</param>
        /// <param name="zContainerNum">Z container index.</param>
        /// <param name="matrixInfo">Matrix information.</param>
        /// <param name="xyDataDisplayType">XY chart display type.</param>
        /// <param name="scanDataDisplayType">Scan style display type</param>
        /// <returns>Report cell.</returns>
        Cell CalculateCellValue(SampleInfo sampleInfo,
                                int zContainerNum,
                                IMatrixFacade matrixInfo,
                                XYDataDisplayType xyDataDisplayType = default(XYDataDisplayType),
                                ScanDataDisplayType scanDataDisplayType = default(ScanDataDisplayType));
    }
}
