/*
 * Immutable outcome of a fit attempt, holding a success flag, an error message and the fit object.
 * CreateSuccess leaves the message null, and CreateFail keeps whatever fit it is given, which may
 * be non-null.
 */
using System;

namespace CurveFits
{
    public class FitResult
    {
        private readonly bool _success;
        private readonly String _errorMessage;
        private readonly CurveFitBase _curveFitBase;

        public bool Success { get { return _success; } }

        public string ErrorMessage { get { return _errorMessage; } }

        /// <summary>
        /// May be non-null even if _success is false
        /// </summary>
        public CurveFitBase Fit { get { return _curveFitBase; } }

        public FitResult(bool success, string errorMessage, CurveFitBase curveFitBase)
        {
            _success = success;
            _errorMessage = errorMessage;
            _curveFitBase = curveFitBase;
        }

        public static FitResult CreateSuccess(CurveFitBase curveFitBase)
        {
            return new FitResult(true, null, curveFitBase);
        }

        /// <summary>
        /// Argument order differs from the constructor: the fit comes first and the message second.
        /// </summary>
        public static FitResult CreateFail(CurveFitBase curveFitBase, String errorMessage)
        {
            return new FitResult(false, errorMessage, curveFitBase);
        }
    }
}
