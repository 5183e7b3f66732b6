namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Stores the result of an expression calculation.
    /// </summary>
    public class CalculationResult
    {
        /// <summary>
        /// Success is true only for results built by Success; NaN and Error both store false with a
        /// NaN result, so callers must check ErrorMessage to tell a plain NaN from a failure.
        /// </summary>
        private readonly bool _isSuccess;
        private readonly double _result;
        private readonly string _errorMessage;

        /// <summary>
        /// Private so that the three factory methods are the only way to pair the success flag,
        /// value and message.
        /// </summary>
        private CalculationResult(bool isSuccess, double result, string errorMessage)
        {
            _isSuccess = isSuccess;
            _result = result;
            _errorMessage = errorMessage;
        }

        /// <summary>
        /// Creates a calculation result with a success evaluation.
        /// </summary>
        /// <param name="result">The result of the evaluation.</param>
        /// <returns>The calculation result.</returns>
        public static CalculationResult Success(double result) => new CalculationResult(true, result, null);

        /// <summary>
        /// Creates a calculation result which it results to not a number (NaN).
        /// </summary>
        /// <returns>The calculation result.</returns>
        public static CalculationResult NaN() => new CalculationResult(false, double.NaN, null);

        /// <summary>
        /// Creates a calculation result with an error.
        /// </summary>
        /// <param name="errorMessage">The error message of the calculation.</param>
        /// <returns>The calculation result.</returns>
        public static CalculationResult Error(string errorMessage) => new CalculationResult(false, double.NaN, errorMessage);

        /// <summary>
        /// Gets a value indicating whether the calculation was a success.
        /// </summary>
        public bool IsSuccess => _isSuccess;
        /// <summary>
        /// Gets the result of the calculation.
        /// </summary>
        public double Result => _result;
        /// <summary>
        /// Gets the error message of the calculation.
        /// </summary>
        public string ErrorMessage => _errorMessage;
    }
}
