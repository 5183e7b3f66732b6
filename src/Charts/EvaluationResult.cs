/*
 * Carries the outcome of evaluating one configured expression for display: its value, any error
 * text, the expression and a label. An error is signalled only by a non-empty message.
 */
namespace Charts
{
    /// <summary>
    /// Represents an evaluation result.
    /// </summary>
    internal class EvaluationResult
    {
        #region Constructors

        public EvaluationResult(
            string errorMessage,
            double result, string expression, string description)
        {
            this.ErrorMessage = errorMessage;
            this.Result = result;
            this.Expression = expression;
            // A null or empty description falls back to the expression text, so the label is blank
            // only when both are.
            this.Description =
                !string.IsNullOrEmpty(description) ? description : expression;
        }

        #endregion

        #region Properties

        public bool HasError
        {
            get { return !string.IsNullOrEmpty(ErrorMessage); }
        }

        public string ErrorMessage { get; private set; }

        public double Result { get; private set; }

        public string Expression { get; private set; }

        public string Description { get; private set; }

        #endregion
    }
}
