using System.Linq;

namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Extensions methods for the <see cref="IArgumentsParser"/>.
    /// </summary>
    public static class ArgumentParserExtensions
    {
        /// <summary>
        /// Parses the specified arguments of a numeric function.
        /// </summary>
        /// <param name="parser">The parser.</param>
        /// <param name="args">The arguments.</param>
        /// <param name="signature">The function signature.</param>
        /// <returns>The parsed numeric values.</returns>
        public static double[] ParseNumeric(this IArgumentsParser parser, string args, NumericalFunctionSignature signature)
        {
            // The cast assumes every parsed argument is a DoubleArgument; any StringArgument in
            // the result throws InvalidCastException when the sequence is enumerated.
            return parser.Parse(args, signature).Cast<DoubleArgument>().Select(d => d.Value).ToArray();
        }

        /// <summary>
        /// Parses the specified arguments of a numeric function.
        /// </summary>
        /// <param name="parser">The parser.</param>
        /// <param name="args">The arguments.</param>
        /// <param name="funcName">The function name.</param>
        /// <param name="minRequired">The minimal count of arguments required.</param>
        /// <param name="maxRequired">The maximum count of arguments required.</param>
        /// <returns>The parsed numeric values.</returns>
        public static double[] ParseNumeric(this IArgumentsParser parser, string args, string funcName, int minRequired = 1, int? maxRequired = null)
        {
            // Builds a throwaway signature with at least one argument by default and no upper
            // limit when maxRequired is null.
            var signature = new NumericalFunctionSignature(funcName, minRequired, maxRequired);
            return ParseNumeric(parser, args, signature);
        }
    }
}
