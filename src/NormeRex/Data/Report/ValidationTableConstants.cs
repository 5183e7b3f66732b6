namespace NormeRex.Data.Report
{
    /// <summary>
    /// Report content specific constants
    /// </summary>
    public static class ValidationTableConstants
    {
        /// <summary>
        /// The name of the column header for a column in the validations table that contains the results of the validation.
        /// </summary>
        public const string ResultsColumnName = "Results";

        /// <summary>
        /// The name of the column header for the column in the validations table that contains an expression of the validation.
        /// </summary>
        public const string ExpressionColumnName = "Expression";

        /// <summary>
        /// The name of the column header for the column in the validations table that contains a description of the validation.
        /// </summary>
        public const string DescriptionColumnName = "Description";

        /// <summary>
        /// The name of the column header for the column in the validations table that contains a list of sample IDs that failed the validation.
        /// </summary>
        public const string FailedSamplesColumnName = "Failed Samples";
    }
}
