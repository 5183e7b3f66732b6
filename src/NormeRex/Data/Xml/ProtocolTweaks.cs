using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// A protocol tweaks file: the namespaces its XPaths use and the tweaks applied, in order, to a protocol.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true), XmlRoot(Namespace = "", IsNullable = false)]
	public class ProtocolTweaks
	{
		/// <remarks/>
		public Namespaces Namespaces { get; set; }

		/// <remarks/>
		[XmlElement("Tweak")]
		public Tweak[] Tweak { get; set; }
	}
}
