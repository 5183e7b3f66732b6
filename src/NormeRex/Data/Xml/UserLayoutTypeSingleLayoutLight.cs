using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The positions of a layout with one container.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class UserLayoutTypeSingleLayoutLight
	{
		/// <remarks/>
		[XmlArrayItem("LayoutPos", IsNullable = false)]
		public UserLayoutTypeSingleLayoutLightLayoutPos[] LayoutPositions { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public int NumPositions { get; set; }
	}
}
