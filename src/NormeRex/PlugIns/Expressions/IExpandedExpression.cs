using NormeRex.Data.Xml;
using System;

namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Defines an expression that has all its values inline.
    /// </summary>
    public interface IExpandedExpression
    {
        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        bool IsValid { get; }
        /// <summary>
        /// Gets the evaluated exception.
        /// </summary>
        Exception EvaluatedException { get; }
        /// <summary>
        /// Gets the original expression.
        /// </summary>
        string OriginalExpression { get; }
        /// <summary>
        /// Gets the parsed expression.
        /// </summary>
        string ParsedExpression { get; }
        /// <summary>
        /// Gets the numerical formatting.
        /// </summary>
        NumericalFormatting NumericalFormatting { get; }
    }
}
