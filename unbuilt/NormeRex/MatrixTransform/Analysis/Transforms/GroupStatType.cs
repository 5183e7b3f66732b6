/*
 * Six group statistic choices, from average and median to spread measures.
 */
namespace NormeRex.MatrixTransform.Analysis.Transforms
{
    public enum GroupStatType
    {
        Average,
        Median,
        PercentageCV,
        StandardDeviation,
        Variance,
        StandardErrorOfMean
    }
}
