using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <remarks/>
	[Serializable, XmlType(AnonymousType = true)]
	public class UserLayoutTypeLayoutDimensions
	{
		/// <remarks/>
		[XmlAttribute]
		public int Width { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public int Height { get; set; }
	}
}
