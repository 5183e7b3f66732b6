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
		[XmlArrayItem("Container", IsNullable = false)]
		public AssayRunDetailsAssayUserDataContainer[] ContainerIDs { get; set; }
		public AssayRunDetailsAssayUserDataRunNotes RunNotes { get; set; }

		/// <summary>The run's choice for each tweak combo of the protocol (the combo's id and the option chosen).</summary>
		[XmlArrayItem("Source", IsNullable = false)]
		public AssayRunDetailsAssayUserDataSource[] Tweaks { get; set; }

		/// <summary>The run's assay and batch fields, given to the import methods as the run's metadata.</summary>
		public string AssayX { get; set; }
		public string AssayY { get; set; }
		public string AssayZ { get; set; }
		public string BatchCode { get; set; }
		public string BatchExpirationDate { get; set; }
		public string BatchLotNumber { get; set; }
		public string BatchGroup { get; set; }
		public string BatchName { get; set; }
		public string BatchSource { get; set; }
		public string StudyCode { get; set; }
	}
}
