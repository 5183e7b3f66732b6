/*
 * Copies one named fit parameter onto a chart series' equation: the names a, b and d go to their
 * coefficients, c goes to Intercept and m goes to Slope.
 */
using NormeRex.CurveFits.Data;
using ChartDataSeries = NormeRex.Data.Xml.ChartTypeDataSeries;

namespace Charting
{
    internal static class EquationParameterExtensions
    {
        public static void ApplyFitParameter(this ChartDataSeries series, FitParameter fitParameter)
        {
            // A series with no equation is left unchanged, so the parameter is dropped without an
            // error.
            if (series.Equation is null)
                return;
            var parameterName = fitParameter.Parameter;
            if (StringEquality.TextEquals(parameterName, "a"))
            {
                SetA(series, fitParameter.Value);
            }
            else if (StringEquality.TextEquals(parameterName, "b"))
            {
                SetB(series, fitParameter.Value);
            }
            else if (StringEquality.TextEquals(parameterName, "c"))
            {
                SetC(series, fitParameter.Value);
            }
            else if (StringEquality.TextEquals(parameterName, "d"))
            {
                SetD(series, fitParameter.Value);
            }
            else if (StringEquality.TextEquals(parameterName, "m"))
            {
                // Any other name falls through and changes nothing.
                SetM(series, fitParameter.Value);
            }
        }

        /// <summary>
        /// Unlike ApplyFitParameter, the public setters don't check for a missing equation, so
        /// series.Equation must be non-null before calling them.
        /// </summary>
        public static void SetA(this ChartDataSeries series, double value)
        {
            series.Equation.CoefficientA = value;
            // Each value is stored together with its Specified flag, but SetC stores Intercept
            // without one.
            series.Equation.CoefficientASpecified = true;
        }

        public static void SetB(this ChartDataSeries series, double value)
        {
            series.Equation.CoefficientB = value;
            series.Equation.CoefficientBSpecified = true;
        }

        public static void SetC(this ChartDataSeries series, double value)
        {
            series.Equation.Intercept = value;
        }

        public static void SetD(this ChartDataSeries series, double value)
        {
            series.Equation.CoefficientD = value;
            series.Equation.CoefficientDSpecified = true;
        }

        public static void SetM(this ChartDataSeries series, double value)
        {
            series.Equation.Slope = value;
            series.Equation.SlopeSpecified = true;
        }
    }
}
