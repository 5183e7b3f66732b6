using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(AnonymousType = true)]
	public class AssayRunDetailsAssayUserData
	{
		/// <remarks/>
		public AssayRunDetailsAssayUserDataRawData RawData { get; set; }

		/// <remarks/>
		public AssayRunDetailsAssayUserDataFieldData FieldData { get; set; }

		/// <remarks/>
		public AssayRunDetailsAssayUserDataLayout Layout { get; set; }

		/// <remarks/>
		public AssayRunDetailsAssayUserDataAnalysisOptions AnalysisOptions { get; set; }

		/// <summary>The run properties that belong to no transform.</summary>
		[XmlArrayItem("Item", IsNullable = false)]
		public AssayRunDetailsAssayUserDataItem[] Properties { get; set; }

		/// <summary>One entry per table column, its values comma separated.</summary>
		[XmlElement("TableData")]
		public string[] TableData { get; set; }

		/// <summary>The flagged positions, one entry for each container and matrix.</summary>
		[XmlArrayItem("Positions", IsNullable = false)]
		public AssayRunDetailsAssayUserDataPositions[] Flagged { get; set; }

		/// <summary>The flagged points, one entry for each container, matrix and position.</summary>
		[XmlArrayItem("Position", IsNullable = false)]
		public AssayRunDetailsAssayUserDataPosition[] FlaggedPoints { get; set; }

		/// <summary>The identifiers of the run's containers (plates or racks), one for each.</summary>
		[XmlArrayItem("Container", IsNullable = false)]
		public AssayRunDetailsAssayUserDataContainer[] ContainerIDs { get; set; }
	}
}
