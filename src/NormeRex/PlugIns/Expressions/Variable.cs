namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Represents the value of a variable in the expression evaluators.
    /// </summary>
    public readonly struct Variable
    {
        /// <summary>
        /// Initializes a new variable and its properties.
        /// </summary>
        /// <param name="value">The value of the variable.</param>
        /// <param name="isFlagged">Whether the variable has a flag.</param>
        public Variable(double value, bool isFlagged = false)
        {
            // Both members are get-only in a readonly struct, so a copy never diverges from its
            // source; the flag defaults to false.
            Value = value;
            IsFlagged = isFlagged;
        }

        /// <summary>
        /// Gets the value of the variable.
        /// </summary>
        public double Value { get; }
        /// <summary>
        /// Gets a value indicating whether the variable has an assigned flag.
        /// </summary>
        public bool IsFlagged { get; }
    }
}
