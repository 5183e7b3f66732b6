/*
 * Pairs a kind of goodness-of-fit measure with its numeric value, and maps each kind to a short
 * text label.
 */
namespace NormeRex.CurveFits.Data
{
    public class GoodnessMeasure
    {
        public GoodnessMeasure(GoodnessMeasureType type, double value)
        {
            Type = type;
            Value = value;
        }

        /// <summary>
        /// Both properties are get-only and set once in the constructor, so an instance never
        /// changes after it is built.
        /// </summary>
        public GoodnessMeasureType Type { get; }
        public double Value { get; }

        /// <summary>
        /// Recomputed on each read from Type, so the label cannot drift from the stored kind.
        /// </summary>
        public string ShortName => TypeToString(Type);

        /// <summary>
        /// Static, so a label can be got from a kind alone, without building a measure.
        /// </summary>
        public static string TypeToString(GoodnessMeasureType type)
        {
            switch (type)
            {
                case GoodnessMeasureType.RSquared:
                    return "R²";
                case GoodnessMeasureType.AdjustedRSquared:
                    return "aR²";
                case GoodnessMeasureType.FStatistic:
                    return "F";
                case GoodnessMeasureType.PValue:
                    return "P";
                case GoodnessMeasureType.StandardError:
                    return "SE";
                case GoodnessMeasureType.RMS:
                    return "RMS";
                case GoodnessMeasureType.AIC:
                    return "AIC";
                case GoodnessMeasureType.AICc:
                    return "AICc";
                case GoodnessMeasureType.BIC:
                    return "BIC";
                case GoodnessMeasureType.DWS:
                    return "DWS";
                case GoodnessMeasureType.DegreesOfFreedom:
                    return "DoF";
                case GoodnessMeasureType.SumOfSquaredErrors:
                    return "SSE";
                // An enum value with no case here, such as an integer cast to the enum, throws; a
                // new GoodnessMeasureType member needs its own case or ShortName will throw for
                // it.
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
