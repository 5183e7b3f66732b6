namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Provides a way to parse the arguments of an expression.
    /// </summary>
    public interface IArgumentsParser
    {
        /// <summary>
        /// Parses the arguments of the specified signature.
        /// </summary>
        /// <param name="args">The arguments string.</param>
        /// <param name="signature">The signature of the function.</param>
        /// <returns>The parsed arguments.</returns>
        ArgumentBase[] Parse(string args, FunctionSignatureBase signature);
    }
}
