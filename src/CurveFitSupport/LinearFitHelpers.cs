/*
 * Fits a linear regression with no log transform on either axis to predict the X for a given
 * value, and averages the data's X values.
 */
using System.Linq;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits;

namespace CurveFitSupport
{
    internal class LinearFitHelpers
    {
        public static double PredictX(CurveFitData curveFitData, double value)
        {
            var lr = new LinearRegression(curveFitData, WeightsStatics.WeightsSlot);
            var fitResult = lr.Fit(LogTransform.LogType.None, LogTransform.LogType.None);
            var result = lr.CalculateX(value);
            var x = 0.0d;
            // A failed inverse calculation yields 0.0 instead of an error, so callers see 0 for
            // both a real X of 0 and a failure.
            if (result.Success)
                x = result.Result;
            return x;
        }

        public static double AverageX(CurveFitData curveFitData)
        {
            return curveFitData.X.Average();
        }
    }
}
