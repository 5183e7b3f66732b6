using System.Collections.Generic;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Transforms
{
    /// <summary>
    /// Calculates the data points of a matrix at the given z position
    /// </summary>
    /// <typeparam name="TMatrix">the matrix type</typeparam>
    /// <param name="logger">the calculation logger</param>
    /// <param name="matrix">the matrix to calculate the data points from</param>
    /// <param name="zPositionIndex">the z position index</param>
    /// <returns>the data points</returns>
    public delegate IReadOnlyList<IDataPoint> DataPointCalculatorFunction<in TMatrix>(ICalculationLoggerBase logger, TMatrix matrix, int zPositionIndex)
        where TMatrix : IMatrix<double>;
}
