using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The run's raw data: the measured values as text, and the names of its matrices.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class AssayRunDetailsAssayUserDataRawData
	{
		/// <remarks/>
		public AssayRunDetailsAssayUserDataRawDataContents Contents { get; set; }

		/// <remarks/>
		[XmlArrayItem("Matrix", IsNullable = false)]
		public AssayRunDetailsAssayUserDataRawDataMatrix[] MatrixNames { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public bool IsGridMode { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public int NumPlates { get; set; }
		[XmlArrayItem("Data", IsNullable = false)]
		public MetaDataData[] Meta { get; set; }
		[XmlArrayItem("Data", IsNullable = false)]
		public MetaDataData[] CertificationMetaData { get; set; }

		/// <summary>The raw data file of the run, relative to the system's Root (the legacy plug-ins' run details, as the legacy software's Calculator (unbuilt/MantaNetPla/Calculator.cs) writes them).</summary>
		[XmlAttribute]
		public string RawDataFilePath { get; set; }
	}
}
