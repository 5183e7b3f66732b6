using System;
using System.Xml;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// The plug-in of an assay: its type and its own configuration as an XML element.
	/// </summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class assayPlugIn
	{
		/// <remarks/>
		[XmlAnyElement]
		public XmlElement Any { get; set; }

		/// <remarks/>
		[XmlAttribute]
		public assayPlugInType Type { get; set; }
	}
}
