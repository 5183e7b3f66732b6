namespace NormeRex.CurveFits.Data
{
    /// <summary>
    /// The numeric values are explicit, so the order of members can change but the numbers must
    /// not.
    /// </summary>
    public enum GoodnessMeasureType
    {
        /// <summary>RSquared coefficient of determination.</summary>
        RSquared = 0,

        /// <summary>Adjusted coefficient of determination.</summary>
        AdjustedRSquared = 1,

        /// <summary>F Statistic.</summary>
        FStatistic = 2,

        /// <summary>P-Value.</summary>
        PValue = 3,

        /// <summary>Standard error.</summary>
        StandardError = 4,

        /// <summary>Root mean square</summary>
        RMS = 5,

        /// <summary>Akaike Information Criterion</summary>
        AIC = 6,

        /// <summary>Akaike Information Criterion corrected</summary>
        AICc = 7,

        /// <summary>Schwarz's Bayasian Criterion</summary>
        BIC = 8,

        /// <summary>Durbin Watson Statistics</summary>
        DWS = 9,

        /// <summary>Degrees of freedom, an input to the GoodnessMeasureType calculation</summary>
        DegreesOfFreedom = 10,

        /// <summary>Sum of squared errors. The raw material from which most of the statistics are calculated.
        /// Usually the value of the lambda chi^2 minimizer function</summary>
        SumOfSquaredErrors = 11
    }
}
