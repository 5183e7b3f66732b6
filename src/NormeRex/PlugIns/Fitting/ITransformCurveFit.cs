/*
 * A single curve fit over input data and weights, with optional coefficient constraints named by
 * string and prediction in both directions.
 */
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.PlugIns.Fitting;

namespace NormeRex.PlugIns.Fitting
{
    public interface ITransformCurveFit
    {
        CurveFitBase CurveFit { get; }
        CurveFitData InputData { get; }
        IFitInfo FitInfo { get; }
        Weights Weights { get; }
        int NumCalibrators { get; }
        TransformCurveFitResult FittedResult { get; }

        bool IsConstraintsSupported();

        void SetFixedConstraint(string coeff, double value);

        void SetLowerBoundConstraint(string coeff, double value);

        void SetUpperBoundConstraint(string coeff, double value);

        /// <summary>
        /// Both axes default to LogType.None, so a call with no arguments fits untransformed data.
        /// </summary>
        void Fit(LogTransform.LogType xLogType = LogTransform.LogType.None,
                 LogTransform.LogType yLogType = LogTransform.LogType.None);

        PredictResult CalculateX(double y);
        PredictResult CalculateY(double x);
    }
}
