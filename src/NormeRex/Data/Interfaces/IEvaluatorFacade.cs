/*
 * Evaluates expressions to numbers or text for a container and matrix, and builds report cells for
 * a sample's matrix.
 */
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using System.Collections.Generic;

namespace NormeRex.Data.Interfaces {
    /// <summary>
    /// Single interface for evaluating expression on measurements, protocol, sample or sample overrides
    /// </summary>
    public interface IEvaluatorFacade {
        /// <summary>
        /// Argument order is container then matrix; IReportIn.Evaluate puts the matrix first.
        /// </summary>
        double EvaluateDouble(string expression,
            int zContainerNum, int matrixIndex);
        string EvaluateString(string expression, int zContainerNum, int matrixIndex);
        /// <summary>
        /// Both display types default to ThumbPlot, so callers naming neither get thumb plots for
        /// XY and scan data.
        /// </summary>
        Cell CalculateCellValue(SampleInfo sampleInfo, int zContainerNum,
            KeyValuePair<string, MatrixInfo> matrixInfo,
            XYDataDisplayType xyDataDisplayType = XYDataDisplayType.ThumbPlot,
            ScanDataDisplayType scanDataDisplayType = ScanDataDisplayType.ThumbPlot);
    }
}
