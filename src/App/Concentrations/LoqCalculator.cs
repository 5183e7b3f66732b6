/*
 * Decides the lower and upper limits of quantitation for a standard curve from its sample groups.
 * CalculateLoq first checks whether any group has more than one replicate, and if none does it
 * returns a singlet result with no limits. Otherwise GetQualifiedGroups tests each group. It
 * back-calculates a concentration, either from the averaged response through the curve or from the
 * mean of the replicates' calculated values, as Settings.CalculateFrom selects. It then scores
 * accuracy against the group's expected Parameter and measures %CV, keeping groups within both
 * limits. The lowest and highest Parameter among the kept groups become the two limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex;
using NormeRex.Analysis.Transforms.StandardCurveFitTransform;
using NormeRex.CurveFits;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Fitting;
using NormeRex.PlugIns.SampleData;

namespace App.Concentrations
{
    internal class LoqCalculator
    {
        private readonly ITransformCurveFit transformCurveFit;
        private readonly StandardCurveFitSettings settings;

        public LoqCalculator(ITransformCurveFit curveFit, StandardCurveFitSettings curveFitSettings)
        {
            transformCurveFit = curveFit;
            settings = curveFitSettings;
        }

        private ITransformCurveFit TransformCurveFit
        {
            get { return transformCurveFit; }
        }

        private StandardCurveFitSettings Settings
        {
            get { return settings; }
        }

        public StandardCurveFitLOQ CalculateLoq(
            IReadOnlyList<NormeRex.PlugIns.SampleData.SampleGroupInfo>
                groups)
        {
            // All is also true for an empty list, so no groups gives a singlet too; one group with
            // three replicates is enough to go on.
            if (groups.All(group => group.Data.Count <= 1))
            {
                return StandardCurveFitLOQ.Singlet();
            }
            // ToArray runs the lazy filter once, so the two sorts below do not repeat the curve
            // and statistics calls.
            var qualifiedGroups = GetQualifiedGroups(groups).ToArray();
            // Example: qualified Parameters 5, 50 and 500 give LLOQ 5 and ULOQ 500; if no group
            // qualifies, both fall back to 0.
            var lloq = qualifiedGroups.OrderBy(group => group.Parameter).FirstOrDefault()?.Parameter ?? 0;
            var uloq = qualifiedGroups.OrderByDescending(group => group.Parameter).FirstOrDefault()?.Parameter ?? 0;
            return StandardCurveFitLOQ.Multiplet(lloq, uloq);
        }

        private IEnumerable<NormeRex.PlugIns.SampleData.SampleGroupInfo>
            GetQualifiedGroups(
                IReadOnlyList<NormeRex.PlugIns.SampleData.SampleGroupInfo>
                    groups)
        {
            using (var enumerator = groups.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var group = enumerator.Current;
                    var calculated = Settings.CalculateFrom == CurveFitCalculateFrom.Average
                        ? CalculateFromAverageValue(group)
                        : AverageCalcValue(group);
                    var expected = group.Parameter;
                    var accuracy = StatisticHelpers.SampleAccuracy(expected, calculated);
                    var pcv =
                        CalculatePcv(group, calculated);
                    // Both bounds are exclusive: with LimitAccuracy 20, accuracy must lie strictly
                    // between 80 and 120, and a NaN accuracy or %CV fails every comparison, so
                    // that group is dropped.
                    if (accuracy < 100 + Settings.LimitAccuracy && accuracy > 100 - Settings.LimitAccuracy &&
                        pcv < Settings.LimitPrecisionPcv)
                    {
                        yield return group;
                    }
                }
            }
        }

        private double CalculateFromAverageValue(SampleGroupInfo group)
        {
            if (!group.EmptyOrFlagged)
            {
                return CalculateX(group.Average);
            }
            return double.NaN;
        }

        private double AverageCalcValue(SampleGroupInfo group)
        {
            if (!group.EmptyOrFlagged)
            {
                return (from replicate in @group.Data
                        where !replicate.IsFlagged
                        select replicate.CalcValue).Average();
            }
            return double.NaN;
        }

        private double CalculatePcv(
            SampleGroupInfo group, double calculated)
        {
            var pcvSource = Settings.LimitPrecisionPcvSource;
            var fromValue = Settings.CalculateFrom == CurveFitCalculateFrom.Average;
            // Input uses the unflagged raw replicate values; otherwise Average mode uses only the
            // back-calculated value, and the other mode uses the unflagged replicates' calculated
            // values.
            var values = pcvSource == LimitPrecisionPcvSource.Input
                ? (from replicate in @group.Data
                    where !replicate.IsFlagged
                    select replicate.Value).ToArray()
                : (fromValue
                    ? calculated.AsArray()
                    : (from replicate in @group.Data
                        where !replicate.IsFlagged
                        select replicate.CalcValue).ToArray());
            var count = values.Count();
            var valueCount = count;
            // With fewer than two values the %CV is reported as 0, which passes any positive
            // precision limit.
            if (valueCount > 1)
            {
                return StatisticHelpers.SamplePercentageCV(values);
            }
            return 0;
        }

        private double CalculateX(double response)
        {
            var prediction = TransformCurveFit.CalculateX(response);
            // A failed back-calculation yields NaN, which becomes the group's calculated value.
            if (!prediction.Success)
            {
                return double.NaN;
            }
            return prediction.Result;
        }
    }
}
