namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Expression of a specific type that can be expected or not by the function.
    /// </summary>
    public class Parameter
    {
        /// <summary>
        /// The type and optionality are fixed at construction; a parameter is required unless
        /// isOptional is passed.
        /// </summary>
        private readonly ParameterType _type;
        private readonly bool _isOptional;

        /// <summary>
        /// Creates a new instance of a parameter.
        /// </summary>
        /// <param name="type">The type of the parameter.</param>
        /// <param name="isOptional">If the expression is optional in the arguments.</param>
        public Parameter(ParameterType type, bool isOptional = false)
        {
            _type = type;
            _isOptional = isOptional;
        }

        /// <summary>
        /// Gets the type of the parameter.
        /// </summary>
        public ParameterType Type => _type;

        /// <summary>
        /// Gets a value indicating whether this expression is optional.
        /// </summary>
        public bool IsOptional => _isOptional;
    }
}
