namespace NormeRex.Data.Helpers
{
    /// <summary>
    /// Determines whether the position must be flagged or not and if such flag exists
    /// </summary>
    public enum PositionDataState
    {
        /// <summary>
        /// The position should not be flagged.
        /// It has valid input and it shows correct result as specified by the formula.
        /// </summary>
        NotFlagged,

        /// <summary>
        /// The position doesn't have any data.
        /// It has no input or does not meet the rule as specified by the base transform and the position will not show a result
        /// </summary>
        NotMeasured,

        /// <summary>
        /// The position has data, but rules specified by the formula are not met and does not show a correct result.
        /// </summary>
        Flagged
    }
}
