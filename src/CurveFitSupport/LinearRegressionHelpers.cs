/*
 * Fits a linear regression with LogType.None on both axes and returns the fitted "m" parameter. If
 * the fit reports no success, it throws CurveFitException rather than returning a value.
 */
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.Fits;

// ReSharper disable once CheckNamespace
namespace CurveFitSupport
{
    internal static class LinearRegressionHelpers
    {
        internal static double GetSlope(
            CurveFitData data)
        {
            var fit = new LinearRegression(data, WeightsStatics.WeightsSlot);

            if (!fit.Fit(
                    LogTransform.LogType.None,
                    LogTransform.LogType.None)
                .Success)
            {
                throw new CurveFitException("Cannot fit linear regression");
            }

            return fit.FitParameters.ByParameter("m").Value;
        }
    }
}
