using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The run details file of an assay run: what the user entered and flagged for the run.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true), XmlRoot(Namespace = "", IsNullable = false)]
	public class AssayRunDetails
	{
		/// <remarks/>
		public AssayRunDetailsAssay Assay { get; set; }

		/// <summary>Where and how the run was written: date, time and decimal separator.</summary>
		public AssayRunDetailsSystem System { get; set; }

		/// <summary>The run's raw data as parsed containers; kept with the record, not written to the file.</summary>
		[XmlIgnore, CopyIgnore]
		public global::NormeRex.Data.Pmc.Containers<double> Containers { get; set; }

		/// <summary>The run's layout; kept with the record, not written to the file.</summary>
		[XmlIgnore, CopyIgnore]
		public global::NormeRex.Data.Layout.LayoutDetails.BaseLayout Layout { get; set; }

		/// <summary>The run's field data as parsed containers; kept with the record, not written to the file.</summary>
		[XmlIgnore, CopyIgnore]
		public global::NormeRex.Data.Pmc.FieldContainers FieldContainers { get; set; }
	}
}
