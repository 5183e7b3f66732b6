namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Placeholder for the parsed argument of a function.
    /// </summary>
    public abstract class ArgumentBase
    {
        /// <summary>
        /// Index and name are fixed at construction and shared by every argument kind, so a parser
        /// can report which argument failed without knowing its type.
        /// </summary>
        private readonly int _index;
        private readonly string _name;

        /// <summary>
        /// Creates a new instance of an <see cref="ArgumentBase"/>.
        /// </summary>
        /// <param name="index">The index of the argument.</param>
        /// <param name="name">Name of the source or "function name" + "(" + "index" + ")" for functions.</param>
        protected ArgumentBase(int index, string name)
        {
            _index = index;
            _name = name;
        }

        /// <summary>
        /// Gets the index of the argument.
        /// </summary>
        public int Index => _index;

        /// <summary>
        /// Gets the name of the argument (source or "function name" + "(" + "index" + ")" for functions).
        /// </summary>
        public string Name => _name;
    }
}
