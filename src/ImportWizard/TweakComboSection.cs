/*
 * A config section that holds its own copy of the tweak combo details for one assay section. The
 * copy is filled at construction and exposed only as an enumerable.
 */
using System;
using System.Collections.Generic;

using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Models;

namespace ImportWizard
{
    internal class TweakComboSection : ConfigSectionBase
    {
        readonly List<TweakComboDetails> _combos = new List<TweakComboDetails>();

        public TweakComboSection(assaySection section, IEnumerable<TweakComboDetails> combos)
            : base(section)
        {
            if (combos == null) throw new ArgumentNullException("Combos");

            // Copying into the class's own list means later changes to the caller's collection are
            // not seen.
            _combos.AddRange(combos); 
        }

        public IEnumerable<TweakComboDetails> Combos
        {
            get { return _combos; }
        }
    }
}
