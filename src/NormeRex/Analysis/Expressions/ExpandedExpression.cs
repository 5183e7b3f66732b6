/*
 * Records the result of expanding one expression. The object holds either the parsed text with
 * optional numerical formatting, or the exception that stopped expansion, together with the
 * original text in both cases.
 */
namespace NormeRex.Analysis.Expressions
{
	using System;
	using NormeRex.Data.Xml;
	using NormeRex.PlugIns.Expressions;

	public class ExpandedExpression : IExpandedExpression
	{
		#region Constructors and Destructor
		/// <summary>
		/// Success form: the exception stays null, so IsValid reports true.
		/// </summary>
		internal ExpandedExpression(string original, string parsed, NumericalFormatting nf = null)
		{
			this.originalExpression = original;
			this.parsedExpression = parsed;
			numericalFormatting = nf;
		}

		/// <summary>
		/// Failure form: the parsed text and formatting stay null, so callers should check IsValid
		/// before reading them.
		/// </summary>
		internal ExpandedExpression(string original, Exception ex)
		{
			this.originalExpression = original;
			evaluatedException = ex;
		}

		#endregion // Constructors and Destructor

		#region Instance properties
		public Exception EvaluatedException
		{
			get { return evaluatedException; }
		}

		/// <summary>
		/// Validity depends only on whether an exception was recorded, not on the parsed text being
		/// present.
		/// </summary>
		public bool IsValid
		{
			get { return EvaluatedException == null; }
		}

		public string OriginalExpression
		{
			get { return originalExpression; }
		}

		public string ParsedExpression
		{
			get { return parsedExpression; }
		}

		public NumericalFormatting NumericalFormatting
		{
			get { return numericalFormatting; }
		}

		#endregion // Instance properties

		#region Instance fields
		private readonly Exception evaluatedException;
		private readonly string originalExpression;
		private readonly string parsedExpression;
		private readonly NumericalFormatting numericalFormatting;
		#endregion // Instance fields
	}
}
