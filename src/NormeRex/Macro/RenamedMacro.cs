namespace NormeRex.Macro
{
    using System;

    /// <summary>
    /// Represents an aliased rename of an existing <see cref="IMacro"/>.
    /// </summary>
    public class RenamedMacro : IMacro
    {
        /// <summary>
        /// Forwards every member except Name to the wrapped macro.
        /// </summary>
        private readonly IMacro original;
        private readonly string aliasedName;

        /// <summary>
        /// Initializes a new instance of the <see cref="RenamedMacro"/> class.
        /// </summary>
        /// <param name="original">The original macro.</param>
        /// <param name="newName">The new name for the macro.</param>
        public RenamedMacro(IMacro original, string newName)
        {
            this.original = original ?? throw new ArgumentNullException(nameof(original));
            // The new name is not checked and may be null.
            this.aliasedName = newName;
        }

        private IMacro Original => this.original;

        public string Name => this.aliasedName;

        public string Description => Original.Description;

        public string Value => Original.Value;

        public bool IsPath => Original.IsPath;

        public string Group => Original.Group;

        /// <summary>
        /// Equality and hash code come from the wrapped macro, so an alias equals the macro it
        /// renames and the two collide as dictionary keys.
        /// </summary>
        public bool Equals(IMacro other)
        {
            return Original.Equals(other);
        }

        public override bool Equals(object obj)
        {
            return Original.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Original.GetHashCode();
        }
    }
}
