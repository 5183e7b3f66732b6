/*
 * Builds a curve fit from a fit Method, preferring a named factory over a user expression and
 * rejecting a Method that has neither. Weights passed by the caller take the place of the Method's
 * own weight string.
 */
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.CurveFits.BestFit;
using NormeRex.CurveFits.Fits.Compiled;

namespace CurveFitSupport {
    internal class CurveFitBuilder {
        internal static CurveFitBase CreateCurveFit(Method fitMethod, CurveFitData data, bool useBoundaries, string weights = null) {
            // Only null falls back to the Method's weight, so an empty string passed in is kept
            // and means no weights.
            if (weights == null) {
                weights = fitMethod.Weight;
            }
            if (!string.IsNullOrEmpty(fitMethod.FactoryName)) {
                return CreateFromFactory(fitMethod, data, weights);
            }
            if (!string.IsNullOrEmpty(fitMethod.Expression)) {
                return CreateUsingExpression(fitMethod, data, useBoundaries, weights);
            }
            throw new System.ArgumentException("The FitMethod does not specify either FactoryName or Expression");
        }
        private static CurveFitBase CreateFromFactory(Method fitMethod, CurveFitData data, string weights) {
            // The useBoundaries flag does not reach this path.
            return CurveFitFactory.Create(fitMethod.FactoryName, weights, data, true, null);
        }
        private static CurveFitBase CreateUsingExpression(Method fitMethod, CurveFitData data, bool useBoundaries, string weights) {
            // Null or empty weights give default(Weights) instead of a parsed Weights.
            Weights wv = !string.IsNullOrEmpty(weights) ? new Weights(weights, InfinityWeightResolution.None, 1d) : default(Weights);
            var udef = UserDefinedExpressionFactory.FromBestFitMethod(fitMethod);
            return new UserDefinedCompiled(data, udef, useBoundaries, wv, fitMethod.Inverse);
        }
    }
}
