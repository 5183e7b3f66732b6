namespace NormeRex.CurveFits.Data
{
    /// <summary>
    /// Variable object that hold the information that is returned when calling Predict
    /// on a fit method.  If there is an error then ErrorMessage is non-null and Success
    /// will be false.  Check for success first before looking at Result - if the fit
    /// has broken down then the result could be NaN.
    /// </summary>
    public class PredictResult
    {
        /// <summary>
        /// Construct a new result.  This should be considered a private constructor.
        /// </summary>
        /// <param name="result">calculated value</param>
        /// <param name="success">whether the calculation worked</param>
        /// <param name="errorMessage">error message on failure</param>
        public PredictResult(double result, bool success, string errorMessage)
        {
            // No check ties these values together; the factory methods below keep Success, Result
            // and ErrorMessage consistent.
            Result = result;
            Success = success;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// The result value of calculation being Predict.
        /// </summary>
        public double Result { get; }

        /// <summary>
        /// Is the result value valid - hopefully yes!
        /// </summary>
        public bool Success { get; }

        /// <summary>
        /// If the result was not valid then there will be an error message here.
        /// </summary>
        public string ErrorMessage { get; }

        /// <summary>
        /// Create a success object with the no-error message text.
        /// </summary>
        /// <param name="result">calculated value</param>
        /// <returns>newly constructed result object</returns>
        public static PredictResult CreateSuccess(double result)
        {
            // Success uses CurveFitSupport.StringStatics.TextSlot as its message, so callers
            // should test Success rather than the message.
            return new PredictResult(result, true, CurveFitSupport.StringStatics.TextSlot);
        }

        /// <summary>
        /// Create a failed result object.
        /// </summary>
        /// <param name="errorMessage">error message</param>
        /// <returns>newly constructed result object</returns>
        public static PredictResult CreateFail(string errorMessage)
        {
            // A failure always carries NaN, so a Result read without checking Success propagates
            // NaN through later arithmetic.
            return new PredictResult(double.NaN, false, errorMessage);
        }
    }
}
