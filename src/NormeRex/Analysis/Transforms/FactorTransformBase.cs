/*
 * Multiplies each point by a factor that subclasses supply per z position through GetFactor.
 * Because FlagCascade is true, flagged inputs are flagged by the position loop before
 * CalculatePoint runs.
 */
using NormeRex.Data.Pmc;
using NormeRex.PlugIns.Expressions;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

#nullable enable

namespace NormeRex.Analysis.Transforms
{
    public abstract class FactorTransformBase : ForEachPositionTransformBase
    {
        protected abstract double? GetFactor(int zPositionIndex);

        protected FactorTransformBase(Transform transform, ITransformContext transformContext) : base(transform, transformContext) { }

        protected override bool FlagCascade => true;

        protected override PointBase CalculatePoint(PointBase point, IPosition position, int zPositionIndex)
        {
            var variable = GetVariable(point, position);

            double? factor = GetFactor(zPositionIndex);

            // A null factor means no usable factor exists for this position, so the point is
            // flagged rather than computed.
            if (factor == null)
                return Point1D<double>.Flagged;

            double pointValue = variable.Value * factor.Value;

            CurrentLog.Write($"Input value = {variable.Value}, multiplied by {factor} = {pointValue}", CalculationLogLevel.Detailed);

            return new Point1D<double>(pointValue);
        }
    }
}
