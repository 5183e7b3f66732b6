using NormeRex.Desktop.Analysis.Models;
using NormeRex.PlugIns.Expressions.Formatting;

namespace ImportWizard
{
	/// <summary>
	/// Section with no settings beyond the base section.
	/// </summary>
	internal class PlainConfigSection : ConfigSectionBase
	{
		public PlainConfigSection(NormeRex.Data.Xml.assaySection assay_section) : base(assay_section) { }

	}
}
