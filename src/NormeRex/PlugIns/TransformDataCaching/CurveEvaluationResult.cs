using NormeRex.Data.Xml;
using NormeRex.PlugIns.TransformDataCaching;

namespace NormeRex.PlugIns.TransformDataCaching
{
    /// <summary>
    /// Evaluation result for an evaluation that uses a CK curve.
    /// </summary>
    public class CurveEvaluationResult
    {
        private readonly IEvaluation _curveEvaluation;
        private readonly double _inputValue;
        private readonly double _calculatedValue;
        private readonly string _errorMessage;

        /// <summary>
        /// Private so results are built only through Successful or Failed, which keep the message
        /// and the numbers consistent.
        /// </summary>
        private CurveEvaluationResult(IEvaluation curveEvaluation, double inputValue,
            double calculatedValue, string errorMessage)
        {
            _curveEvaluation = curveEvaluation;
            _inputValue = inputValue;
            _calculatedValue = calculatedValue;
            _errorMessage = errorMessage;
        }

        /// <summary>
        /// Determines whether the evaluation was successful.
        /// </summary>
        public bool IsSuccessful
        {
            // Null or empty message means success; only Failed supplies a message.
            get { return string.IsNullOrEmpty(ErrorMessage); }
        }

        /// <summary>
        /// Gets the calculation which resulted in the evaluation.
        /// </summary>
        public IEvaluation CurveEvaluation
        {
            get { return _curveEvaluation; }
        }

        /// <summary>
        /// Gets the input value used in calculation.
        /// </summary>
        public double InputValue
        {
            get { return _inputValue; }
        }

        /// <summary>
        /// Gets the value calculated based on the input value.
        /// </summary>
        public double CalculatedValue
        {
            get { return _calculatedValue; }
        }

        /// <summary>
        /// Gets the error message if <see cref="IsSuccessful"/> is false.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
        }

        /// <summary>
        /// Creates a new successful evaluation result.
        /// </summary>
        /// <param name="curveEvaluation">The curve evaluation.</param>
        /// <param name="inputValue">The input value.</param>
        /// <param name="calculatedValue">The calculated value.</param>
        public static CurveEvaluationResult Successful(IEvaluation curveEvaluation, double inputValue, double calculatedValue)
        {
            return new CurveEvaluationResult(curveEvaluation, inputValue, calculatedValue, null);
        }

        /// <summary>
        /// Creates a new successful evaluation result whose input value is not required to be known.
        /// </summary>
        /// <param name="curveEvaluation">The curve evaluation.</param>
        /// <param name="calculatedValue">The calculated value.</param>
        public static CurveEvaluationResult Successful(IEvaluation curveEvaluation, double calculatedValue)
        {
            // Input is NaN here, so consumers must not treat InputValue as meaningful when it was
            // not known.
            return new CurveEvaluationResult(curveEvaluation, double.NaN, calculatedValue, null);
        }

        /// <summary>
        /// Creates a new evaluation result which resulted to an error due
        /// to the provided <paramref name="errorMessage"/>.
        /// </summary>
        /// <param name="curveEvaluation">The curve evaluation.</param>
        /// <param name="errorMessage">The error message.</param>
        public static CurveEvaluationResult Failed(IEvaluation curveEvaluation, string errorMessage)
        {
            // Failed results carry NaN for both input and calculated value; arithmetic on them
            // yields NaN rather than an exception.
            return new CurveEvaluationResult(curveEvaluation, double.NaN, double.NaN, errorMessage);
        }
    }
}
