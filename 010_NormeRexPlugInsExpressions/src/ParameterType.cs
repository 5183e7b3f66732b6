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
        String
    }
}
