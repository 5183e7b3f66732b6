using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The positions of one container of a multiple layout, with the container and sample type
	/// whose curve it uses.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class UserLayoutTypeLayoutPositions
	{
		/// <remarks/>
		[XmlElement("LayoutPos")]
		public UserLayoutTypeLayoutPositionsLayoutPos[] LayoutPos { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public int UseCurveContainer { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool UseCurveContainerSpecified { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public int UseCurveType { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool UseCurveTypeSpecified { get; set; }
	}
}
