namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Lists all supported arguments in the arguments parser.
    /// </summary>
    public enum ParameterType
    {
        /// <summary>
        /// Unknown type.
        /// </summary>
        Unknown,

        /// <summary>
        /// Double value expression.
        /// </summary>
        Double,

        /// <summary>
        /// String value expression.
        /// </summary>
        String,

        /// <summary>
        /// No parameter: an argument beyond the signature's parameters, which the parser refuses.
        /// </summary>
        None,

        /// <summary>
        /// A keyword argument written as PREFIX.value (e.g. SAMPLETYPE.Blank), formatted back with its prefix.
        /// </summary>
        KeyWord,

        /// <summary>
        /// Numeric value expression (the same as <see cref="Double"/>).
        /// </summary>
        Numeric = Double
    }
}
