/*
 * A config section that adds nothing beyond the base assay-section handling.
 */
using NormeRex.Desktop.Analysis.Models;

namespace ImportWizard
{
	internal class PlainConfigSection : ConfigSectionBase
	{
		public PlainConfigSection(NormeRex.Data.Xml.assaySection assay_section) : base(assay_section) { }

	}
}
