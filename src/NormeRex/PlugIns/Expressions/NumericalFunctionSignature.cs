namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// The starting point for functions that expects a number of numeric arguments.
    /// </summary>
    /// <remarks>
    /// Every argument of the signature is a required numeric parameter.
    /// </remarks>
    public class NumericalFunctionSignature : FunctionSignatureBase
    {
        /// <summary>
        /// Creates and instance of a <see cref="NumericalFunctionSignature"/>.
        /// </summary>
        /// <param name="name">The name of the signature.</param>
        /// <param name="minParameters">Minimum number of parameters or arguments.</param>
        /// <param name="maxParameters">Maximum number of parameters or arguments.</param>
        public NumericalFunctionSignature(string name, int? minParameters = null, int? maxParameters = null) : base(name, minParameters, maxParameters)
        {
        }

        /// <inheritdoc/>
        public override Parameter GetParameter(int position)
        {
            // Ignores the position and never validates it, so any index, even negative or beyond
            // the maximum, yields a new required Double parameter.
            return new Parameter(ParameterType.Double, false);
        }
    }
}
