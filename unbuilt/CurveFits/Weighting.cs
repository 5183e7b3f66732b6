/*
 * Builds a vector of fitting weights, one per data point. The method name is resolved to a
 * function of a point's X and Y, which is then applied to each point in the order the data
 * enumerates them.
 */
using CurveFits.Utility;
using Extreme.Mathematics;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CurveFits
{
    /// <summary>
    /// Class for building a suitable vector of weights based on the fit data.  Also, converting internal
    /// weighting methods into suitable vector based on chosen weight method.
    /// </summary>
    internal class Weighting
    {
        public static DenseVector CreateWeightVector(CurveFitData data, String weightMethod)
        {
            // Resolving the function before reading any point means an unsupported name throws
            // before the data is touched.
            var weightFunc = GetWeightFunc(weightMethod);
            var weightsForPoints = GetWeightForPoints(data, weightFunc);
            
            // Element i of the vector is the weight of the i-th enumerated point, so it lines up
            // with the point order.
            return Vector.Create(weightsForPoints.ToArray());
        }
        
        private static IEnumerable<double> GetWeightForPoints(CurveFitData data, Func<double, double, double> weightFunc )
        {
            return data.Select(point => weightFunc(point.X, point.Y));
        }

        private static Func<double, double, double> GetWeightFunc(string weight)
        {
            // Names match exactly and case-sensitively. A null name matches no case and reaches
            // the throw below. For example, "x2" turns a point with X of 3 into a weight of 9.
            switch (weight)
            {
                case "":
                    return WeightFunctions.None;
                case "1/x":
                    return WeightFunctions.OneOverX;
                case "1/y":
                    return WeightFunctions.OneOverY;
                case "1/x2":
                    return WeightFunctions.OneOverXSquared;
                case "1/y2":
                    return WeightFunctions.OneOverYSquared;
                case "x2":
                    return (double x, double y) => x * x;
                case "y2":
                    return (double x, double y) => y * y;
            }
            
            throw new ArgumentOutOfRangeException("weight", weight, "Unsupported weighting method.");
        }
    }
}
