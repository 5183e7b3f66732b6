using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>The kind of an assay section.</summary>
	[Serializable, XmlType(AnonymousType = true)]
	public enum assaySectionID
	{
		/// <summary>The protocol's parameters (scalar values expressions read by name).</summary>
		Parameter,
		/// <summary>The sample IDs table (SectionFactory builds it from defaults, named "Sample IDs").</summary>
		InputSampleIDs,
		/// <summary>The measurements summary (SectionFactory builds it from defaults, named "Results").</summary>
		InputMeasurements,
		/// <summary>The plug-in's measurements (the import targets of the measurements).</summary>
		PluginMeasurement,
		/// <summary>The rack layout.</summary>
		InputRack,
		/// <summary>The protocol's overview (name, text, logo, links).</summary>
		Overview,
		/// <summary>A transform's parameters (table, entries, layout, option combos, expression by sample group or dose-response curves).</summary>
		Transform,
		/// <summary>The signal measurement (the results section).</summary>
		SignalMeasurement,
		/// <summary>The sample IDs.</summary>
		IDs,
		/// <summary>The blank plate read for recovery (its table's import target is the blank).</summary>
		dataImportFromPlateReader_blankPlateForRecovery,
		/// <summary>The plate QC limits (PlatePcv, PercentDifference) the plate QC plug-in reads.</summary>
		THRESHOLD,
	}
}
