using System;

namespace NormeRex.Macro
{
    /// <summary>
    /// Represents a base class for an <see cref="IMacro"/> implementer
    /// </summary>
    public abstract class MacroBase : IMacro, IEquatable<IMacro>
    {
        private readonly string name;

        private readonly string description;

        private readonly bool isPath;

        private readonly string group;

        /// <summary>
        /// Initializes a new instance of the <see cref="MacroBase"/> class
        /// </summary>
        /// <param name="name">The name of this macro</param>
        /// <param name="description">The description of this macro</param>
        /// <param name="group">The grouping project of this macro</param>
        /// <param name="isPath">Identifies when this macro is for a path</param>
        protected MacroBase(string name, string description, string group = null, bool isPath = false)
        {
            // Nothing is validated here. Name may be null, and that affects equality and hashing
            // below.
            this.name = name;
            this.description = description;
            this.isPath = isPath;
            this.group = group;
        }

        /// <inheritdoc />
        public string Name => this.name;

        /// <inheritdoc />
        public string Description => this.description;

        /// <inheritdoc />
        public bool IsPath => this.isPath;

        /// <inheritdoc />
        public string Group => this.group;

        /// <inheritdoc />
        public bool Equals(IMacro other)
        {
            // Equality applies only to MacroBase instances. Any other IMacro is never equal, even
            // when the names match.
            return Equals(other as MacroBase);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return Equals(obj as MacroBase);
        }

        private bool Equals(MacroBase other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Identity is the name alone, using an ordinal, case-sensitive comparison. Two macros
            // with different values but the same name are equal.
            return string.Equals(this.Name, other.Name);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // This agrees with Equals. Two macros with null names hash to 0 and compare equal.
            return this.Name?.GetHashCode() ?? 0;
        }

        /// <inheritdoc />
        public abstract string Value { get; }
    }
}
