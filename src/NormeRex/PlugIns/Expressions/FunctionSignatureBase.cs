using System;

namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Defines a function signature to validate its argument list.
    /// </summary>
    public abstract class FunctionSignatureBase
    {
        private readonly string _name;
        private readonly int? _minParameters;
        private readonly int? _maxParameters;

        /// <summary>
        /// Gets the name of the signature.
        /// </summary>
        public string Name => _name;
        /// <summary>
        /// Gets the minimum required parameters.
        /// </summary>
        public virtual int? MinParameters => _minParameters;
        /// <summary>
        /// Gets the maximum required parameters.
        /// </summary>
        public virtual int? MaxParameters => _maxParameters;

        /// <summary>
        /// Creates and instance of a <see cref="FunctionSignatureBase"/>.
        /// </summary>
        /// <param name="name">The name of the signature.</param>
        /// <param name="minParameters">Minimum number of parameters or arguments.</param>
        /// <param name="maxParameters">Maximum number of parameters or arguments.</param>
        protected FunctionSignatureBase(string name, int? minParameters = null, int? maxParameters = null)
        {
            _name = name;
            _minParameters = minParameters;
            _maxParameters = maxParameters;
        }

        /// <summary>
        /// Gets the parameter of the specified position. If the position is out of bounds of the signature,
        /// an exception will be thrown.
        /// </summary>
        /// <param name="position">The argument position.</param>
        public abstract Parameter GetParameter(int position);

        /// <summary>
        /// Determines whether this signature has an argument for the specified position.
        /// </summary>
        /// <param name="position">The position of the argument.</param>
        public bool HasArg(int position)
        {
            // True for any non-negative position when MaxParameters is null, so an unbounded
            // signature accepts every position.
            return IsValidPosition(position);
        }

        /// <summary>
        /// Validates whether the position of an argument exists and throws an exception if not.
        /// </summary>
        protected void ValidatePosition(int position)
        {
            if (!IsValidPosition(position))
            {
                ThrowArgException(position);
            }
        }

        private bool IsValidPosition(int position)
        {
            // Negative positions are always invalid, regardless of the maximum.
            if (position > -1)
            {
                return ExistsForPosition(position);
            }
            return false;
        }

        private bool ExistsForPosition(int position)
        {
            // The maximum is exclusive as a position: with MaxParameters 3, positions 0, 1 and 2
            // are valid and 3 is not. The minimum is never consulted here.
            if (MaxParameters.HasValue)
            {
                return MaxParameters.Value > position;
            }
            return true;
        }

        private void ThrowArgException(int position)
        {
            // Thrown as ArgumentException, not one of the expression exception types, so catches
            // written for ExpressionExceptionBase do not see it.
            throw new ArgumentException($"This function cannot have an argument on {position} position.", nameof(position));
        }
    }
}
