namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Expression that result to a <see cref="double"/> value.
    /// </summary>
    public class DoubleArgument : ArgumentBase
    {
        /// <summary>
        /// Holds the already evaluated number, so consumers read Value without re-evaluating the
        /// argument text.
        /// </summary>
        private readonly double _value;

        /// <summary>
        /// Creates a new instance of a <see cref="DoubleArgument"/>.
        /// </summary>
        /// <param name="index">The index of the argument.</param>
        /// <param name="value">The value of the argument.</param>
        /// <param name="name">The name of the argument.</param>
        public DoubleArgument(int index, double value, string name) : base(index, name)
        {
            _value = value;
        }

        /// <summary>
        /// Gets the value of the argument.
        /// </summary>
        public double Value => _value;
    }
}
