namespace NormeRex.Macro
{
    using System.Collections.Generic;

    /// <summary>
    /// Represents a container of macros.
    /// </summary>
    public interface IMacroBundle
    {
        /// <summary>
        /// Returns all of the macros.
        /// </summary>
        /// <returns>All of the <see cref="IMacro"/>'s.</returns>
        IEnumerable<IMacro> Enumerate();

        /// <summary>
        /// Searches for all of the macro references in an input.
        /// </summary>
        /// <param name="input">The text to search.</param>
        /// <returns>An enumeration of all of the macro references in the search text.</returns>
        IEnumerable<IMacroReference> FindAll(string input);

        /// <summary>
        /// Replace macros with specific replacement values.
        /// </summary>
        /// <param name="input">The input string that macros will be replaced in.</param>
        /// <param name="valueEvaluator">The value evaluator that provides replacement text for individual macros.</param>
        /// <returns>The input replaced with by the <paramref name="valueEvaluator"/>.</returns>
        string Replace(string input, MacroValueEvaluator valueEvaluator);
    }
}
