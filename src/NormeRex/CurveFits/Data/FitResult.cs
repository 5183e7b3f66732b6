namespace NormeRex.CurveFits.Data
{
    /// <summary>
    /// Pair of objects to give result of calculate fit.
    /// </summary>
    /// <remarks>
    /// If the calculation fails then Success is false and the
    /// ErrorMessage gives the reason.
    /// </remarks>
    public class FitResult
    {
        /// <summary>
        /// Construct a new fit result object.
        /// Consider this as a private constructor
        /// </summary>
        /// <param name="success">calculation success</param>
        /// <param name="errorMessage">error message</param>
        /// <param name="curveFitBase">calculated fit, if successful</param>
        public FitResult(bool success, string errorMessage,
            CurveFitBase curveFitBase)
        {
            // No check ties success to the other values: a success can carry a null fit and a
            // failure can carry a fit.
            Success = success;
            ErrorMessage = errorMessage;
            Fit = curveFitBase;
        }

        /// <summary>
        /// Indicate whether the fit worked successsfully
        /// </summary>
        public bool Success { get; }

        /// <summary>
        /// Error message on failure
        /// </summary>
        public string ErrorMessage { get; }

        /// <summary>
        /// The resultant fit object, if any.
        /// </summary>
        public CurveFitBase Fit { get; }

        /// <summary>
        /// Create a success fit object with a null error message.
        /// </summary>
        /// <param name="curveFitBase">calculated fit</param>
        /// <returns>newly constructed result</returns>
        public static FitResult CreateSuccess(CurveFitBase curveFitBase)
        {
            // Error message is null on success, so callers should test Success rather than rely on
            // the message being set.
            return new FitResult(true, null, curveFitBase);
        }

        /// <summary>
        /// Create a failing result with the given fit object and an error message.
        /// </summary>
        /// <param name="curveFitBase">fit object that failed, may be null</param>
        /// <param name="errorMessage">Reason for the failure</param>
        /// <returns>newly constructed result</returns>
        public static FitResult CreateFail(CurveFitBase curveFitBase, 
            string errorMessage)
        {
            // The fit is kept even on failure so callers can inspect what was attempted.
            return new FitResult(false, errorMessage, curveFitBase);
        }
    }
}
