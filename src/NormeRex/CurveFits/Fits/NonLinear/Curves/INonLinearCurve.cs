using Extreme.Mathematics;
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits.NonLinear.Curves
{
    /// <summary>
    /// Contract a curve model fulfils for nonlinear fitting, prediction in both directions, and
    /// seeding the optimizer.
    /// </summary>
    public interface INonLinearCurve
    {
        #region Public properties

        /// <summary>
        /// Callable Curve
        /// </summary>
        Extreme.Mathematics.Curves.NonlinearCurve Curve { get; }

        /// <summary>
        /// Whether this curve implements CalcX
        /// </summary>
        bool IsInvertedFunctionImplemented { get; }

        /// <summary>
        /// Coefficients for curve
        /// </summary>
        Coefficient[] Coefficients { get; }

        /// <summary>
        /// Is coefficients sortable
        /// </summary>
        bool IsCoefficientsSortable { get; }

        /// <summary>
        /// Extract parameters for curve off curve object
        /// </summary>
        Vector<double> Parameters { get;  }

        #endregion

        #region Public methods/functions

        /// <summary>
        /// Solves for X using the estimate as a starting point
        /// </summary>
        /// <param name="y">Y value to use for solve</param>
        /// <param name="estimateForX">Estimate for x</param>
        double Solve(double y, double estimateForX);

        /// <summary>
        /// Calculates y derived from x given curve
        /// </summary>
        /// <param name="x">x value</param>
        /// <returns>Y predicted by curve</returns>
        PredictResult CalcY(double x);

        /// <summary>
        /// Calculate x derived from y given curve
        /// </summary>
        /// <param name="y">y value</param>
        /// <returns>X predicted by curve</returns>
        PredictResult CalcX(double y);

        /// <summary>
        /// Provides curve-specific initial fit parameters to the non-linear optimizer
        /// </summary>
        Extreme.Mathematics.Vector<double> GetInitialFitParameters(Extreme.Mathematics.LinearAlgebra.DenseVector<double> xValues, Extreme.Mathematics.LinearAlgebra.DenseVector<double> yValues);
 
        #endregion
    }
}
