using System;
using System.Collections.Generic;

namespace NormeRex.Macro
{
    /// <summary>
    /// Represents a container of macros with named static values
    /// </summary>
    public class FixedMacroBundle : MacroBundleBase
    {
        /// <summary>
        /// Keys are the raw macro names, with no brackets. The default ordinal comparison is
        /// case-sensitive.
        /// </summary>
        private readonly Dictionary<string, IMacro> macros = new Dictionary<string, IMacro>();

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedMacroBundle"/> class
        /// </summary>
        /// <param name="style">The format style of the macro</param>
        /// <param name="macros">The macros to contain in this bundle</param>
        public FixedMacroBundle(IMacroKeyStyle style, IEnumerable<IMacro> macros)
            : this(style)
        {
            // Adding a macro whose name already exists overwrites the earlier one, so the last
            // occurrence wins.
            this.AddRange(macros);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedMacroBundle"/> class
        /// </summary>
        /// <param name="style">The format style of the macro</param>
        /// <param name="macro">The macro to contain in this bundle</param>
        public FixedMacroBundle(IMacroKeyStyle style, IMacro macro)
            : this(style)
        {
            this.Add(macro);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedMacroBundle"/> class
        /// </summary>
        /// <param name="style">The format style of the macro</param>
        public FixedMacroBundle(IMacroKeyStyle style)
            : base(style)
        {
        }

        /// <inheritdoc />
        protected override IEnumerable<IMacro> EnumeratePrivate()
        {
            // Enumeration order follows the dictionary and is not guaranteed to match the order in
            // which macros were added.
            return macros.Values;
        }

        /// <inheritdoc />
        protected override bool Contains(string key)
        {
            // This overrides the base class's linear scan with a hash lookup. It keeps the same
            // exact-name rule.
            return this.macros.ContainsKey(key);
        }

        /// <inheritdoc />
        protected override IMacro Get(string key)
        {
            // This throws when the key is missing, so callers check Contains first.
            return this.macros[key];
        }

        /// <summary>
        /// Adds new named fixed macro values
        /// </summary>
        /// <param name="macros">The macros to add</param>
        protected void AddRange(IEnumerable<IMacro> macros)
        {
            if (macros == null)
            {
                throw new ArgumentNullException(nameof(macros));
            }

            // A null element throws partway through the loop. Macros added before it stay in the
            // bundle.
            foreach (var macro in macros)
            {
                this.Add(macro);
            }
        }

        private void Add(IMacro macro)
        {
            if (macro == null)
            {
                throw new ArgumentNullException(nameof(macro));
            }

            // Indexer assignment replaces rather than throws on a duplicate name. A null Name
            // makes the dictionary throw.
            this.macros[macro.Name] = macro;
        }
    }
}
