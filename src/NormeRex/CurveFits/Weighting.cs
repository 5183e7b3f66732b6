/*
 * Turns a weighting method name into a per-point weight vector for a curve fit. CreateWeightVector
 * resolves the name to a function of x and y, applies it to every data point in order, can replace
 * infinite weights, and packs the result into a dense vector. The name constants serve both as the
 * keys of the lookup switch and as the list yielded by WeightMethodNames.
 * DisplayNameForWeightMethod turns the digit 2 into a superscript, and the lookup turns it back.
 */
namespace NormeRex.CurveFits
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    using Extreme.Mathematics ;    
    using Extreme.Mathematics.Curves ;
    using Extreme.Mathematics.LinearAlgebra ;
  

    public class Weighting
    {

        /// <summary>
        /// None keeps infinite weights as computed, while MaxFiniteMultipliedByFactor replaces each
        /// infinite weight with the largest finite weight times a factor.
        /// </summary>
        public enum InfinityWeightResolution { None, MaxFiniteMultipliedByFactor };
       
        /// <summary>
        /// Yields the seven name constants in a fixed order, and each one is a key that
        /// CurveFitWeightFunctionByName accepts.
        /// </summary>
        public static IEnumerable<string> WeightMethodNames() {
            yield return Weighting.WeightNone ; 
            yield return Weighting.WeightOneOverX ; 
            yield return Weighting.WeightOneOverY ; 
            yield return Weighting.WeightOneOverXSquared ; 
            yield return Weighting.WeightOneOverYSquared ; 
            yield return Weighting.WeightXSquared ; 
            yield return Weighting.WeightYSquared ; 

        }        


        public const string WeightNone = "none";
        public const string WeightOneOverX = "1/x";
        public const string WeightOneOverY = "1/y";
        public const string WeightOneOverXSquared = "1/x2";
        public const string WeightOneOverYSquared = "1/y2";

        public const string WeightXSquared = "x2";
        public const string WeightYSquared = "y2";

        public static DenseVector<double> CreateWeightVector(
            NormeRex.CurveFits.Data.CurveFitData data, 
            string weightMethod, 
            InfinityWeightResolution infinityWeightResolution = InfinityWeightResolution.None, 
            double finiteWeightFactor = 1.0)
        {
            // The name is resolved first, so an unknown name throws before any data point is read.
            Func<double, double, double> weightFunction = CurveFitWeightFunctionByName(weightMethod); 

            return Vector.Create(
                CalculateWeightVector(data, weightFunction, infinityWeightResolution, finiteWeightFactor).ToArray()
            ); 
        
        }

        private static IEnumerable<double> CalculateWeightVector(NormeRex.CurveFits.Data.CurveFitData data, 
            Func<double, double, double> weightFunction, 
            InfinityWeightResolution infinityWeightResolution , 
            double finiteWeightFactor )
        {

            // The sequence is lazy and yields one weight per data point in the data's own order,
            // so weights line up with points by index.
            IEnumerable<double> rAsSeq = data.Select(d => weightFunction(d.X, d.Y)) ; 

            // This step is skipped for None, so infinite weights such as 1/x at x = 0 reach the
            // vector unchanged.
            if (infinityWeightResolution != InfinityWeightResolution.None)
            {
                rAsSeq =  ResolveInfinities(rAsSeq, infinityWeightResolution, finiteWeightFactor) ;  
            }

            return rAsSeq ; 
        }

        
        private static IEnumerable<double> ResolveInfinities(IEnumerable<double> rAsSeq, InfinityWeightResolution infinityWeightResolution,
            double finiteWeightFactor)
        {
            // The array makes the weights be computed once, although it is scanned several times.
            // The finite maximum below needs at least one finite weight, because Max on an empty
            // sequence throws.
            var r = rAsSeq.ToArray(); 
            //  abort if no elements are infinity
            if (!r.Any(double.IsInfinity)) return r ; 

            //  get unique maxfinite
            double finiteMax = r.Where(x => !double.IsInfinity(x)).Max() ; 

            //  build new results
            if ( infinityWeightResolution == InfinityWeightResolution.MaxFiniteMultipliedByFactor)
            {
                double maxFinitedMultipliedByFactor =  finiteMax * finiteWeightFactor ;
                 
                // Example: weights 2, +∞, 5 with factor 1.5 give a finiteMax of 5 and become 2,
                // 7.5, 5. Negative infinity is replaced by the same positive value.
                r = r.Select(v => !double.IsInfinity(v) ? v : maxFinitedMultipliedByFactor).ToArray(); 
            }
            else
            {
                throw new NotImplementedException(); 
            }

            return r ; 
        }
        
        internal static Func<double, double, double> CurveFitWeightFunctionByName(string name)
        {
            // Normalizing lets "1/X²" match the key "1/x2". The name must not be null, because
            // Replace is called on it.
            name = name.Replace("²", "2").ToLower() ; 

            switch (name)
            {
                // An empty name is treated the same as "none".
                case "":
                case WeightNone:
                    return WeightFunctions.None;
                case WeightOneOverX:
                    return WeightFunctions.OneOverX;
                case WeightOneOverY:
                    return WeightFunctions.OneOverY;
                case WeightOneOverXSquared:
                    return WeightFunctions.OneOverXSquared;
                case WeightOneOverYSquared:
                    return WeightFunctions.OneOverYSquared;
                case WeightXSquared:
                    // The x2 and y2 weights are defined here as inline lambdas instead of coming
                    // from WeightFunctions.
                    return (x, y) => x * x;
                case WeightYSquared:
                    return (x, y) => y * y ; 
                default: throw new NotImplementedException();
            }
        }
        
        internal static bool SkipWeight(string name)
        {
            // This compares delegates, so it is true only for names that resolve to
            // WeightFunctions.None, that is "none" or an empty string.
            return CurveFitWeightFunctionByName(name) == WeightFunctions.None;
        }

        internal static string DisplayNameForWeightMethod(string weightMethodValueKey)
        {
            if (String.IsNullOrEmpty(weightMethodValueKey)) return "None";
            // This reverses the lookup's normalization, so "1/y2" is shown as "1/y²".
            return weightMethodValueKey.Replace("2", "²"); 
        }

    }

}
