using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// One position: its 1-based Id, sample type, group and optional dilution factor.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class UserLayoutTypeLayoutPositionsLayoutPos
	{
		/// <remarks/>
		[XmlAttribute]
		public int Id { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public int TypeId { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public int Group { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public int Factor { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool FactorSpecified { get; set; }
	}
}
