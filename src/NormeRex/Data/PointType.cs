namespace NormeRex.Data
{
    /// <summary>
    /// Defines the way a point is used or calculated.
    /// </summary>
    public enum PointType
    {
        /// <summary>
        /// Data point from the measurement file.
        /// </summary>
        Input = 0,

        /// <summary>
        /// Data point calculated based on the input data and transforms.
        /// </summary>
        Calculated = 1,

        /// <summary>
        /// Represents uninitialized point, not used in calculation, neither contains any data.
        /// </summary>
        Unused = 2,

        // The roles of the points of a transform's chart series (the series are named after them).
        Normal,
        Excluded,
        Primary,
        Secondary,
        Unfit,
        Mean,
        Fitted,
        Data,
        Regression,
        Extrapolation,
        InputAll,
        InputIncluded,
        Output,
        Highlight,
        Positions,
        SampleGroup,
        UsedPoints,
        CalculationApplied,
        Fit,
        OutputReduction,
        OutputInputChartDataForReductionFunction,
        CopyFit,
        Y,
        Copy,
        Line,
        Candidate,
        Rejected,
    }
}
