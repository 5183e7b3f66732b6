/*
 * Builds a MantaFit from fit points, runs the named fit, and on success inverts the curve at each
 * requested y to find its x. The string overload turns a weighting name into a weight function and
 * passes it to the overload that does the work. Both overloads return whether the fit succeeded
 * and always set a MantaFitResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using AssayPlugIns.Utility;

namespace AssayPlugIns.Analysis
{
    public static class MantaFitFactory
    {

        public delegate void operationOnMantaFit(MantaFit mantaFit);

        public static bool CreateAndIterpolate(String fitMethod, String weightMethod, bool isXAxisLog, bool logDataX, bool logDataY, List<FitPoint> fitPoints, double[] yValuesToInterpolate, operationOnMantaFit op, out MantaFitResult resultToDisplay)
        {
            var setWeight = String.IsNullOrEmpty(weightMethod) ? null : PluginSettingsHelpers.GetWeightFunctionFromName(weightMethod);
                
            return CreateAndIterpolate(fitMethod, setWeight, isXAxisLog, logDataX, logDataY, fitPoints, yValuesToInterpolate, op,
                                        out resultToDisplay);
        }

        public static bool CreateAndIterpolate(String fitMethod, MantaFit.SetWeight setWeightFn, bool isXAxisLog, bool logDataX, bool logDataY, List<FitPoint> fitPoints, double[] yValuesToInterpolate, operationOnMantaFit op, out MantaFitResult resultToDisplay)
        {

            MantaFit m = new MantaFit(fitPoints, setWeightFn) { LogDataX = logDataX, LogDataY = logDataY};

            // The caller's hook runs after the log flags are set but before fitting, so it can
            // adjust how the fit is set up.
            if (op != null)
                op(m);

            var fit = m.FitMethod(fitMethod);
            
            if (!fit)
            {
                // A failed fit still yields a result carrying the points and the error message.
                resultToDisplay = new MantaFitResult(fitPoints, m, m.ErrorMessage);
                return false;
            }
            
            FitPoint[] interpolatedPoints = null;
            if (yValuesToInterpolate != null)
            {
                var interpPoints = new List<FitPoint>();

                foreach (var interpY in yValuesToInterpolate)
                {
                    var ip = m.CalculateX(interpY);
                    // Only y values the fit can invert are kept; if none can be inverted,
                    // interpolatedPoints stays null rather than becoming an empty array.
                    if (ip.valid)
                        interpPoints.Add(new FitPoint(ip.x, interpY, "", ""));
                }

                if (interpPoints.Count > 0)
                    interpolatedPoints = interpPoints.ToArray();
            }

            resultToDisplay = new MantaFitResult(isXAxisLog, fitPoints, interpolatedPoints, m);

            return true;
        }

    }
}
