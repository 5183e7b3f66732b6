using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// A named run property and its value (comma separated).
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class AssayRunDetailsAssayUserDataItem
	{
		/// <remarks/>
		[XmlAttribute]
		public string Id { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string Value { get; set; }
	}
}
