namespace NormeRex.Analysis.Transforms.XYZInputTransforms
{
    /// <summary>
    /// Members mirror GroupStatType values, so casting between the two enums keeps the same
    /// statistic.
    /// </summary>
    public enum XYZGroupStatType
    {
        /// <summary>
        /// Statistic type that calculates the average of a sequence of numbers.
        /// </summary>
        Average = NormeRex.Analysis.Transforms.GroupStatType.Average,
        Median = NormeRex.Analysis.Transforms.GroupStatType.Median,
        PercentageCV = NormeRex.Analysis.Transforms.GroupStatType.PercentageCV,
        StandardDeviation = NormeRex.Analysis.Transforms.GroupStatType.StandardDeviation,
        /// <summary>
        /// Count has no GroupStatType counterpart and takes value 4, which GroupStatType uses for
        /// Variance.
        /// </summary>
        Count
    }
}
