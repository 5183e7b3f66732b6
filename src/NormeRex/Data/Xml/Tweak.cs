using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// One edit of a protocol: the node its XPath selects gets the value, as text or as XML.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class Tweak
	{
		/// <remarks/>
		[XmlAttribute]
		public string XPath { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public TweakType Type { get; set; }

		/// <remarks/>
		[XmlIgnore]
		public bool TypeSpecified { get; set; }

		/// <remarks/>
		[XmlText]
		public string Value { get; set; }
	}
}
