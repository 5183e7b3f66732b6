namespace NormeRex.Data.Helpers
{
    /// <summary>
	/// Constant values used within Matrix codebase
	/// </summary>
    public static class MatrixConstants
    {
        /// <summary>
        /// A matrix index value indicating the nonexistent or undefined output matrix.
        /// </summary>
        public const int ZUndefinedMatrixIndex = -1;

        /// <summary>
        /// A value to represent when a MatrixName or ShortName is not set
        /// </summary>
        public const string NotSpecifiedMatrixName = "Undefined";

        /// <summary>
        /// The name of the (NA) row added to the downdown list Count by Matrix Name
        /// </summary>
        public const string NotSpecifiedMatrixDisplayName = "(NA)";
    }
}
