namespace NormeRex.Macro
{
    using System;

    /// <summary>
    /// Represents a macro.
    /// </summary>
    public interface IMacro : IEquatable<IMacro>
    {
        /// <summary>
        /// Gets the name of the macro.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the description of the macro.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the value of the macro.
        /// </summary>
        string Value { get; }

        /// <summary>
        /// Gets a value that indicates whether the value of the macro represents a path. For example Windows folder path.
        /// Providers might implement special handling for paths.
        /// </summary>
        bool IsPath { get; }

        /// <summary>
        /// Gets the optional grouping for the <see cref="IMacro"/>'s.
        /// </summary>
        string Group { get; }
    }
}
