namespace App.Concentrations
{
    /// <summary>
    /// Encapsulates the optional result of a transform.
    /// </summary>
    internal class EvaluationResult
    {
        #region private fields

        private bool _isNumeric;
        private string _result;
        private double _numericResult;

        #endregion

        #region ctor

        /// <summary>
        /// Private so that results are only built through FromText or FromNumber, which keeps
        /// IsNumericResult consistent with the stored value.
        /// </summary>
        private EvaluationResult()
        {
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets a value that is true if <see cref="NumericResult"/> is a valid value.
        /// </summary>
        public bool IsNumericResult
        {
            // False for text results, and NumericResult then stays 0, so callers must check this
            // flag before reading the number.
            get { return _isNumeric; }
            private set { _isNumeric = value; }
        }

        /// <summary>
        /// Gets a non-numerical result. Numerical results are stored in <see cref="NumericResult"/> property.
        /// </summary>
        public string Result
        {
            // Null for numeric results, since FromNumber never sets it.
            get { return _result; }
            private set { _result = value; }
        }

        /// <summary>
        /// Gets a numeric result. See also the <see cref="IsNumericResult"/> property.
        /// </summary>
        public double NumericResult
        {
            get { return _numericResult; }
            private set { _numericResult = value; }
        }

        #endregion

        #region static accessors

        /// <summary>
        /// Creates a new result based on the string parameter.
        /// </summary>
        public static EvaluationResult FromText(string result)
        {
            // IsNumericResult stays false, and the text is stored as given, even when it is null.
            return new EvaluationResult() {Result = result};
        }

        /// <summary>
        /// Creates a new result based on the numeric parameter.
        /// </summary>
        public static EvaluationResult FromNumber(double result)
        {
            // Result stays null here, so a result holds either a number or text, never both.
            return new EvaluationResult() {IsNumericResult = true, NumericResult = result};
        }
        #endregion
    }
}
