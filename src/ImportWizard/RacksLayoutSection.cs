/*
 * Sets the custom name of a layout section, supplying "Layout (Racks)" as the default for rack
 * layouts.
 */
namespace ImportWizard
{
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Analysis.Models;
    using NormeRex.Data;

    internal class RacksLayoutSection : ConfigSectionBase
    {

        public RacksLayoutSection(assaySection section, bool isRacks)
            : base(section)
        {
            CustomName = CustomName.GetValueOrDefault(GetDefaultName(isRacks));
        }

        string GetDefaultName(bool isRacks)
        {
            // Non-rack layouts get null as their default.
            return isRacks ? "Layout (Racks)" : null;
        }

    }
}
