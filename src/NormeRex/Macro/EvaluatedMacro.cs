using System;

namespace NormeRex.Macro
{
    /// <summary>
    /// Represents a dynamically evaluated macro value
    /// </summary>
    public class EvaluatedMacro : MacroBase
    {
        /// <summary>
        /// The delegate is called on every read of Value, so repeated replacements can give
        /// different results. A null provider only fails when Value is read.
        /// </summary>
        private Func<string> ValueProvider { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EvaluatedMacro"/> class
        /// </summary>
        /// <param name="name">The name of this macro</param>
        /// <param name="description">The description of this macro</param>
        /// <param name="valueProvider">Provides the value of this macro</param>
        /// <param name="group">The grouping project of this macro</param>
        /// <param name="isPath">Identifies when this macro is for a path</param>
        public EvaluatedMacro(string name, string description, Func<string> valueProvider, string group = null, bool isPath = false)
            : base(name, description, group, isPath)
        {
            this.ValueProvider = valueProvider;
        }

        /// <inheritdoc />
        public override string Value => this.ValueProvider.Invoke();
    }
}
