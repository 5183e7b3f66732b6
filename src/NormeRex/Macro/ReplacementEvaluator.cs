namespace NormeRex.Macro
{
    using System;
    /// <summary>
    /// Defines a function that evaluates a key to a replacement value.
    /// </summary>
    /// <param name="key">The key that was parsed out the input string.</param>
    /// <param name="replacement">The replacement value for the key.</param>
    /// <returns>A value to indicate whether the key could have been evaluated.</returns>
    public delegate bool ReplacementEvaluatorDelegate(string key, out string replacement);

/// <summary>
/// Defines a function that evaluates a key to a replacement value.
/// </summary>
    public abstract class ReplacementEvaluator : MarshalByRefObject
    {
        /// <summary>
        /// Evaluate a macro <paramref name="key"/> into a concrete <paramref name="replacement"/>.
        /// </summary>
        /// <param name="key">The key to evaluate.</param>
        /// <param name="replacement">The value that a <paramref name="key"/> evaluates into.</param>
        /// <returns>A value that indicates whether the macro <paramref name="key"/> was identified.</returns>
        public abstract bool Evaluate(string key, out string replacement);
    }
}
