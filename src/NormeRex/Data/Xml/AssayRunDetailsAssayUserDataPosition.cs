using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The flagged points of one position (PosId, 1-based) of a matrix: a comma separated list of
	/// 1-based points. Container and Matrix are 1-based; when not specified they are the first.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class AssayRunDetailsAssayUserDataPosition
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
		[XmlAttribute]
		public int PosId { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string Points { get; set; }
	}
}
