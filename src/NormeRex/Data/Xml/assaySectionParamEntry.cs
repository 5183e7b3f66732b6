using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>A parameter of an assay section: its id and value, and the transform it belongs to, if any.</summary>
	[Serializable, XmlType(AnonymousType = true)]
	public class assaySectionParamEntry
	{
		[XmlAttribute]
		public string id { get; set; }
		[XmlAttribute]
		public double Data { get; set; }
		/// <summary>The (1-based) number of the transform the parameter belongs to.</summary>
		[XmlAttribute]
		public byte TransNum { get; set; }
		[XmlIgnore]
		public bool TransNumSpecified { get; set; }
		[XmlIgnore]
		public bool DataSpecified { get; set; }
		/// <summary>The name shown for the parameter.</summary>
		[XmlAttribute]
		public string NameTitle { get; set; }
		[XmlAttribute]
		public bool ReadOnly { get; set; }
		[XmlIgnore]
		public bool ReadOnlySpecified { get; set; }
		/// <summary>The XPath of the value in the protocol's analysis (MTA) that the parameter sets.</summary>
		[XmlAttribute]
		public string MtaXPath { get; set; }
	}
}
