using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The namespace prefixes declared for XPath evaluation.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class Namespaces
	{
		/// <remarks/>
		[XmlElement("Namespace")]
		public NamespacesNamespace[] Namespace { get; set; }
	}
}
