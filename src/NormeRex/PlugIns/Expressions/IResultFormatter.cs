using System.Collections.Generic;

namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Provides functionality to format expression results.
    /// </summary>
    public interface IResultFormatter
    {
        /// <summary>
        /// Formats the specified value.
        /// </summary>
        /// <param name="value">The value to format.</param>
        /// <returns>The formatted value.</returns>
        string Format(bool value);
        /// <summary>
        /// Formats the specified value.
        /// </summary>
        /// <param name="value">The value to format.</param>
        /// <returns>The formatted value.</returns>
        string Format(int value);
        /// <summary>
        /// Formats the specified value.
        /// </summary>
        /// <param name="value">The value to format.</param>
        /// <returns>The formatted value.</returns>
        string Format(double value);
        /// <summary>
        /// Formats the specified values.
        /// </summary>
        /// <param name="values">The value to format.</param>
        /// <returns>The formatted value.</returns>
        string Format(IEnumerable<double> values);
    }
}
