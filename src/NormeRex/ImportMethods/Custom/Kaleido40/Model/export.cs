using System;
using System.Xml.Serialization;

namespace NormeRex.ImportMethods.Custom.Kaleido40.Model
{
	/// <summary>
	/// Root of the Kaleido export file: the file version, the application that wrote it, the protocol with its
	/// measured screens, the comments and the electronic signatures.
	/// </summary>
	[Serializable]
	[XmlRoot("export", Namespace = "", IsNullable = false)]
	public partial class export
	{
		[XmlElement("protocol")]
		public exportProtocol protocol { get; set; }

		[XmlArray("comments")]
		[XmlArrayItem("comment", IsNullable = false)]
		public commentsComment[] comments { get; set; }

		[XmlElement("electronicSignatures")]
		public exportElectronicSignatures electronicSignatures { get; set; }

		[XmlAttribute]
		public string version { get; set; }

		[XmlAttribute]
		public string application { get; set; }
	}

	/// <summary>
	/// The measurement protocol: the plate map, the measurement sequence with its operations (an operation
	/// repeated in a loop stands once for each run, under the same guid) and the screens measured with it.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true)]
	public partial class exportProtocol
	{
		[XmlElement("plateMap")]
		public exportProtocolPlateMap plateMap { get; set; }

		[XmlElement("measurementSequence")]
		public exportProtocolMeasurementSequence measurementSequence { get; set; }

		[XmlElement("screen")]
		public exportProtocolScreen[] screen { get; set; }

		[XmlAttribute]
		public string name { get; set; }
	}

	/// <summary>The plate format: wells in a row (X) and in a column (Y).</summary>
	[Serializable]
	[XmlType(AnonymousType = true)]
	public partial class exportProtocolPlateMap
	{
		[XmlAttribute]
		public int wellsX { get; set; }

		[XmlAttribute]
		public int wellsY { get; set; }
	}

	[Serializable]
	[XmlType(AnonymousType = true)]
	public partial class exportProtocolMeasurementSequence
	{
		[XmlArray("operations")]
		[XmlArrayItem("absorbanceOperation", typeof(absorbanceOperation), IsNullable = false)]
		[XmlArrayItem("fluorescenceOperation", typeof(fluorescenceOperation), IsNullable = false)]
		[XmlArrayItem("luminescenceOperation", typeof(luminescenceOperation), IsNullable = false)]
		[XmlArrayItem("luminescenceUltraSensitiveOperation", typeof(luminescenceUltraSensitiveOperation), IsNullable = false)]
		[XmlArrayItem("timeResolvedFluorescenceOperation", typeof(timeResolvedFluorescenceOperation), IsNullable = false)]
		[XmlArrayItem("fluorescencePolarizationOperation", typeof(fluorescencePolarizationOperation), IsNullable = false)]
		public operationBase[] operations { get; set; }
	}

	/// <summary>One measured plate: the instrument, when it ran, and the data of each operation.</summary>
	[Serializable]
	[XmlType(AnonymousType = true)]
	public partial class exportProtocolScreen
	{
		[XmlArray("measurementData")]
		[XmlArrayItem("operationData", IsNullable = false)]
		public exportProtocolScreenOperationData[] measurementData { get; set; }

		[XmlAttribute]
		public string instrumentSerialNumber { get; set; }

		[XmlAttribute]
		public DateTime started { get; set; }

		[XmlAttribute]
		public DateTime ended { get; set; }
	}

	/// <summary>The data points that one operation measured on the screen's plate.</summary>
	[Serializable]
	[XmlType(AnonymousType = true)]
	public partial class exportProtocolScreenOperationData
	{
		[XmlElement("measurementData")]
		public measurementData[] Items { get; set; }

		[XmlAttribute]
		public string operation_Name { get; set; }
	}

	[Serializable]
	[XmlType(AnonymousType = true)]
	public partial class commentsComment
	{
		[XmlAttribute]
		public DateTime timestamp { get; set; }

		[XmlAttribute]
		public string type { get; set; }

		[XmlAttribute]
		public string creatorID { get; set; }

		[XmlText]
		public string text { get; set; }
	}

	/// <summary>The signatures given to the protocol and to each measurement.</summary>
	[Serializable]
	[XmlType(AnonymousType = true)]
	public partial class exportElectronicSignatures
	{
		[XmlElement("Protocol")]
		public electronicSignatureList Protocol { get; set; }

		[XmlElement("Measurement")]
		public electronicSignatureList[] Measurement { get; set; }
	}

	[Serializable]
	public partial class electronicSignatureList
	{
		[XmlElement("electronicSignature")]
		public electronicSignature[] electronicSignature { get; set; }
	}

	[Serializable]
	public partial class electronicSignature
	{
		[XmlAttribute]
		public DateTime Time { get; set; }

		[XmlAttribute]
		public string TypeOfSignature { get; set; }

		[XmlAttribute]
		public string Signer { get; set; }
	}
}
