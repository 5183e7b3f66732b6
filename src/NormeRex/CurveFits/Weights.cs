/*
 * Produces per-point weights for a curve fit. With no weight function, the data's own WeightVector
 * is returned unchanged. Otherwise, a WeightFunction built from the method string is applied to
 * each data point, and infinite results may be replaced by the largest finite weight times a
 * factor. GetWeights and GetWeightVector yield the same values, as a sequence or as a dense
 * vector.
 */
using System.Linq;
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits
{
    // NOTE: https://docs.graphpad.com/Content/CURVE_FIT_WEIGHTING_SCHEMES.htm
    // Relationship between Variance and SD and CV: https://www.graphpad.com/support/faq/the-relationship-between-sd-and-cv-for-observations-sampled-from-a-lognormal-distribution/
    public class Weights
    {
        /// <summary>
        /// In the string constructor this is built from weightMethod, and every evaluated weight
        /// goes through it.
        /// </summary>
        private readonly WeightFunction weightFunction;
        private readonly string weightMethod;
        private readonly InfinityWeightResolution weightInfinityResolution;
        private readonly double weightInfinityReplacementFiniteMaxFactor;

        /// <summary>
        /// weightMethod stays null and the infinity settings keep their type defaults, so the
        /// factor here is 0 rather than the other constructor's 1.
        /// </summary>
        public Weights()
        {
            this.weightFunction = WeightFunction.None;
        }

        /// <summary>
        /// The factor matters only with MaxFiniteMultipliedByFactor, and with the default of 1
        /// infinite weights become exactly the largest finite weight.
        /// </summary>
        public Weights(string weightMethod,
            InfinityWeightResolution weightInfinityResolution = InfinityWeightResolution.None,
            double weightInfinityReplacementFiniteMaxFactor = 1d)
        {
            this.weightMethod = weightMethod;
            this.weightInfinityResolution = weightInfinityResolution;
            this.weightInfinityReplacementFiniteMaxFactor = weightInfinityReplacementFiniteMaxFactor;
            this.weightFunction = new WeightFunction(weightMethod);
        }

        private WeightFunction WeightFunction
        {
            get { return weightFunction; }
        }

        public string WeightMethod
        {
            get { return weightMethod; }
        }

        public InfinityWeightResolution WeightInfinityResolution
        {
            get { return weightInfinityResolution; }
        }

        public double WeightInfinityReplacementFiniteMaxFactor
        {
            get { return weightInfinityReplacementFiniteMaxFactor; }
        }

        public System.Collections.Generic.IEnumerable<double> GetWeights(CurveFitData dataTransformed)
        {
            return GetWeightVector(dataTransformed)
                .Select(x => x);
        }

        public Extreme.Mathematics.LinearAlgebra.DenseVector<double> GetWeightVector(CurveFitData dataTransformed)
        {
            // The none case passes the data's existing vector through, skipping evaluation and
            // infinity handling.
            return WeightFunction.IsNone
                ? dataTransformed.WeightVector
                : _GetWeightsEvaluated(dataTransformed);
        }

        public string GetWeightName()
        {
            return WeightFunction.GetName();
        }

        public bool IsNone => WeightFunction.IsNone;

        private Extreme.Mathematics.LinearAlgebra.DenseVector<double> _GetWeightsEvaluated(
            CurveFitData dataTransformed)
        {
            return Extreme.Mathematics.Vector.Create(_GetWeights(dataTransformed).ToArray());
        }

        private System.Collections.Generic.IEnumerable<double> _GetWeights(
            CurveFitData dataTransformed)
        {
            // This is lazy, so Calculate runs only on enumeration; with resolution None, infinite
            // weights are returned as they are.
            var r = dataTransformed.Select(WeightFunction.Calculate);
            switch (WeightInfinityResolution)
            {
                case InfinityWeightResolution.None:
                    return r;
                default:
                    // Every resolution other than None comes here, and an unhandled one throws
                    // NotImplementedException only if some weight is actually infinite.
                    return _MaxFiniteMultipliedByFactor(r);
            }
        }

        private System.Collections.Generic.IEnumerable<double> _MaxFiniteMultipliedByFactor(
            System.Collections.Generic.IEnumerable<double> weights)
        {
            // Materialized once because the weights are scanned three times: for infinity, for the
            // maximum and for replacement.
            var array = weights.ToArray();
            if (!array.Any(double.IsInfinity))
            {
                return array;
            }

            // Weights [2, +∞, 5] with factor 3 give 5×3 = 15, so the result is [2, 15, 5]. If
            // every weight is infinite, Max on the empty set throws InvalidOperationException.
            var substitutionForInfinity = array.Where(x => !double.IsInfinity(x)).Max();
            switch (WeightInfinityResolution)
            {
                case InfinityWeightResolution.MaxFiniteMultipliedByFactor:
                    substitutionForInfinity *= WeightInfinityReplacementFiniteMaxFactor;
                    break;
                default:
                    throw new System.NotImplementedException();
            }

            // Both +∞ and −∞ receive the same substitute.
            array = array.Select(x => double.IsInfinity(x) ? substitutionForInfinity : x).ToArray();

            return array;
        }
    }
}
