namespace NormeRex.Analysis.Expressions
{
	/// <summary>
	/// Represents a successful or unsuccessful expression evaluation result.
	/// </summary>
	public class EvaluatorResult
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="EvaluatorResult"/> class.
		/// </summary>
		/// <param name="isValid">true, if the expression evaluation succeeded.</param>
		/// <param name="result">The result value, if the expression evaluation succeeded.</param>
		/// <param name="errorMessage">The error message, if the expression evaluation failed.</param>
		private EvaluatorResult(bool isValid, double result, string errorMessage)
		{
			// Instances come only from CreateSuccess and CreateFailed, so the flag always matches
			// whether a message is present.
			this.isValid = isValid;
			this.result = result;
			this.errorMessage = errorMessage;
		}
		
		/// <summary>
		/// Outputs whether the expression was successfully evaluated.
		/// </summary>
		public bool IsValid
		{
			get { return isValid; }
		}

		/// <summary>
		/// Gets the result value of the expression evaluation.
		/// </summary>
		/// <value>The result value of the expression evaluation.</value>
		public double Result
		{
			// Meaningful only when IsValid is true; failed results hold NaN.
			get { return result; }
		}

		/// <summary>
		/// Gets the error message of the expression evaluation.
		/// </summary>
		/// <value>The error message of the expression evaluation.</value>
		public string ErrorMessage
		{
			// Null for successful results.
			get { return errorMessage; }
		}
		
		/// <summary>
		/// Creates a successful evaluator results.
		/// </summary>
		/// <param name="result">The evaluated value.</param>
		/// <returns>A new successful evaluation.</returns>
		public static EvaluatorResult CreateSuccess(double result)
		{
			return new EvaluatorResult(true, result, null);
		}

		/// <summary>
		/// Creates a failed evaluator results.
		/// </summary>
		/// <param name="errorMessage">The error message.</param>
		/// <returns>A new failed evaluation.</returns>
		public static EvaluatorResult CreateFailed(string errorMessage)
		{
			// NaN as the value makes accidental use of a failed result propagate rather than look
			// like a number.
			return new EvaluatorResult(false, double.NaN, errorMessage);
		}

		#region Instance fields
		private readonly bool isValid;
		private readonly double result;

		private readonly string errorMessage;
		#endregion // Instance fields
	}
}
