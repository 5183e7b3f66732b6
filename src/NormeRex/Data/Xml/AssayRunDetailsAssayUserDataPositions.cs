using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The flagged positions of one matrix: a comma separated list of 1-based positions.
	/// Container and Matrix are 1-based; when not specified they are the first.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class AssayRunDetailsAssayUserDataPositions
	{
		/// <remarks/>
		[XmlAttribute]
		public int Container { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool ContainerSpecified { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public int Matrix { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool MatrixSpecified { get; set; }

		/// <remarks/>
		[XmlText]
		public string Value { get; set; }
	}
}
