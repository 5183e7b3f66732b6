namespace NormeRex.PlugIns.TransformDataCaching
{
    /// <summary>
    /// The result model of a calculated calibrator x or y axis.
    /// </summary>
    public class CalibratorAxisCalculationResult
    {
        private readonly string _errorMessage;
        private readonly string _rawValue;
        private readonly double _evaluatedValue;

        /// <summary>
        /// Initializes the <see cref="CalibratorAxisCalculationResult"/> model.
        /// </summary>
        /// <param name="errorMessage">The error when evaluating <paramref name="rawValue"/>.</param>
        /// <param name="rawValue">The raw value of the calibrator to be evaluated.</param>
        /// <param name="evaluatedValue">The evaluated value.</param>
        public CalibratorAxisCalculationResult(string errorMessage, string rawValue, double evaluatedValue)
        {
            // Any non-empty message marks the axis as failed, even when an evaluated value is also
            // supplied.
            _errorMessage = errorMessage;
            _rawValue = rawValue;
            _evaluatedValue = evaluatedValue;
        }

        /// <summary>
        /// Determines whether the result is successful.
        /// </summary>
        public bool IsSuccess
        {
            // Success depends only on the message; null and empty both count as success, and the
            // evaluated value is not inspected.
            get { return string.IsNullOrEmpty(_errorMessage); }
        }

        /// <summary>
        /// Gets the error message if the calibrator is invalid.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
        }

        /// <summary>
        /// Gets the raw value of the calibrator to be evaluated.
        /// </summary>
        public string RawValue
        {
            get { return _rawValue; }
        }

        /// <summary>
        /// Gets the evaluated value of the calibrator.
        /// </summary>
        public double EvaluatedValue
        {
            get { return _evaluatedValue; }
        }
    }
}
