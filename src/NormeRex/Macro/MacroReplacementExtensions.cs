/*
 * Extension methods that substitute macro values into a string through a bundle. They differ only
 * in how each value is transformed: passed raw, stripped of characters invalid in file names, kept
 * raw only for path macros, or escaped for XML. Null or empty input is returned without consulting
 * the bundle.
 */
namespace NormeRex.Macro
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security;

    public static partial class MacroReplacementExtensions
    {
        /// <summary>
        /// Every character not allowed in a file name becomes this space, so "a/b" becomes "a b".
        /// </summary>
        const char NormalizedCharacter = ' ';

        public static string Replace(this IMacroBundle bundle, string inputString)
            => bundle.ReplaceHelper(inputString, macroEvaluator => macroEvaluator.Value);

        public static string ReplaceFileName(this IMacroBundle bundle, string inputString)
            => bundle.ReplaceHelper(inputString, macroEvaluator => NormalizeForFileName(macroEvaluator.Value));

        /// <summary>
        /// Path macros keep their separators, while other values are normalized as file names.
        /// </summary>
        public static string ReplacePath(this IMacroBundle bundle, string inputString)
            => bundle.ReplaceHelper(inputString,
                macroEvaluator =>
                    macroEvaluator.IsPath
                        ? macroEvaluator.Value
                        : NormalizeForFileName(macroEvaluator.Value));

        public static string ReplaceXml(this IMacroBundle bundle, string inputString)
            => bundle.ReplaceHelper(inputString, macroEvaluator => SecurityElement.Escape(macroEvaluator.Value));

        private static string ReplaceHelper(
            this IMacroBundle bundle,
            string inputString,
            MacroValueEvaluator macroValueEvaluator)
            => !string.IsNullOrEmpty(inputString)
                ? bundle.Replace(inputString, macroValueEvaluator)
                : inputString;

        #region INTERNALS

        /// <summary>
        /// Replaces the characters that may not stand in a file name with a space.
        /// </summary>
        private static string NormalizeForFileName(string value)
            => ReplaceCharacters(value, Path.GetInvalidFileNameChars());

        /// <summary>
        /// Folds over the character list, replacing all occurrences of each character in turn.
        /// </summary>
        private static string ReplaceCharacters(string value, IReadOnlyList<char> characters)
            => characters.Aggregate(value, (current, character)
                => current.Replace(character, NormalizedCharacter));

        #endregion
    }
}
