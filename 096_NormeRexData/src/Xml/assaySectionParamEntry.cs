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
	}
}
