using System.Linq;

namespace NormeRex.PlugIns.Expressions
{
    public partial class ComplexFunctionSignature
    {
        /// <summary>
        /// Creates and instance of a <see cref="ComplexFunctionSignature"/>.
        /// </summary>
        /// <param name="name">The name of the signature.</param>
        /// <param name="requiredParameters">The types of the required parameters, in their order.</param>
        /// <param name="optionalParameters">The types of the optional parameters, which follow the required ones.</param>
        public ComplexFunctionSignature(string name, ParameterType[] requiredParameters, ParameterType[] optionalParameters)
            : base(name)
        {
            // The required parameters come first, so the minimum is their count and the maximum
            // the count of both lists.
            _parameters = requiredParameters.Select(type => new Parameter(type))
                .Concat(optionalParameters.Select(type => new Parameter(type, true)))
                .ToArray();
            _minParameters = requiredParameters.Length;
            _maxParameters = _parameters.Length;
        }
    }
}
