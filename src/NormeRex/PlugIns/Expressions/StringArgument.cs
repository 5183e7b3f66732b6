namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Expression that retrived a <see cref="string"/> value, wich cannot be evaluated further.
    /// </summary>
    public class StringArgument : ArgumentBase
    {
        /// <summary>
        /// Stores the text as given, for functions whose argument is a name or label rather than a
        /// number.
        /// </summary>
        private readonly string _value;

        /// <summary>
        /// Creates a new instance of a <see cref="StringArgument"/>.
        /// </summary>
        /// <param name="index">The index of the argument.</param>
        /// <param name="value">The value of the argument.</param>
        /// <param name="name">The name of the argument.</param>
        public StringArgument(int index, string value, string name) : base(index, name)
        {
            _value = value;
        }

        /// <summary>
        /// Gets the value of the argument.
        /// </summary>
        public string Value => _value;
    }
}
