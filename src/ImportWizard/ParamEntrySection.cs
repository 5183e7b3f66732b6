/*
 * Wraps a set of parameter entries as both transform parameters and import targets, with one
 * target per entry. The entries are copied at construction, so later changes to the source
 * sequence do not reach this section.
 */
namespace ImportWizard
{
    using NormeRex.Desktop.Analysis.Models;
    using NormeRex.Data.Xml;
    using System.Collections.Generic;
    using System.Linq;
    using NormeRex.Desktop.DataImport;
    using NormeRex.Data;

    internal class ParamEntrySection : ConfigSectionBase, ITransformParameterSection, IImportTargetCollection
    {
        readonly List<ParamEntryDetails> entries;
        readonly List<ParamEntryImportTarget> targets;

        public ParamEntrySection(assaySection section, IEnumerable<ParamEntryDetails> paramEntries)
            : base(section)
        {
            entries = new List<ParamEntryDetails>(paramEntries);
            // Computed once, so each target knows whether it shares the section with other
            // entries; one entry gives false, and two or more give true.
            bool hasMultipleEntries = entries.Count > 1;
            // Targets are labelled with the custom name, or with the section id's text when no
            // custom name is set.
            this.targets = entries.Select(entry => new ParamEntryImportTarget(CustomName ?? Id.ToString(), entry, hasMultipleEntries)).ToList();
        }

        public IEnumerable<ParamEntryDetails> Entries => entries;

        public IEnumerable<IImportTarget> Targets => targets;

        public IEnumerable<ITransformParameterHeader> GetParameters()
        {
            return Entries;
        }

    }
}
