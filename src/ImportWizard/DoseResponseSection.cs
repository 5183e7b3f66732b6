/*
 * Exposes a dose-response curve protocol section's settings as read-only values. They are taken
 * once at construction from the XML protocol section, on top of the base assay section. The
 * transform-number list arrives as comma-separated text and is parsed into an int array.
 */
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Models;

namespace ImportWizard
{
	internal class DoseResponseSection : ConfigSectionBase
	{
        private readonly string _description;
        private readonly int _transNum;
        private readonly int[] _transNums;
        private readonly bool _showSampleTypesSelector;

        public DoseResponseSection(
			assaySection assay_section, assaySectionDoseResponseCurves protocol_section) :
				base(assay_section)
		{
            _description = protocol_section.Description;
            _transNum = protocol_section.TransNum;
            _showSampleTypesSelector = protocol_section.ShowSampleTypesSelector;

            // Parsed once here, so every TransNums read returns the same array instance.
            _transNums = CsvFormatter.ReadCsvToInts(protocol_section.TransNums);
        }

		public string Description { get { return _description; } }

		public int TransNum { get { return _transNum; } }

		public int[] TransNums { get { return _transNums; } }

		public bool ShowSampleTypesSelector
		{
			get { return _showSampleTypesSelector; }
		}

	}
}
