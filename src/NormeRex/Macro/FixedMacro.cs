namespace NormeRex.Macro
{
    /// <summary>
    /// Represents a frozen macro value
    /// </summary>
    public class FixedMacro : MacroBase
    {
        private readonly string value;

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedMacro"/> class
        /// </summary>
        /// <param name="name">The name of this macro</param>
        /// <param name="description">The description of this macro</param>
        /// <param name="value">The fixed value of this macro</param>
        /// <param name="group">The grouping project of this macro</param>
        /// <param name="isPath">Identifies when this macro is for a path</param>
        public FixedMacro(string name, string description, string value, string group = null, bool isPath = false)
            : base(name, description, group, isPath)
        {
            // The value is stored once and returned unchanged on every read. Null is accepted.
            this.value = value;
        }

        /// <inheritdoc />
        public override string Value => this.value;
    }
}
