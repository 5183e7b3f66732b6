namespace NormeRex.Macro
{
    /// <summary>
    /// Represents well-known formatting styles for macros
    /// </summary>
    public static class KnownMacroStyles
    {
        /// <summary>
        /// Gets the triple-bracket style
        /// </summary>
        public static IMacroKeyStyle TriBrackets => triBrackets;

        /// <summary>
        /// Gets the curly brace style
        /// </summary>
        public static IMacroKeyStyle CurlyBraces => curlyBraces;

        /// <summary>
        /// Gets the hybridized curly brace or triple-curly brace style
        /// </summary>
        public static IMacroKeyStyle CurlyOrCurlyAndTri => curlyOrCurlyAndTri;

        /// <summary>
        /// Gets the hybridized curly or escaped-triple-curly or triple-bracket style
        /// At this time, the writer writes as triple-bracket, and only 1 read is either
        /// curly or curly-triple
        /// </summary>
        public static IMacroKeyStyle CurlyOrCurlyAndEscapedTriOrTriEscaped => curlyOrCurlyAndEscapedTriOrTriEscaped;

        /// <summary>
        /// Gets the hybridized curly or triple-bracket style
        /// </summary>
        public static IMacroKeyStyle TriOrCurly => triOrCurly;

        /// <summary>
        /// Gets the name as-is, without surrounding brackets
        /// </summary>
        public static IMacroKeyStyle Pure => pure;

        /// <summary>
        /// Each formatter is created once and shared by every style that lists it.
        /// </summary>
        private static MacroKeyBracesFormatter TriBracketsFormatter { get; } = new MacroKeyBracesFormatter("[[[", "]]]");

        private static MacroKeyBracesFormatter CurlyBracesFormatter { get; } = new MacroKeyBracesFormatter("{", "}");

        private static MacroKeyBracesFormatter CurlyAndTriFormatter { get; } = new MacroKeyBracesFormatter("{{{", "}}}");

        /// <summary>
        /// The backslashes are part of the bracket text. A key is written with backslash-escaped
        /// triple brackets.
        /// </summary>
        private static MacroKeyBracesFormatter EscapedTriFormatter { get; } = new MacroKeyBracesFormatter("\\[\\[\\[", "\\]\\]\\]");

        /// <summary>
        /// Declared after EscapedTriFormatter: static initialisers run in textual order.
        /// </summary>
        private static IMacroKeyFormatter CurlyAndEscapedTriFormatter { get; } = new DualKeyFormatter(CurlyAndTriFormatter, EscapedTriFormatter);

        private static readonly IMacroKeyStyle triBrackets = new MacroKeyStyle(TriBracketsFormatter);

        private static readonly IMacroKeyStyle curlyBraces = new MacroKeyStyle(CurlyBracesFormatter);

        /// <summary>
        /// The first argument is the default used when writing keys, and the second covers reading.
        /// Keys are written with triple brackets but matched in curly and triple-curly forms.
        /// </summary>
        private static readonly IMacroKeyStyle curlyOrCurlyAndTri = new MacroKeyStyle(TriBracketsFormatter, new ProxyKeyFormatter(CurlyBracesFormatter, CurlyAndTriFormatter));

        private static readonly IMacroKeyStyle curlyOrCurlyAndEscapedTriOrTriEscaped = new MacroKeyStyle(TriBracketsFormatter, new ProxyKeyFormatter(CurlyBracesFormatter, CurlyAndEscapedTriFormatter));

        /// <summary>
        /// This style writes keys with curly braces and reads both curly and triple-bracket forms.
        /// </summary>
        private static readonly IMacroKeyStyle triOrCurly = new MacroKeyStyle(CurlyBracesFormatter, new ProxyKeyFormatter(CurlyBracesFormatter, TriBracketsFormatter));

        private static readonly IMacroKeyStyle pure = new MacroKeyStyle(new BuildInfo.WordMacroKeyFormatter());
    }
}
