namespace NormeRex.Macro
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Defines the capability to find or replace macros using a regular expression.
    /// </summary>
    public interface IMacroMatcher
    {
        /// <summary>
        /// Replaces all of the macro occurrences in an input with specific replacement values. 
        /// </summary>
        /// <param name="input">The input string that macros will be replaced in.</param>
        /// <param name="evaluator">The evaluator that provides replacement text for individual macros.</param>
        /// <returns>The input replaced with by the <paramref name="evaluator"/>.</returns>
        string Replace(string input, ReplacementEvaluator evaluator);

        /// <summary>
        /// Enumerates all of the replacement evaluator results
        /// </summary>
        /// <typeparam name="TResult">The target type of <paramref name="selector"/>.</typeparam>
        /// <param name="input">The input string that macros will be found in</param>
        /// <param name="selector">The selector that provides the enumeration result</param>
        /// <returns>An enumeration of the results for <paramref name="selector"/></returns>
        IEnumerable<TResult> Enumerate<TResult>(string input, Func<string, int, TResult> selector);
    }
}
