namespace CurveFits.Data
{
    /// <summary>
    /// List of the goodness measures supported in the system.  This is a storage and transfer-object (serialised across
    /// a web boundary) class.
    /// </summary>
    public enum GoodnessMeasureType
    {
        /// <summary>
        /// Values serialised across a web boundary may depend on the member order, so keep it as it
        /// is.
        /// </summary>
        RSquared,
        AdjustedRSquared,
        FStatistic,
        PValue,
        StandardError,
        RMS
    }
}
