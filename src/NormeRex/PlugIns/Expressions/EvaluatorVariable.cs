namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Stores the information of a variable that can be used in an evaluator to calculate the result of an
    /// expression.
    /// </summary>
    public class EvaluatorVariable
    {
        /// <summary>
        /// Instances are immutable; the value and flag are fixed at construction and the name is
        /// not checked for null or empty here.
        /// </summary>
        private readonly string _name;
        private readonly double _value;
        private readonly bool _isFlagged;

        /// <summary>
        /// Instantiates a new variable.
        /// </summary>
        /// <param name="name">The name of the variable.</param>
        /// <param name="value">The value of the variable.</param>
        /// <param name="isFlagged">Whether the variable has an assigned flag value.</param>
        public EvaluatorVariable(string name, double value, bool isFlagged)
        {
            _name = name;
            // The flag travels beside the value rather than encoding it, so a flagged variable
            // still carries a usable number.
            _value = value;
            _isFlagged = isFlagged;
        }

        /// <summary>
        /// Gets the name of the variable.
        /// </summary>
        public string Name => _name;
        /// <summary>
        /// Gets the value of the variable.
        /// </summary>
        public double Value => _value;
        /// <summary>
        /// Gets a value indicating whether the variable has an assigned flag.
        /// </summary>
        public bool IsFlagged => _isFlagged;
    }
}
