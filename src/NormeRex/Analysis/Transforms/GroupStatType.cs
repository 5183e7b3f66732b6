namespace NormeRex.Analysis.Transforms
{
    /// <summary>
    /// Numeric values are fixed because XYZGroupStatType copies them; renumbering changes both
    /// enums.
    /// </summary>
    public enum GroupStatType
    {
        /// <summary>
        /// Statistic type that calculates the average of a sequence of numbers.
        /// </summary>
        Average = 0,
        Median = 1,
        PercentageCV = 2,
        StandardDeviation = 3,
        Variance = 4,
        StandardErrorOfMean = 5,
        Count = 6,
        Mode = 7,
    }
}
