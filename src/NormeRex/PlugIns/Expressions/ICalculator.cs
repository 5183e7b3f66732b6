namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Provides a way to calculate the result of an expression or an argument of it.
    /// </summary>
    public interface ICalculator
    {
        /// <summary>
        /// Gets the character that is used to separate arguments in an expression.
        /// </summary>
        string ArgumentSeparator { get; }

        /// <summary>
        /// Calculates the result of the specified argument in an expression.
        /// </summary>
        /// <param name="expression">The expression that contains the argument.</param>
        /// <returns>The result of the calculation.</returns>
        CalculationResult CalculateArgument(string expression);

        /// <summary>
        /// Calculates the result of the specified expression.
        /// </summary>
        /// <param name="expression">The expression to calculate.</param>
        /// <returns>The result of the calculation.</returns>
        CalculationResult CalculateExpression(string expression);
    }
}
