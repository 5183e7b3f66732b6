/*
 * Matches macro keys written bare, as any run of non-whitespace characters.
 */
using NormeRex.Macro;

namespace BuildInfo
{
    internal class WordMacroKeyFormatter : MacroKeyPatternFormatter
    {
        public WordMacroKeyFormatter() : base("{0}")
        {
        }

        protected override string MacroExpression => @"[\S]+";
    }
}
