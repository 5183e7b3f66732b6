using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// One field data matrix: its measurement id and its name.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class AssayRunDetailsAssayUserDataFieldDataMatrix
	{
		/// <remarks/>
		[XmlAttribute]
		public string Id { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public string Name { get; set; }
	}
}
