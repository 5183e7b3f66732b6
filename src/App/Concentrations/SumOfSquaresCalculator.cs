/*
 * Measures how well a fitted standard curve and its replicates agree, as two sums of squares.
 * Within each group, every unflagged replicate adds its squared distance from the group average to
 * the replicate sum. Each group that is not empty or fully flagged adds the squared distance
 * between its average and the curve's predicted response at the group's Parameter to the curve
 * sum. Both totals are returned together in a SumOfSquares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Data;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.SampleData;
using NormeRex.PlugIns;
using NormeRex.Analysis.Transforms;

namespace App.Concentrations
{
    internal class SumOfSquaresCalculator
    {
        private readonly ITransformCurveFit transformCurveFit;

        public SumOfSquaresCalculator(ITransformCurveFit curveFit)
        {
            transformCurveFit = curveFit;
        }

        private ITransformCurveFit TransformCurveFit
        {
            get { return transformCurveFit; }
        }

        public SumOfSquares
            CalculateSumOfSquares(IReadOnlyList<NormeRex.PlugIns.SampleData.SampleGroupInfo>
                groups)
        {
            var sumSquaresReps = 0.0;
            var sumSquaresCurve = 0.0;
            using (var enumerator = groups.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var group = enumerator.Current;
                    using (var enumerator2 = group.Data.GetEnumerator())
                    {
                        while (enumerator2.MoveNext())
                        {
                            var replicate = enumerator2.Current;
                            if (!replicate.IsFlagged)
                            {
                                // Example: a group with Average 10 and unflagged replicates 9 and
                                // 11 adds 1 + 1 = 2.
                                sumSquaresReps +=
                                    global::System.Math.Pow(replicate.Value -
                                                            group.Average, 2.0);
                            }
                        }
                    }

                    // An empty or fully flagged group gets NaN here and is left out of the curve
                    // sum.
                    var predicted = group.EmptyOrFlagged
                        ? double.NaN
                        : CalculateY(group.Parameter);
                    if (!group.EmptyOrFlagged)
                    {
                        // If the curve cannot predict a response, CalculateY gives NaN, and since
                        // NaN plus any number is NaN, the whole curve sum becomes NaN.
                        sumSquaresCurve +=
                            global::System.Math.Pow(
                                group.Average - predicted, 2.0);
                    }
                }
            }

            return new SumOfSquares(sumSquaresReps, sumSquaresCurve);
        }

        private double CalculateY(double parameter)
        {
            var prediction = TransformCurveFit.CalculateY(parameter);
            if (!prediction.Success)
            {
                return double.NaN;
            }
            return prediction.Result;
        }
    }
}
