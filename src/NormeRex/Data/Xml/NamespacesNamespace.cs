using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// One namespace prefix and the URI it stands for.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class NamespacesNamespace
	{
		/// <remarks/>
		[XmlAttribute]
		public string Prefix { get; set; }

		/// <remarks/>
		[XmlAttribute(DataType = "anyURI")]
		public string Uri { get; set; }
	}
}
