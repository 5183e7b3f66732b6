namespace NormeRex.Macro
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a list of <see cref="IMacroKeyFormatter"/> that provides a style.
    /// </summary>
    [Serializable]
    public class MacroKeyStyle : List<IMacroKeyFormatter>, IMacroKeyStyle
    {
        /// <summary>
        /// The default formatter is always at index 0, followed by the additional ones in order.
        /// </summary>
        internal MacroKeyStyle(IMacroKeyFormatter defaultFormatter, params IMacroKeyFormatter[] additional)
        {
            // A null default throws; a null additional array makes AddRange throw.
            Default = defaultFormatter ?? throw new ArgumentNullException(nameof(defaultFormatter));

            Add(Default);

            AddRange(additional);
        }

        /// <summary>
        /// Gets the default formatter.
        /// </summary>
        public IMacroKeyFormatter Default { get; }
    }
}
