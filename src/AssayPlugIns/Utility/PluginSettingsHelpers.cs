/*
 * Maps plug-in settings to curve-fit behaviour and display text. A static table links each
 * weighting method to a display name and a weight delegate of x and y. Lookups go by method or by
 * name, and ToDisplayString and GetWeightFunctionFromName read the same table, so a name produced
 * by one resolves in the other. It also names fit methods and picks an axis from the first two
 * Axes entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AssayPlugIns.Analysis;
using AssayRun;

namespace AssayPlugIns.Utility
{
    public static class PluginSettingsHelpers
    {
        /// <summary>
        /// One table row: a weighting method, its display name, and the delegate that computes a
        /// point's weight.
        /// </summary>
        private class WeightOption
        {
            public readonly PlugInSettings.WeightMethod option;
            public readonly string displayName;
            public readonly MantaFit.SetWeight expression;

            public WeightOption(PlugInSettings.WeightMethod option, string displayName, MantaFit.SetWeight expression)
            {
                this.option = option;
                this.displayName = displayName;
                this.expression = expression;
            }
        }

        /// <summary>
        /// Fills the table before any member of the class is used; every lookup uses First, so the
        /// earliest matching row is the one returned.
        /// </summary>
        static PluginSettingsHelpers()
        {
            // Reciprocal weights return Double.MaxValue for a zero input instead of dividing: for
            // 1/x² with x = 4 the weight is 0.0625, with x = 0 it is Double.MaxValue.
            weightOptions = new List<WeightOption>
            {
                new WeightOption(
                    PlugInSettings.WeightMethod.Item1OverX,
                    "1/x",
                    (x, y) => IsZero(x) ? Double.MaxValue : 1d/x),
                new WeightOption(
                    PlugInSettings.WeightMethod.Item1OverX,
                    "1/y",
                    (x, y) => IsZero(y) ? Double.MaxValue : 1d/y),
                new WeightOption(
                    PlugInSettings.WeightMethod.Item1OverXSquared,
                    "1/x²",
                    (x, y) => IsZero(x) ? Double.MaxValue : 1d/(x*x)),
                new WeightOption(
                    PlugInSettings.WeightMethod.Item1OverY,
                    "1/y",
                    (x, y) => IsZero(y) ? Double.MaxValue : 1d/y),
                new WeightOption(
                    PlugInSettings.WeightMethod.Item1OverYSquared,
                    "1/y²",
                    (x, y) => IsZero(y) ? Double.MaxValue : 1d/(y*y)),
                new WeightOption(
                    PlugInSettings.WeightMethod.XSquared,
                    "x²",
                    (x, y) => x*x),
                new WeightOption(
                    PlugInSettings.WeightMethod.YSquared,
                    "y²",
                    (x, y) => y*y),
                new WeightOption(
                    PlugInSettings.WeightMethod.YTimes10,
                    "y*10",
                    (x, y) => y*10),
                new WeightOption(PlugInSettings.WeightMethod.XTimes10,
                    "x*10",
                    (x, y) => x * 10),
            };
        }

        /// <summary>
        /// Exact comparison, so only an exact 0 takes the Double.MaxValue branch; tiny non-zero
        /// inputs give very large finite weights.
        /// </summary>
        private static bool IsZero(double d)
        {
            return d == 0;
        }

        private static readonly List<WeightOption> weightOptions;

        /// <summary>
        /// Throws InvalidOperationException when no row has this method, which includes
        /// WeightMethod.None.
        /// </summary>
        public static MantaFit.SetWeight GetWeightFunction(PlugInSettings.WeightMethod method)
        {
            return weightOptions.First(x => x.option == method).expression;
        }

        public static MantaFit.SetWeight GetWeightFunctionFromName(string weightName)
        {
            
            // Accepts plain-digit spellings such as "1/x2" by rewriting them to the superscript
            // display names stored in the table; other names pass through unchanged.
            switch ( weightName)
            {
                case "1/x2":
                    weightName = "1/x²";
                    break;
                case "1/y2":
                    weightName = "1/y²";
                    break;
                case "x2":
                    weightName = "x²";
                    break;
                case "y2":
                    weightName = "y²";
                    break;
            }


            // A null or empty name means no weighting, so every point gets weight 1. This matches
            // ToDisplayString, which returns an empty string for WeightMethod.None.
            if (String.IsNullOrEmpty(weightName))
            {
                return (x, y) => 1;
            }

            // Any name not in the table makes First throw InvalidOperationException.
            return weightOptions.First(x => x.displayName == weightName).expression;
        }

        internal static string ToDisplayString(PlugInSettings.WeightMethod WeightMethod)
        {
            // None has no table row, so it is handled before the lookup.
            if (WeightMethod == PlugInSettings.WeightMethod.None)
            {
                return "";
            }
            return weightOptions.Where(x => x.option == WeightMethod).First().displayName;
        }

        /// <summary>
        /// Each fit method listed maps to fixed display text; any other value throws
        /// NotImplementedException.
        /// </summary>
        internal static string ToDisplayString(PlugInSettings.FitMethod method)
        {
            switch (method)
            {
                case PlugInSettings.FitMethod.LinearRegression:
                    return "Linear Regression";
                case PlugInSettings.FitMethod.CubicSpline:
                    return "Cubic Spline";
                case PlugInSettings.FitMethod.Item4PL:
                    return "4PL";
                case PlugInSettings.FitMethod.Item5PL:
                    return "5PL";
                case PlugInSettings.FitMethod.FallingExponential:
                    return "Falling Exponential";
                case PlugInSettings.FitMethod.PointToPoint:
                    return "Point-to-Point";
                case PlugInSettings.FitMethod.MichaelisMenten:
                    return "Michaelis-Menten";
                case PlugInSettings.FitMethod.CubicRegression:
                    return "Cubic Regression";

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Checks only the first two entries of Axes and returns the one whose Id matches; if
        /// neither matches it throws InvalidProgramException.
        /// </summary>
        internal static PlugInSettings.AxesAxis GetAxis(this PlugInSettings.Quantitative settings, PlugInSettings.AxesAxisID axisId)
        {
            if (settings.Axes[0].Id == axisId)
            {
                return settings.Axes[0];
            }
            else if (settings.Axes[1].Id == axisId)
            {
                return settings.Axes[1];
            }
            else
            {
                throw new System.InvalidProgramException();
            }

        }

        /// <summary>
        /// Same lookup as the Quantitative overload, applied to MyCurveFit settings.
        /// </summary>
        internal static PlugInSettings.AxesAxis GetAxis(this PlugInSettings.MyCurveFit settings, PlugInSettings.AxesAxisID axisId)
        {
            if (settings.Axes[0].Id == axisId)
            {
                return settings.Axes[0];
            }
            else if (settings.Axes[1].Id == axisId)
            {
                return settings.Axes[1];
            }
            else
            {
                throw new System.InvalidProgramException();
            }

        }
    }
}
