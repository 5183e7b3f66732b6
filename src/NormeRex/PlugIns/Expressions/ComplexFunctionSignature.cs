using System.Linq;

namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Structure for a complex function with multiple data types.
    /// </summary>
    public partial class ComplexFunctionSignature : FunctionSignatureBase
    {
        private readonly Parameter[] _parameters;
        private readonly int? _minParameters;
        private readonly int? _maxParameters;

        /// <summary>
        /// Gets the minimum required parameters.
        /// </summary>
        public sealed override int? MinParameters => _minParameters;
        /// <summary>
        /// Gets the maximum required parameters.
        /// </summary>
        public sealed override int? MaxParameters => _maxParameters;

        /// <summary>
        /// Gets the parameter of the specified position. If the position is out of bounds of the signature,
        /// an exception will be thrown.
        /// </summary>
        /// <param name="position">The argument position.</param>
        public override Parameter GetParameter(int position)
        {
            // Checks the position against MaxParameters before indexing, so out-of-range positions
            // raise ArgumentException instead of ElementAt's ArgumentOutOfRangeException, unless
            // MaxParameters exceeds the array length.
            ValidatePosition(position);
            return _parameters.ElementAt(position);
        }
    }
}
