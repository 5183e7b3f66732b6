namespace NormeRex.Analysis.Expressions
{
	using System;
	using System.Xml.Linq;

	using NormeRex.Data;

	/// <summary>
	/// Represents a set of extensions on the <see cref="Evaluator"/> object.
	/// </summary>
	public static class EvaluatorExtensions
	{
		#region ENUSInvariant evaluation

		/// <summary>
		/// Evaluates the given expression in the <see cref="Evaluator"/> context and returns a for-display value of the current culture.
		/// </summary>
		/// <param name="evaluator">The evaluator.</param>
		/// <param name="expression"></param>
		/// <param name="result"></param>
		public static string TryEvaluateInCurrentCulture(this Evaluator evaluator, string expression, out double result)
		{
			// Returns the error text from Evaluate. Null or empty means success, and result then
			// holds the value.
			return evaluator.Evaluate(ExpressionHelper.TranslateFromInvariantToCurrent(expression), out result);
		}
		#endregion


		#region Current culture evaluation

		/// <summary>
		/// Evaluates the given expression in the <see cref="Evaluator"/> context and returns a for-display value of the current culture.
		/// </summary>
		/// <param name="evaluator">The evaluator.</param>
		public static EvaluatorResult EvaluateInCurrentCulture(this Evaluator evaluator, string expression)
		{
			double result;
			// The expression is assumed to be written in invariant format and is translated to the
			// current culture before evaluation.
			string errorMessage = evaluator.Evaluate(ExpressionHelper.TranslateFromInvariantToCurrent(expression), out result);

			// Any non-empty message counts as failure, even if a result was produced.
			if (!String.IsNullOrEmpty(errorMessage))
			{
				return EvaluatorResult.CreateFailed(errorMessage);
			}

			return EvaluatorResult.CreateSuccess(result);
		}
		#endregion

		#region As methods

		/// <summary>
		/// Evaluates the expression.
		/// </summary>
		/// <param name="evaluator">The evaluator.</param>
		/// <param name="expression">The expression.</param>
		/// <returns>The evaluated value.</returns>
		/// <exception cref="ArgumentException">The evaluation failed.</exception>
		public static double EvaluateAsDouble(this Evaluator evaluator, string expression)
		{
			double result;
			// Unlike the culture methods, the expression is passed as is, so it must already be in
			// the current number format.
			string resultString = evaluator.Evaluate(expression, out result);
			
			if (String.IsNullOrEmpty(resultString))
				return result;
			
			// The evaluator's error text becomes the exception message.
			throw new ArgumentException(resultString);
		}

		/// <summary>
		/// Evaluates the expression.
		/// </summary>
		/// <param name="evaluator">The evaluator.</param>
		/// <param name="expression">The expression.</param>
		/// <returns>The evaluated value or the error message.</returns>
		public static string EvaluateAsString(this Evaluator evaluator, string expression)
		{
			string evalResult;
			// The success flag is ignored, so callers get either the value text or the error
			// message and cannot tell which.
			evaluator.TryEvaluate(expression, out evalResult);

			return evalResult;
		}
		#endregion

		#region Validation methods

		/// <summary>
		/// Validates the specified expression.
		/// </summary>
		/// <param name="evaluator">The evaluator.</param>
		/// <param name="expression">The expression.</param>
		/// <param name="errorMessage">Returns the exception message from the evaluation, if the evaluation failed.</param>
		/// <returns>Whether the evaluation has been successful.</returns>
		public static bool Validate(this Evaluator evaluator, string expression, out string errorMessage)
		{
			// Evaluate expression
			bool success = evaluator.TryEvaluate(expression, out errorMessage);

			// Only returns the exception message if the evaluation failed.
			if (success)
				errorMessage = null;

			return success;
		}

		/// <summary>
		/// Checks the specified expression for errors.
		/// </summary>
		/// <param name="evaluator">The evaluator.</param>
		/// <param name="expression"></param>
		/// <returns>Returns the error message, if the evaluation failed, or null.</returns>
		public static string CheckForErrors(this Evaluator evaluator, string expression)
		{
			// Null means the expression evaluated without error.
			string errorMessage;

			// Evaluate expression
			return evaluator.TryEvaluate(expression, out errorMessage) ? null : errorMessage;
		}
		#endregion

		#region Set XmlContext
		/// <summary>
		/// Null or empty strings leave the matching document unchanged; otherwise XDocument.Parse
		/// throws on malformed XML. Returns the evaluator so calls can be chained.
		/// </summary>
		public static Evaluator SetXmlContext(this Evaluator eval, string matrixAnalysisTransformString, string runDetailsString)
		{
			if(!string.IsNullOrEmpty(matrixAnalysisTransformString))
				eval.SetXmlContext(XDocument.Parse(matrixAnalysisTransformString));
			
			if(!string.IsNullOrEmpty(runDetailsString))
				eval.SetXmlRunContext(XDocument.Parse(runDetailsString));
			return eval;
		}

		/// <summary>
		/// Unlike the string overload, null documents are assigned as well, replacing any earlier
		/// ones.
		/// </summary>
		public static Evaluator SetXmlContext(this Evaluator eval, XDocument mtaDocument, XDocument runDetailsDocument)
		{
			eval.SetXmlContext(mtaDocument);
			eval.SetXmlRunContext(runDetailsDocument);
			return eval;
		}

		private static void SetXmlContext(this Evaluator evaluator, XDocument mtaDocument)
		{
			evaluator.DataContext.Xml = mtaDocument;
		}

		private static void SetXmlRunContext(this Evaluator evaluator, XDocument runDetailsDocument)
		{
			// Stored under the name "run", so XPath formulas reach it by passing "run" as the
			// document argument.
			evaluator.DataContext.Xmls["run"] = runDetailsDocument;
		}

		#endregion
	}
}
