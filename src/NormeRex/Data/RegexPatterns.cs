namespace NormeRex.Data
{
    public static class RegexPatterns
    {
        /// <summary>
        /// The first character is a letter or an underscore. After that, digits and periods are
        /// allowed too, so "a.b_1" matches and "1a" does not.
        /// </summary>
        public const string Variable = @"(?<var>[A-Za-z_][0-9A-Za-z._]*)"; // No white space is allowed in identifiers
        /// <summary>
        /// Anchored so that the whole string must be exactly one identifier.
        /// </summary>
        public static readonly string VariableDefinition = $"^{Variable}$";
        /// <summary>
        /// The interpolated "{{" and "}}" produce literal braces, so this matches a name written as
        /// {name}.
        /// </summary>
        public static readonly string VariableReference = $"{{{Variable}}}";
    }
}
