/*
 * Reduces a group of XYZ points to one number by applying a statistic, fixed when the instance is
 * built, to the Z values of the points that are used and not flagged. CalcData and
 * ValidateTransformSettings override hooks of XYZReductionBase, and CalcFunctionForType picks the
 * statistic for each calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.PlugIns;
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Transforms.XYZInputTransforms
{
    public sealed class XYZReductionGroupStat<T> : XYZReductionBase<T> where T : ScanBase
    {
        /// <summary>
        /// Fixed for the instance's lifetime; it selects which delegate CalcFunctionForType
        /// returns.
        /// </summary>
        private readonly XYZGroupStatType _type;

        public XYZReductionGroupStat(XYZGroupStatType groupStatType, Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
            _type = groupStatType;
        }

        private XYZGroupStatType Type => _type;

        protected override double CalcData(IReadOnlyList<XYZDataPoint> allDataPoints)
        {
            // Only points with IsUsed true and IsFlagged false take part, and X and Y are ignored,
            // so Z values 2, 4 and 9 under Average give 5.
            var validDataPoints = allDataPoints.Where(x => x.IsUsed && !x.IsFlagged).ToList();
            var data = validDataPoints.Where(x => x.IsUsed && !x.IsFlagged).Select(x => x.Z);
             return CalcFunctionForType()(data);
        }

        protected override bool ValidateTransformSettings(out string errorMessage)
        {
            return ValidateSettingsOfType<T>(out errorMessage);
        }

        /// <summary>
        /// Maps the type to a function over the Z sequence; Count gives 0 for a group with no valid
        /// points, and an enum value without a case throws when data is calculated, not at
        /// construction.
        /// </summary>
        private Func<IEnumerable<double>, double> CalcFunctionForType()
        {
            switch (Type)
            {
                case XYZGroupStatType.Average:
                    return data => data.Average();
                case XYZGroupStatType.Median:
                    return data => data.Median();
                case XYZGroupStatType.PercentageCV:
                    return data => data.SamplePercentageCV();
                case XYZGroupStatType.StandardDeviation:
                    return data => data.SampleStandardDeviation();
                case XYZGroupStatType.Count:
                    return data => data.Count();
                default:
                    throw new NotImplementedException($"Calc function for {Type} transform not implemented.");
            }
        }
    }
}
