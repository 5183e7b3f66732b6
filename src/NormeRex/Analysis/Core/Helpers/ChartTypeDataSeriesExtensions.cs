/*
 * Copies fitted curve parameters onto a chart series equation by mapping each parameter name to a
 * coefficient setter. Names other than a, b, c, d and m are ignored, and nothing happens when the
 * series has no equation.
 */
using NormeRex.CurveFits.Data;
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Core.Helpers
{
	internal static class ChartTypeDataSeriesExtensions
	{
		public static void ApplySeriesEquationParameters(this ChartTypeDataSeries series, FitParameter parameter)
		{
			// The setters below dereference Equation without a check, so this guard keeps them
			// from throwing when they are reached through this method.
			if (series.Equation == null)
			{
				return;
			}

			switch (parameter.Parameter)
			{
				case "a":
					series.SetA(parameter.Value);
					break;
				case "b":
					series.SetB(parameter.Value);
					break;
				case "c":
					series.SetC(parameter.Value);
					break;
				case "d":
					series.SetD(parameter.Value);
					break;
				case "m":
					series.SetM(parameter.Value);
					break;
				default:
					break;

			}
		}

		public static void SetA(this ChartTypeDataSeries series, double a)
		{
			series.Equation.CoefficientA = a;
			series.Equation.CoefficientASpecified = true;
		}

		public static void SetB(this ChartTypeDataSeries series, double b)
		{
			series.Equation.CoefficientB = b;
			series.Equation.CoefficientBSpecified = true;
		}

		public static void SetC(this ChartTypeDataSeries series, double c)
		{
			// Unlike the other setters, no Specified flag is set for the intercept.
			series.Equation.Intercept = c;
		}

		public static void SetD(this ChartTypeDataSeries series, double d)
		{
			series.Equation.CoefficientD = d;
			series.Equation.CoefficientDSpecified = true;
		}

		public static void SetM(this ChartTypeDataSeries series, double m)
		{
			series.Equation.Slope = m;
			series.Equation.SlopeSpecified = true;
		}
	}

}
